/*
 * Multiplies engine power and raises max speed for the bonus bar's duration, then restores both
 * from the player's saved base values. A pickup during the effect only lengthens the running bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeedBonus : BonusBehaviour
{
    public float powerInc; //engine's power

    public float maxSpeedIncrease;

    public static bool effected;

    public static int count;

    public override IEnumerator Effect()
    {
        var cnvs = LevelManager.canvas;
        cnvs.missionText.text = "SPEED";
        LevelManager.canvas.StartCoroutine(LevelManager.canvas.Warning(LevelManager.canvas.missionPanel));

        if (effected)
            CanvasScript.barDurations[count] += duration;
        else
        {
            cnvs.BonusBar(out count, this, duration);
            effected = true;

            plyrCntrl.power *= powerInc;

            var speedUp = FindObjectOfType<SpeedUpButton>();

            // The boost button adds speedUpIncrease to maxPlayerSpeed directly, so it is re-added
            // while boosting: a base of 10, an increase of 3 and a boost of 5 give 18.
            plyrCntrl.maxPlayerSpeed = plyrCntrl.tempMaxSpeed + maxSpeedIncrease;

            if (PlayerControl.overSpeed)
                plyrCntrl.maxPlayerSpeed += speedUp.speedUpIncrease;

            for (var timer = 0f; timer < CanvasScript.barDurations[count]; timer += Time.deltaTime)
            {
                yield return null;
            }

            // Restores the base values, which drops any other power changes made during the
            // effect.
            plyrCntrl.power = plyrCntrl.tempPower;
            plyrCntrl.maxPlayerSpeed = plyrCntrl.tempMaxSpeed;

            // Keeps the boost's share if the boost is still held.
            if (PlayerControl.overSpeed)
                plyrCntrl.maxPlayerSpeed += speedUp.speedUpIncrease;

            effected = false;
        }
    }
}
