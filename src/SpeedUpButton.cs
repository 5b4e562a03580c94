/*
 * Runs the speed boost, held by pointer on the button or by left Control. While the boost is held,
 * a charge counter drains each frame and the boost ends at zero; once released, the counter
 * refills up to speedUpAmount. The boost raises the player's maxPlayerSpeed and rotateFactor,
 * shows the trail and sets PlayerControl.overSpeed. The fill image shows the remaining charge as a
 * fraction.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpeedUpButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public Image filling, ring;

    public float speedUpIncrease;

    public float counterDecrease, counterIncrease;

    [HideInInspector]
    public bool speedUp;

    public float speedUpAmount;
    private float speedUpCounter;

    PlayerControl playerControl;

    private void Start()
    {
        speedUpIncrease += GameMaster.SpeedUpAdditionUpgrade;
        speedUpAmount += GameMaster.SpeedUpTimeUpgrade;
        counterIncrease += GameMaster.SpeedUpChargeUpgrade;

        // The charge starts full.
        speedUpCounter = speedUpAmount;

        playerControl = LevelManager.plyrCntrl;
    }

    private void Update()
    {
        if (LevelManager.isPaused)
            return;

        if (Input.GetKeyDown(KeyCode.LeftControl)) { SpeedUp(true); ring.gameObject.SetActive(true); }
        else if (Input.GetKeyUp(KeyCode.LeftControl)) { SpeedUp(false); ring.gameObject.SetActive(false); }

        if (speedUp == false)
        {
            // The counter changes by a fixed step per frame, not per second: an amount of 100 with
            // a decrease of 2 lasts 50 frames. The refill can pass speedUpAmount by up to one
            // step.
            if (speedUpCounter < speedUpAmount)
                speedUpCounter += counterIncrease;
        }
        else
        {
            speedUpCounter -= counterDecrease;

            playerControl.overspeedTrail.startWidth = playerControl.gameObject.transform.localScale.x * 2;

            if (speedUpCounter <= 0)
                SpeedUp(false);

            // With no input this frame, the boost pushes along
            // OnTouchAppearPad.InputTouchpadDirection.
            if (playerControl.forceAxis == Vector3.zero)
                playerControl.forceAxis = OnTouchAppearPad.InputTouchpadDirection;
        }

        filling.fillAmount = speedUpCounter / speedUpAmount;
    }
    private void SpeedUp(bool b)
    {
        // The speedUp flag pairs each add with one subtract, so repeated presses or releases from
        // pointer and keyboard never stack.
        if (!speedUp & b)
        {
            speedUp = true;
            playerControl.overspeedTrail.emitting = true;

            playerControl.maxPlayerSpeed += speedUpIncrease;
            playerControl.rotateFactor++;

            PlayerControl.overSpeed = true;
        }
        else if (speedUp && !b)
        {
            speedUp = false;
            playerControl.overspeedTrail.emitting = false;

            // Removes exactly what activation added.
            playerControl.maxPlayerSpeed -= speedUpIncrease;
            playerControl.rotateFactor--;

            PlayerControl.overSpeed = false;
        }
    }

    public void OnPointerDown(PointerEventData ped)
    {
        SpeedUp(true); ring.gameObject.SetActive(true);
    }

    public void OnPointerUp(PointerEventData ped)
    {
        SpeedUp(false); ring.gameObject.SetActive(false);
    }
}
