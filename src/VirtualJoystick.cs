/*
 * Turns presses and drags on a background image into a direction on the X–Z plane of at most unit
 * length, exposed through InputDirection. The knob image moves to match, and releasing the pointer
 * resets both to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public Image bgImg;
    public Image jsImg;
    public Image touchpadPanel;
    public RectTransform vjRect;
    public Vector3 InputDirection { set; get; }
    void Start()
    {
        bgImg = GetComponent<Image>();        
        // GetComponentsInChildren includes this object's own Image at index 0, so the knob is the
        // second one found.
        jsImg = GetComponentsInChildren<Image>()[1];
        InputDirection = Vector3.zero;
    }
    public virtual void OnDrag(PointerEventData ped)
    {
        Vector2 pos = Vector2.zero;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgImg.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {

            pos.x = (pos.x / bgImg.rectTransform.sizeDelta.x);
            pos.y = (pos.y / bgImg.rectTransform.sizeDelta.y);

            // Maps the local fraction to -1..1: with pivot 1 the range -1..0 is doubled and
            // shifted by +1, otherwise 0..1 is doubled and shifted by -1. Width 200, pivot 0 and a
            // touch at x 150 give 0.75, then 0.5.
            float x = (bgImg.rectTransform.pivot.x == 1) ? pos.x * 2 + 1 : pos.x * 2 - 1;
            float y = (bgImg.rectTransform.pivot.y == 1) ? pos.y * 2 + 1 : pos.y * 2 - 1;

            InputDirection = new Vector3(x, 0, y);
            InputDirection = (InputDirection.magnitude > 1) ? InputDirection.normalized : InputDirection;

            // The knob travels at most a third of the background size from its anchor.
            jsImg.rectTransform.anchoredPosition =
                new Vector3(InputDirection.x * (bgImg.rectTransform.sizeDelta.x / 3), InputDirection.z * (bgImg.rectTransform.sizeDelta.y / 3));
        }
    }
    public virtual void OnPointerDown(PointerEventData ped)
    {
        OnDrag(ped);
    }
    public virtual void OnPointerUp(PointerEventData ped)
    {
        InputDirection = Vector3.zero;
        jsImg.rectTransform.anchoredPosition = Vector3.zero;
    }

}
