/*
 * Charge build-up on an NPC, held as the emission rate of its particle effect. While triggered,
 * the rate rises by 20 every loadTime seconds. At 100 the NPC takes damage, a pooled glow appears
 * and the rate resets. While not triggered, the rate falls by 20 every 0.5 s down to zero and the
 * sound stops. ElectroSparks adds this component and sets triggered on enter and exit.
 */
using UnityEngine;

public class ElectroCharge : MonoBehaviour
{
    public ParticleSystem particleLauncher;
    public float timer;
    public float temp;
    public float chargeTime;
    public float loadTime;
    public float damage;
    public bool triggered;
    public NpcAI npc;
    public AudioSource[] audioSrcs;
    AudioSource aSrc;
    void Awake()
    {
        npc = GetComponentInParent<NpcAI>();
    }

    private void OnEnable()
    {
        // OnEnable runs inside AddComponent, before ElectroSparks sets triggered to true, so that
        // assignment holds.
        triggered = false;
    }

    void Start()
    {
        temp = 0;
        particleLauncher.gameObject.transform.parent = npc.npcMesh.transform;
        // The int overload excludes 2, so index 0 or 1 is chosen, and at least two sources are
        // needed.
        aSrc = audioSrcs[Random.Range(0, 2)];
    }

    void Update()
    {
        if (!LevelManager.isPaused)
        {
            // Five steps of 20 reach 100, so a full charge takes about chargeTime; e.g. chargeTime
            // 2 gives loadTime 0.4 and damage after roughly 2 s.
            loadTime = chargeTime * 0.2f;
            var emis = particleLauncher.emission;
            temp = emis.rateOverTime.constant;
            if (!triggered)
            {
                if (aSrc.isPlaying)
                {
                    aSrc.Stop();
                }
                if (temp == 0)
                {
                    return;
                }
                else
                {
                    // A rate below zero is clamped back to zero before the next decay step.
                    if (temp < 0)
                    {
                        temp = 0;
                        emis.rateOverTime = temp;
                    }
                    else
                    {
                        if (timer >= 0.5f)
                        {
                            temp -= 20;
                            emis.rateOverTime = temp;
                            timer = 0;
                        }
                    }
                    timer += Time.deltaTime;
                    return;
                }
            }
            if (!aSrc.isPlaying)
            {
                aSrc.Play();
            }
            if (timer >= loadTime)
            {
                temp += 20;
                emis.rateOverTime = temp;
                timer = 0;
            }

            if (temp >= 100)
            {
                npc.Dislarge(damage, true, true);
                ObjectPooler.AskQueue(ObjectPooler.glowQueue, transform.position);
                temp = 0;
                emis.rateOverTime = temp;

            }
            timer += Time.deltaTime;
        }      
    }
}
