/*
 * Blocks scrolling of the referenced ScrollRect for as long as this object stays enabled.
 */
using UnityEngine.UI;
using UnityEngine;

public class ArmouryTutorialMessage : MonoBehaviour
{
    public ScrollRect sliding;

    private void OnEnable()
    {
        sliding.enabled = false;
    }

    private void OnDisable()
    {
        sliding.enabled = true;
    }
}
