using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static queues of reusable effect objects; the instance only builds them from the assigned
/// prefabs.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public struct EffectQueue
    {
        /// <summary>
        /// Inactive objects waiting for reuse; for a limited queue it holds every live instance
        /// instead.
        /// </summary>
        public Queue<GameObject> q;
        public GameObject o;
        /// <summary>
        /// Cap on instances for AskLimitedQueue; 0 for unlimited queues.
        /// </summary>
        public int l;

        public EffectQueue(GameObject obj)
        {
            q = new Queue<GameObject>();
            o = obj;
            l = 0;
        }

        public EffectQueue(GameObject obj, int limit)
        {
            q = new Queue<GameObject>();
            o = obj;
            l = limit;
        }
    }
    public static EffectQueue damageInEffectQueue;
    public static EffectQueue damageOutEffectQueue;
    public static EffectQueue bubbleExplosionQueue;
    public static EffectQueue frozenDestroyEffectQueue;
    public static EffectQueue hunterDestroyEffQueue;
    public static EffectQueue fallDownEffQueue;
    public static EffectQueue wispQueue;
    public static EffectQueue glowQueue;
    public static EffectQueue hitCanvasQueue;
    public static EffectQueue bombQueue;


    public GameObject damageInEffect;
    public GameObject damageOutEffect;

    public GameObject bubbleExplosion;
    public GameObject frozenDestroy;

    public GameObject hunterDestroyEff;
    public GameObject fallDownEffect;

    public GameObject wisp;
    public GameObject glow;

    public GameObject hitCanvas;
    public GameObject bomb;

    public static ObjectPooler instance;

    void Awake()
    {
        // One pooler survives scene loads; later copies destroy themselves.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnEnable()
    {
        // A copy that destroys itself in Awake leaves the kept queues alone.
        if (instance != this) return;
        // Rebuilt on each enable, so queue contents from before are dropped.
        damageInEffectQueue = new EffectQueue(damageInEffect);
        damageOutEffectQueue = new EffectQueue(damageOutEffect);

        bubbleExplosionQueue = new EffectQueue(bubbleExplosion);

        frozenDestroyEffectQueue = new EffectQueue(frozenDestroy);

        hunterDestroyEffQueue = new EffectQueue(hunterDestroyEff);

        fallDownEffQueue = new EffectQueue(fallDownEffect);

        wispQueue = new EffectQueue(wisp, 20);

        glowQueue = new EffectQueue(glow);

        hitCanvasQueue = new EffectQueue(hitCanvas);

        bombQueue = new EffectQueue(bomb);
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// EffectQueue is a struct passed by value, but the Queue inside is a shared reference, so
    /// Dequeue still changes the static pool.
    /// </summary>
    public static GameObject AskQueue(EffectQueue strct, Vector3 pos, Quaternion rot, Transform parent)
    {
        GameObject matched;
        if (strct.q.Count > 0)
        {
            matched = strct.q.Dequeue();
            // Fall effects leave their ball when done, so a queued object is not destroyed with it.
            if (matched)
            {
                matched.transform.position = pos;
                matched.transform.rotation = rot;
                matched.transform.parent = parent;
                matched.SetActive(true);
            }
        }
        else
        {
            matched = Instantiate(strct.o, pos, rot,parent);
            // New objects must carry GetOutInTime, which is given the pool to return to; without
            // it this throws.
            matched.GetComponent<GetOutInTime>().pool = strct.q;
            matched.transform.position = pos;
        }

        return matched;
    }
    public static GameObject AskQueue(EffectQueue strct, Vector3 pos)
    {
        GameObject matched;
        // Objects destroyed while queued, e.g. by a scene load, are dropped.
        while (strct.q.Count > 0 && !strct.q.Peek())
            strct.q.Dequeue();
        if (strct.q.Count > 0)
        {
            matched = strct.q.Dequeue();
            matched.transform.position = pos;
            matched.SetActive(true);
        }
        else
        {
            matched = Instantiate(strct.o, pos, Quaternion.identity);
            matched.GetComponent<GetOutInTime>().pool = strct.q;
            matched.transform.position = pos;
        }

        return matched;
    }
    /// <summary>
    /// Creates up to l instances, then recycles the oldest, taking it over even if it is still
    /// active.
    /// </summary>
    public static GameObject AskLimitedQueue(EffectQueue strct, Vector3 pos)
    {
        GameObject matched;
        if (strct.q.Count < strct.l)
        {
            matched = Instantiate(strct.o, pos, Quaternion.identity);
            matched.transform.position = pos;

            strct.q.Enqueue(matched);
        }
        else if (!strct.q.Peek().activeInHierarchy)
        {
            matched = strct.q.Dequeue();
            matched.transform.position = pos;
            matched.SetActive(true);
            strct.q.Enqueue(matched);
        }
        else
        {
            matched = strct.q.Dequeue();
            matched.transform.position = pos;
            strct.q.Enqueue(matched);
        }

        return matched;
    }

    /// <summary>
    /// Only empties the queues; objects in them are not destroyed.
    /// </summary>
    public static void ClearQueues()
    {
        damageInEffectQueue.q.Clear();
        damageOutEffectQueue.q.Clear();

        bubbleExplosionQueue.q.Clear();

        frozenDestroyEffectQueue.q.Clear();

        hunterDestroyEffQueue.q.Clear();

        fallDownEffQueue.q.Clear();

        wispQueue.q.Clear();

        glowQueue.q.Clear();

        hitCanvasQueue.q.Clear();

        bombQueue.q.Clear();
    }

    private void OnDestroy()
    {
    }
}
