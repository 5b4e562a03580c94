/*
 * Trigger volume that removes non-trigger objects entering it. NPCs on layers 11, 12, 13, 14 and
 * 17 are destroyed through DestroyNpc, and layer 9 ends the game through the first LevelManager
 * found in the scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DeadZone : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            if (other.gameObject.layer == 11 || other.gameObject.layer == 12 || other.gameObject.layer == 13 || other.gameObject.layer == 14 ||  other.gameObject.layer == 17)
            {
                NpcAI target = other.gameObject.GetComponent<NpcAI>();
                target.DestroyNpc(false,true);
                return;
            }
            if(other.gameObject.layer == 9)
            {
                FindObjectOfType<LevelManager>().GameOver();
            }
        }
    }
}
