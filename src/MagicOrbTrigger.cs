/*
 * Makes an orb that touches a solid collider on layers 11, 12, 14 or 17 deal damage, add one blast
 * charge, push the object away and play its hit effects.
 */
using UnityEngine;

public class MagicOrbTrigger : MonoBehaviour
{
    public ParticleSystem impactParticle;
    public AudioSource audioS;
    MagicOrbs elementScript;
    private void Start()
    {
        elementScript = LevelManager.player.GetComponentInChildren<MagicOrbs>();
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14 || other.gameObject.layer == 17)
        {
            // Trigger colliders are skipped, so only an object's solid collider registers a hit.
            if (!other.isTrigger)
            {
                // Damage scales with the orb's x scale, so the blast orb, spawned at double scale,
                // hits twice as hard as a ring orb.
                other.GetComponent<NpcAI>().Dislarge(elementScript.damage * transform.localScale.x, true, true);
                LevelManager.plyrCntrl.blastCharge++;
                impactParticle.Play();
                // The push direction is not normalized, so the force grows with the distance
                // between the centres.
                other.gameObject.GetComponent<Rigidbody>().AddForce((other.transform.position - transform.position) * elementScript.impactForce);
                audioS.Play();
            }
        }
    }
}
