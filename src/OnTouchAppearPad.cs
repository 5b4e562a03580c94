/*
 * A floating joystick shows its base and knob where the finger goes down. It turns the offset from
 * the anchor to the finger into a normalized x/z direction, published both on the instance and in
 * a static field. Once the knob strays more than 75 units from the base, Update pulls the base
 * after the finger, so the stick follows long drags.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnTouchAppearPad : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public Image touchPanel;
    public Image vjImg;
    public Image bgImg;
    public Vector3 InputDirection;
    public static Vector3 InputTouchpadDirection;
    private Vector2 pos = Vector2.zero;
    private Vector2 vjPos;
    private Vector2 dragPos;
    Vector2 dir;
    Vector2 lastDistance;

    private void Update()
    {
        if ((vjImg.rectTransform.anchoredPosition - bgImg.rectTransform.anchoredPosition).magnitude > 75f)
        {
            // The base covers 5% of the remaining gap each frame, so a gap of 100 moves it by 5.
            bgImg.rectTransform.anchoredPosition = Vector2.Lerp(bgImg.rectTransform.anchoredPosition, vjPos, 0.05f);
        }
    }

    public virtual void OnPointerDown(PointerEventData ped)
    {
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(touchPanel.rectTransform, ped.position, ped.pressEventCamera, out pos))
        {
            bgImg.rectTransform.anchoredPosition = pos;
            vjImg.rectTransform.anchoredPosition = pos;

        }
        bgImg.gameObject.SetActive(true);
        vjImg.gameObject.SetActive(true);
        OnDrag(ped);
    }

    public virtual void OnDrag(PointerEventData ped)
    {

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(touchPanel.rectTransform, ped.position, ped.pressEventCamera, out dragPos))
        {
            vjImg.rectTransform.anchoredPosition = dragPos;
            dir = dragPos - pos;
            if ((vjImg.rectTransform.anchoredPosition - bgImg.rectTransform.anchoredPosition).magnitude < 75f)
            {
                // While the knob is within 75 units, the anchor resets to the base, so the
                // direction is measured from the base.
                pos = bgImg.rectTransform.anchoredPosition;
                dir = dragPos - pos;
            }
            else
            {
                // Beyond 75 units, vjPos is the point 75 units back from the finger toward the old
                // anchor, which is the target the base drifts toward.
                vjPos = dragPos - Vector2.ClampMagnitude(dir, 75f);
            }
            InputDirection.x = dir.normalized.x;
            InputDirection.y = 0;
            InputDirection.z = dir.normalized.y;
            InputTouchpadDirection = InputDirection;
        }
    }

    public virtual void OnPointerUp(PointerEventData ped)
    {
        vjImg.rectTransform.anchoredPosition = pos;
        InputDirection = Vector3.zero;
        bgImg.gameObject.SetActive(false);
        vjImg.gameObject.SetActive(false);
    }
}
