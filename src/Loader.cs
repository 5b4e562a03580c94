/*
 * On awake, instantiates the game master, sound manager and object pooler prefabs, each only while
 * its static instance is still null, so repeated loaders add no duplicates.
 */
using UnityEngine;

public class Loader : MonoBehaviour
{
    public GameObject gameMaster;
    public GameObject soundManager;
    public GameObject objectPooler;
    private void Awake()
    {
        if (GameMaster.instance == null)
        {
            Instantiate(gameMaster);
        }
        if (SoundManager.instance == null)
        {
            Instantiate(soundManager);
        }
        if (ObjectPooler.instance == null)
        {
            Instantiate(objectPooler);
        }
    }
}
