/*
 * Fire explosion that the player fires once enough charge is stored. Start applies upgrades and
 * publishes the threshold. Update lights a ready effect. On Left Shift or
 * PlayerControl.blastLaunch with enough charge, it plays the blast, spends the charge and enables
 * the trigger until the next frame. During that window OnTriggerEnter pushes enemies away and
 * damages them.
 */
using System.Collections;
using UnityEngine;

public class FireBlast : MonoBehaviour
{
    public float chargeAtAmount;
    public float maxRadius;
    public float explosionForce;
    public float damage;
    public SphereCollider blastTrigger;
    public ParticleSystem blast;
    public ParticleSystem blastShineEff;
    public AudioSource audioSrc;

    private bool launch;
    void Start()
    {
        damage += GameMaster.FireDamageUpgrade;
        chargeAtAmount -= GameMaster.FireBlastChargeAmountUpgrade;
        // The player's blastAmount is set to the lowered threshold, the same value compared below.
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
                    blast.Play();
                    audioSrc.Play();
                    blastTrigger.enabled = true;
                    LevelManager.plyrCntrl.blastCharge = 0;
                    PlayerControl.blastLaunch = false;
                    blastShineEff.Stop();
                    StartCoroutine(BlastTriggerWait());
                }
                else
                {
                    // Without enough charge the request is cleared, so the press is dropped
                    // instead of kept for later.
                    PlayerControl.blastLaunch = false;
                }
            }
        }  
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
        {
            NpcAI target = other.gameObject.GetComponent<NpcAI>();
            // The push runs for one second as a coroutine on the target's NpcAI, directed from the
            // blast center toward the target.
            target.StartCoroutine(LevelManager.AddImpactForce(target.body, target.transform.position - transform.position, explosionForce, 1));
            // Read at the blast, since Lava is picked up during the level.
            target.Dislarge(damage * Lava.lavaDamageChangeFactor, true, true);
        }
    }
    IEnumerator BlastTriggerWait()
    {
        // Yields one frame before disabling, so the trigger is only enabled around the launch
        // frame.
        yield return null;
        blastTrigger.enabled = false;
    }
}
