/*
 * Setting isShockPunched on start makes PlayerControl skip its own knockback on rams. When
 * GameMaster.Electric is set, each NPC entering this trigger is pushed away from the trigger's
 * centre with shockPower for half a second and takes damage.
 */
using UnityEngine;

public class ShockPunch : UNAid
{
    public float shockPower;

    public float damage;

    private void Start()
    {
        PlayerControl.isShockPunched = true;
    }
    private void OnTriggerEnter(Collider other)
    {
        if (GameMaster.Electric)
            if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14)
            {
                ObjectPooler.AskQueue(ObjectPooler.glowQueue, other.transform.position);

                NpcAI npc = other.GetComponent<NpcAI>();

                StartCoroutine(LevelManager.AddImpactForce(npc.body, other.transform.position - transform.position, shockPower, 0.5f));

                npc.Dislarge(damage, true, true);

                ObjectPooler.AskQueue(ObjectPooler.glowQueue, other.transform.position);
            }
    }
}
