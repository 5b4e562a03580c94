/*
 * Makes the object pulse in size. A coroutine started in Start eases the local scale toward
 * blinkScaleFactor times the starting scale and back again. It switches direction within 5% of
 * each end and runs while the object stays active in the hierarchy.
 */
using System.Collections;
using UnityEngine;

public class BlinkEffect : MonoBehaviour
{
    private Vector3 firstScale;
    public float blinkScaleFactor, blinkSpeed;

    // Use this for initialization
    void Start()
    {
        firstScale = transform.localScale;
        StartCoroutine(Blink());
    }

    private IEnumerator Blink()
    {
        // The peak is taken from the scale at coroutine start, which is firstScale because Start
        // records it just before.
        Vector3 blinkScale = gameObject.transform.localScale * blinkScaleFactor;
        bool increasing = true, decreasing = false;
        while (gameObject.activeInHierarchy)
        {            
            if (increasing)
            {                
                while (gameObject.transform.localScale.x < blinkScale.x * 0.95f)
                {
                    // Lerp with a fixed fraction closes the same share of the remaining gap each
                    // frame; at 0.1 it moves 10% closer. Since the scale never reaches the target
                    // exactly, 0.95 and 1.05 serve as thresholds.
                    gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale, blinkScale, blinkSpeed);
                    if (gameObject.transform.localScale.x >= blinkScale.x * 0.95f)
                    {
                        increasing = false;
                        decreasing = true;
                    }
                    yield return null;
                }
            }

            if (decreasing)
            {                
                while (gameObject.transform.localScale.x > firstScale.x * 1.05f)
                {
                    gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale, firstScale, blinkSpeed);
                    if (gameObject.transform.localScale.x <= firstScale.x * 1.05f)
                    {
                        increasing = true;
                        decreasing = false;
                    }
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
