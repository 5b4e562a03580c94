/*
 * Pools effect and pickup objects in static queues so they can be reused instead of instantiated
 * each time. One instance survives scene loads and builds every queue from its prefab fields when
 * enabled. AskQueue takes a queued object or instantiates a new one and hands that object its
 * queue through GetOutInTime. AskLimitedQueue instead keeps every object it creates in its queue
 * and rotates through them up to a cap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Although this is a struct, its Queue is a reference, so the copies passed to the Ask methods
    /// still dequeue from and enqueue into the one shared queue.
    /// </summary>
    [System.Serializable]
    public struct EffectQueue
    {
        public Queue<GameObject> queue;
        public GameObject prefab;
        /// <summary>
        /// Only AskLimitedQueue reads limit; AskQueue ignores it.
        /// </summary>
        public int limit;

        public EffectQueue(GameObject obj)
        {
            queue = new Queue<GameObject>();
            prefab = obj;
            limit = 0;
        }

        public EffectQueue(GameObject obj, int limit)
        {
            queue = new Queue<GameObject>();
            prefab = obj;
            this.limit = limit;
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

    /// <summary>
    /// The first instance is kept across scene loads and any later copy destroys itself, so the
    /// static queues stay tied to one pooler's prefabs.
    /// </summary>
    void Awake()
    {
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
        // Each enable replaces every queue with a new empty one; objects handed out earlier keep
        // the queue reference they were given.
        damageInEffectQueue = new EffectQueue(damageInEffect);
        damageOutEffectQueue = new EffectQueue(damageOutEffect);

        bubbleExplosionQueue = new EffectQueue(bubbleExplosion);

        frozenDestroyEffectQueue = new EffectQueue(frozenDestroy);

        hunterDestroyEffQueue = new EffectQueue(hunterDestroyEff);

        fallDownEffQueue = new EffectQueue(fallDownEffect);

        // Only the wisp queue is capped, at 20, for use with AskLimitedQueue.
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

    public static GameObject AskQueue(EffectQueue effectQueue, Vector3 pos, Quaternion rot, Transform parent)
    {
        GameObject matched;
        if (effectQueue.queue.Count > 0)
        {
            matched = effectQueue.queue.Dequeue();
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
            // A new instance is not enqueued here; it only receives its queue through
            // GetOutInTime.pool.
            matched = Instantiate(effectQueue.prefab, pos, rot,parent);
            matched.GetComponent<GetOutInTime>().pool = effectQueue.queue;
            matched.transform.position = pos;
        }

        return matched;
    }
    public static GameObject AskQueue(EffectQueue effectQueue, Vector3 pos)
    {
        GameObject matched;
        // Objects destroyed while queued, e.g. by a scene load, are dropped.
        while (effectQueue.queue.Count > 0 && !effectQueue.queue.Peek())
            effectQueue.queue.Dequeue();
        if (effectQueue.queue.Count > 0)
        {
            matched = effectQueue.queue.Dequeue();
            matched.transform.position = pos;
            matched.SetActive(true);
        }
        else
        {
            // Unlike the other overload, a new object gets identity rotation and no parent.
            matched = Instantiate(effectQueue.prefab, pos, Quaternion.identity);
            matched.GetComponent<GetOutInTime>().pool = effectQueue.queue;
            matched.transform.position = pos;
        }

        return matched;
    }
    /// <summary>
    /// Creates up to limit instances, then recycles the oldest, taking it over even if it is still
    /// active.
    /// </summary>
    public static GameObject AskLimitedQueue(EffectQueue effectQueue, Vector3 pos)
    {
        GameObject matched;
        // Every object created here stays in the queue. With the wisp limit of 20, the first 20
        // requests instantiate, and the 21st reuses the oldest wisp.
        if (effectQueue.queue.Count < effectQueue.limit)
        {
            matched = Instantiate(effectQueue.prefab, pos, Quaternion.identity);
            matched.transform.position = pos;

            effectQueue.queue.Enqueue(matched);
        }
        else if (!effectQueue.queue.Peek().activeInHierarchy)
        {
            matched = effectQueue.queue.Dequeue();
            matched.transform.position = pos;
            matched.SetActive(true);
            effectQueue.queue.Enqueue(matched);
        }
        else
        {
            matched = effectQueue.queue.Dequeue();
            matched.transform.position = pos;
            effectQueue.queue.Enqueue(matched);
        }

        return matched;
    }

    /// <summary>
    /// Only empties the queues; the pooled objects themselves are neither destroyed nor
    /// deactivated.
    /// </summary>
    public static void ClearQueues()
    {
        damageInEffectQueue.queue.Clear();
        damageOutEffectQueue.queue.Clear();

        bubbleExplosionQueue.queue.Clear();

        frozenDestroyEffectQueue.queue.Clear();

        hunterDestroyEffQueue.queue.Clear();

        fallDownEffQueue.queue.Clear();

        wispQueue.queue.Clear();

        glowQueue.queue.Clear();

        hitCanvasQueue.queue.Clear();

        bombQueue.queue.Clear();
    }

    private void OnDestroy()
    {
    }
}
