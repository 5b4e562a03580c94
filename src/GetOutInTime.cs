/*
 * Deactivates or destroys an object once countTime seconds have passed since it was last enabled.
 * Only one action runs: passive detach-and-deactivate wins over destruction, and NpcAI objects are
 * removed through DestroyNpc. Disabling a pooled object puts it back on its queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GetOutInTime : MonoBehaviour
{
    public bool getDestroyed;
    public bool getPassisve;
    public bool pooled;
    public float countTime;
    public Queue<GameObject> pool;
    float timer = 0;

    void OnEnable()
    {
        // Restarting the clock on every enable gives each reuse from the pool a full countTime.
        timer = Time.time;
    }

    void Update()
    {
        if (LevelManager.isPaused == true) return;
        // Pausing only delays the check, because paused time still counts, so an overdue object
        // acts on the first unpaused frame.
        if (Time.time - timer < countTime) return; 
        if(getPassisve)
        {
            transform.parent = null;
            gameObject.SetActive(false);
        }
        else if (getDestroyed)
        {
            NpcAI ai = GetComponent<NpcAI>();
            if (ai)
                ai.DestroyNpc(false, false);
            else
                Destroy(gameObject);
        }
    }

    private void OnDisable()
    {
        // A copy made by Instantiate has no queue, as a Queue is not serialized.
        if (pooled && pool != null)
            pool.Enqueue(this.gameObject);
    }
}
