/*
 * Makes a bubble copy itself up to three times, once every 5 to 10 random seconds. This happens
 * only while LevelManager.bubbleCount is at most lvl.maxBubbles. Each copy runs its own Start and
 * so can make three copies of its own.
 */
using UnityEngine;

public class CloneBubble : MonoBehaviour
{
    private float cloneTime, timer;
    private int cloneCount;
    public LevelManager lvl;
    // Start is called before the first frame update
    void Start()
    {
        timer = 0f;
        cloneTime = Random.Range(5f, 10f);
        cloneCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (LevelManager.bubbleCount <= lvl.maxBubbles && cloneCount < 3)
        {
            CloneTimer();
        }
    }

    void CloneTimer()
    {
        if (timer < cloneTime)
            timer += Time.deltaTime;
        else
        {
            Clone();
            timer = 0f;
        }
    }

    void Clone()
    {
        transform.RotateAround(transform.position, Vector3.up, Random.Range(90, 270));
        // The copy is placed one unit forward with identity rotation; the rotation above turns
        // only this bubble.
        Instantiate(this, transform.position + Vector3.forward, Quaternion.identity);
        LevelManager.bubbleCount += 1;
        cloneCount++;
        cloneTime = Random.Range(5f, 10f);
    }

}
