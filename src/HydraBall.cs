/*
 * Splits a hydra hunter when it is destroyed. Each split shrinks it by 0.4 on every axis, tweaks
 * its stats and places an identical clone in the level's hydra list. Once the shrunken scale is no
 * longer above 0.2, the ball is destroyed for good instead.
 */
using UnityEngine;

public class HydraBall : MonoBehaviour
{
    public NpcAI npc;
    public AudioSource audioSrc;
    private Vector3 divideScale;

    private void OnEnable()
    {
        // Taken once on enable: a scale of 1.4 gives a split scale of 1.0.
        divideScale = transform.localScale - Vector3.one * 0.4f;
    }

    public void Divide(bool isScore)
    {
        transform.localScale = divideScale;
        npc.minScale -= 0.4f;
        npc.maxSpeed++;
        npc.resistance -= 0.2f;
        npc.damage -= 0.005f;
        if (isScore) { LevelManager.canvas.Score(npc.score); }

        // Splits only while the shrunken scale stays above 0.2 on x.
        if (divideScale.x > 0.2f)
        {
            gameObject.SetActive(true);
            // Runs one step past the end: reaching i == Count means no free slot exists, so the
            // clone is appended.
            for (int i = 0; i <= LevelManager.lvl.allHydra.Count; i++)
            {
                if (i == LevelManager.lvl.allHydra.Count)
                {
                    // Clones this object as it now stands, with the reduced scale and changed
                    // stats.
                    LevelManager.lvl.allHydra.Add(Instantiate(gameObject, transform.position, Quaternion.identity).GetComponent<NpcAI>());
                    LevelManager.hydraCount++;
                    break;
                }
                else if (!LevelManager.lvl.allHydra[i])
                {
                    LevelManager.lvl.allHydra[i] = Instantiate(gameObject, transform.position, Quaternion.identity).GetComponent<NpcAI>();
                    LevelManager.hydraCount++;
                    break;
                }
            }
            audioSrc.Play();
        }
        else
        {
            // The last split goes through the HunterAI destroy path and lowers the hydra count; the
            // ball gets its first values back, so the level can send it again whole.
            GetComponent<HunterAI>().DestroyNpc(true, isScore);
            LevelManager.hydraCount--;
            npc.ResetFields();
            npc.minScale = npc.firstMinScale;
        }
    }
}
