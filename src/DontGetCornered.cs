/*
 * Sets BubbleAI.dontGetCornered on non-trigger colliders of layer 11 while they are inside this
 * trigger, and clears it when they leave.
 */
using UnityEngine;

public class DontGetCornered : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            if(other.gameObject.layer == 11)
            {
                other.GetComponent<BubbleAI>().dontGetCornered = true;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (!other.isTrigger)
        {
            if (other.gameObject.layer == 11)
            {
                other.GetComponent<BubbleAI>().dontGetCornered = false;
            }
        }
    }
}
