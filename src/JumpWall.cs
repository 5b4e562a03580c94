/*
 * Bounces bodies off the wall by reflecting their last velocity about the wall's forward axis,
 * then starting an impact force. The player on layer 9 goes through PlayerControl; NPC layers 11,
 * 12 and 14 go through a LevelManager helper.
 */
using UnityEngine;

public class JumpWall : MonoBehaviour
{
    public float power;
    public float draftTime;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            int oLayer = other.gameObject.layer;
            if (oLayer == 9)
            {
                Vector3 dir = Vector3.Reflect(LevelManager.plyrCntrl.lastVelocity, transform.forward);
                StartCoroutine(LevelManager.plyrCntrl.AddImpactForce(dir, power, draftTime));
            }
            else if (oLayer == 11 || oLayer == 12 || oLayer == 14)
            {
                var npc = other.GetComponent<NpcAI>();
                Vector3 dir = Vector3.Reflect(npc.lastVelocity, transform.forward);
                // The coroutine is started on the NPC, so it runs on the NPC's object rather than
                // the wall.
                npc.StartCoroutine(LevelManager.AddImpactForce(npc.body, dir, power, draftTime));
            }
        }
    }
}
