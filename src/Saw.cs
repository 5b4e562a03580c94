/*
 * While an NPC's solid collider on layer 11, 12, 14 or 17 stays in the saw trigger, it takes the
 * player's Spikes sawDamage every physics step, unless it is already marked spike damaged.
 */
using UnityEngine;

public class Saw : MonoBehaviour
{
    private Spikes elementScript;
    private void Start()
    {
        elementScript = LevelManager.player.GetComponentInChildren<Spikes>();
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 14 || other.gameObject.layer == 17)
        {
            if (!other.isTrigger)
            {
                NpcAI npc = other.GetComponent<NpcAI>();
                npc.OnContact(false, true);
                if (npc.spikeDamaged == false)
                    npc.Dislarge(elementScript.sawDamage, true, true);
            }
        }
    }
}
