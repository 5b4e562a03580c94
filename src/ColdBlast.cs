/*
 * Cold area blast that the player fires once enough charge has built up. Start applies upgrades
 * and publishes the threshold to the player controller. Update lights a ready effect and accepts a
 * launch from Left Shift or PlayerControl.blastLaunch, which spends the charge. BlastNova then
 * grows the trigger sphere over one second, and OnTriggerEnter slows and damages the objects it
 * sweeps over.
 */
using System.Collections;
using UnityEngine;

public class ColdBlast : MonoBehaviour
{
    public float chargeAtAmount;
    public float maxRadius;
    public float slowEffect;
    public float damage;
    public float effectTime;
    public SphereCollider blastTrigger;
    public ParticleSystem blastRing;
    public ParticleSystem iceGroundBlast;
    public ParticleSystem blastShineEff;
    public GameObject frozen;
    public AudioSource audioSource;
    /// <summary>
    /// Shared by all instances; set in Start and passed to every ColdSlowed hit by this blast.
    /// </summary>
    public static float coldBlastDamage;
    private bool launch;


    void Start()
    {
        transform.localScale *= maxRadius;
        coldBlastDamage =  damage + GameMaster.ColdDamageUpgrade;
        chargeAtAmount -= GameMaster.ColdBlastChargeAmountUpgrade;
        // The lowered threshold is copied to the player, so its blastAmount matches the value
        // checked here.
        LevelManager.plyrCntrl.blastAmount = chargeAtAmount;
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if (LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
            {
                blastShineEff.Play();
            }

            if (Input.GetKeyDown(KeyCode.LeftShift) || PlayerControl.blastLaunch)
            {
                if (LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
                {
                    launch = true;
                    blastTrigger.enabled = true;
                    LevelManager.plyrCntrl.blastCharge = 0;
                    PlayerControl.blastLaunch = false;
                    blastShineEff.Stop();
                }
                else
                {
                    // The request flag is cleared even without enough charge, so an early press is
                    // dropped instead of firing later.
                    PlayerControl.blastLaunch = false;
                }
            }

            if (launch)
            {
                blastRing.Play();
                iceGroundBlast.Play();
                StartCoroutine(BlastNova());
                audioSource.Play();
                launch = false;
            }
        }
    }

    IEnumerator BlastNova()
    {
        float timer = Time.time;
        while (Time.time - timer <= 1f)
        {
            // The radius rises linearly to about 13 local units after one second; the collider
            // also takes the scale set in Start.
            blastTrigger.radius = 13 * (Time.time - timer);
            yield return null;
        }
        blastTrigger.radius = 0;
        launch = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            ColdSlowed coldSlowed = other.GetComponent<ColdSlowed>();
            if (coldSlowed == null)
            {
                coldSlowed = other.gameObject.AddComponent<ColdSlowed>();
                // frozen is assigned right after AddComponent and before Effect, because Effect
                // activates it.
                coldSlowed.frozen = Instantiate(frozen, other.transform);
                coldSlowed.Effect(slowEffect,coldBlastDamage, effectTime);
                return;
            }
            coldSlowed.Effect(slowEffect, coldBlastDamage, effectTime);

        }
    }
}
