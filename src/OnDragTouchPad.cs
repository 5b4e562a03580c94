/*
 * A touch joystick turns drags on a panel into a horizontal direction in InputDirection, with
 * screen x mapped to world x and screen y to world z. The knob image appears where the finger goes
 * down, follows the drag, points its up axis along the direction, and hides on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnDragTouchPad : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public Image touchPanel;
    public Image vjImg;
    public Vector3 InputDirection;
    public float posStep;
    public float distanceInput;
    private Vector2 pos = Vector2.zero;
    private Vector2 dragPos;
    Vector2 dir;

    public virtual void OnPointerDown(PointerEventData ped)
    {
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(touchPanel.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            vjImg.rectTransform.anchoredPosition = pos;
        }

        vjImg.gameObject.SetActive(true);
        OnDrag(ped);
    }

    public virtual void OnDrag(PointerEventData ped)
    {

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(touchPanel.rectTransform, ped.position, ped.pressEventCamera, out dragPos))
        {
            // The anchor jumps to the finger once the drag reaches posStep, which leaves a zero
            // offset. The direction therefore updates only for offsets between distanceInput and
            // posStep. With posStep 50 and distanceInput 10, an offset of 30 updates it, while an
            // offset of 60 moves the anchor and keeps the old direction.
            if ((dragPos - pos).magnitude >= posStep)
            {
                pos = dragPos;
            }
            if ((dragPos - pos).magnitude >= distanceInput)
            {
                InputDirection.x = (dragPos - pos).normalized.x;
                InputDirection.y = 0;
                InputDirection.z = (dragPos - pos).normalized.y;
            }
            vjImg.rectTransform.anchoredPosition = dragPos;
            vjImg.rectTransform.up = new Vector2(InputDirection.x, InputDirection.z);
        }
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        vjImg.rectTransform.anchoredPosition = pos;

        vjImg.gameObject.SetActive(false);
    }
}
