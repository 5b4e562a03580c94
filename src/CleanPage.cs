/*
 * After a one-second delay, destroys every NpcAI in the scene by calling DestroyNpc(true, false)
 * on each.
 */
using System.Collections;
using UnityEngine;

public class CleanPage : UNAid
{
    void Start()
    {
        StartCoroutine(DestroyAllNpc());
    }

    private IEnumerator DestroyAllNpc()
    {
        yield return new WaitForSeconds(1f);

        NpcAI[] npcArray = FindObjectsOfType<NpcAI>();
        foreach (var npc in npcArray)
        {
            npc.DestroyNpc(true, false);
        }
    }
}
