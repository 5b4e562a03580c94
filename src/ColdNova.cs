/*
 * Sends out a cold pulse around its owner every novaRate seconds. Each pulse plays its effects and
 * runs Nova, which swells the trigger sphere. Every enemy the sphere reaches is slowed and damaged
 * through ColdSlowed and adds one point to the player's blast charge, the value the blast
 * abilities spend.
 */
using System.Collections;
using UnityEngine;

public class ColdNova : MonoBehaviour
{
    public GameObject frozen;
    public float slowEffect;
    public float damage;
    public float effectTime;
    public float maxRadius;
    public float novaRate;

    public SphereCollider novaTrigger;
    public ParticleSystem novaRing;
    public ParticleSystem iceGround;
    public AudioSource novaAudio;
    public static float coldNovaDamage;

    /// <summary>
    /// Seconds since the last pulse, updated on every unpaused frame.
    /// </summary>
    public float t;

    private float timer;

    void Start()
    {
        timer = Time.time;
        transform.localScale *= maxRadius;
        damage += GameMaster.ColdDamageUpgrade;
        coldNovaDamage = damage;
        effectTime += GameMaster.ColdSlowEffectUpgrade;
        novaRate -= GameMaster.ColdNovaRateUpgrade;
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            t = Time.time - timer;
            if (Time.time - timer > novaRate)
            {
                novaRing.Emit(1);
                iceGround.Play();
                StartCoroutine(Nova());
                novaAudio.Play();
                timer = Time.time;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            // Each hit adds one charge, so a pulse that touches four enemies adds four.
            LevelManager.plyrCntrl.blastCharge += 1;
            ColdSlowed coldSlowed = other.GetComponent<ColdSlowed>();
            if (coldSlowed == null)
            {
                coldSlowed = other.gameObject.AddComponent<ColdSlowed>();
                coldSlowed.frozen = Instantiate(frozen, other.transform);
                coldSlowed.Effect(slowEffect, coldNovaDamage, effectTime);
                return;
            }
            coldSlowed.Effect(slowEffect, coldNovaDamage, effectTime);
        }
    }

    IEnumerator Nova()
    {
        float timer = Time.time;
        while (Time.time - timer <= 0.8f)
        {
            var t = Time.time - timer;
            // This parabola peaks at t = 0.8, because 15 / (2 × 9.375) = 0.8 and -9.375 × 0.64 +
            // 15 × 0.8 = 6. The radius grows to 6 local units, stays there for the 0.2 s wait
            // below, then drops to 0.
            novaTrigger.radius = (-9.375f * t * t + 15 * t);
            yield return null;
        }
        yield return new WaitForSeconds(0.2f);
        novaTrigger.radius = 0;
    }
}
