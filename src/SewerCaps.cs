/*
 * A trigger that swallows solid bodies: NPCs and bonuses on layers 11 to 14, and the player on
 * layer 9 after its engine power is zeroed. Disappear stops the body and shrinks it frame by
 * frame. For an NPC, it then destroys the NPC and takes its score back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SewerCaps : MonoBehaviour
{
    private GameObject cachedOne;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 13 || other.gameObject.layer == 14) //non-player colliders
            {
                StartCoroutine(Disappear(false, other.gameObject));
            }
            else if (other.gameObject.layer == 9)
            { //player
                // Zeroing power stops the player's own push while it shrinks.
                LevelManager.plyrCntrl.power = 0;
                StartCoroutine(Disappear(false, other.gameObject));
            }
        }
    }
    IEnumerator Disappear(bool gameOver, GameObject other)
    {
        Rigidbody rb = other.GetComponent<Rigidbody>();
        NpcAI npc = other.gameObject.GetComponent<NpcAI>();

        if (rb)
            rb.velocity = Vector3.zero;
        if (npc)
            npc.power = 0;

        // A ten percent lerp toward zero never quite reaches it, so the shrink ends at a
        // thousandth.
        while (other.transform.localScale.x > 0.001f) //shrink
        {
            Vector3 shrinkVector = Vector3.Lerp(other.transform.localScale, Vector3.zero, 0.1f);
            other.transform.localScale = shrinkVector;

            yield return null;
        }

        if (npc)
        {
            // Passes true for willBeWisp and false for isScore, then subtracts the NPC's score.
            npc.DestroyNpc(true, false);
            LevelManager.score -= npc.score;
        }

        if (gameOver)
        {
            other.gameObject.SetActive(false);
            LevelManager.gameOver = true;
        }
    }
}
