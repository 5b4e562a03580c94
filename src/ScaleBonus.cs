/*
 * Grows the player toward scaleIncrease times its size, capped at maxScale, for the bonus bar's
 * duration, then snaps back to the size it had at pickup. The static effected and count fields are
 * shared by all copies, so a second pickup during the effect only lengthens the running bar.
 * Listeners on OnScaleBonus and OnReverseScaleBonus hear the start and the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScaleBonus : BonusBehaviour
{
    public float scaleIncrease;

    public static bool effected;

    public static int count;

    public delegate void ScaleBonusMethods();

    public static event ScaleBonusMethods OnScaleBonus;
    public static event ScaleBonusMethods OnReverseScaleBonus;

    private Vector3 tempScale;
    private Vector3 tempIncreasedScale;

    private LevelManager lvl;

    protected new void Start()
    {
        base.Start();
        lvl = FindObjectOfType<LevelManager>();
    }

    public override IEnumerator Effect()
    {
        var cnvs = LevelManager.canvas;
        cnvs.missionText.text = "BIGBOY";
        LevelManager.canvas.StartCoroutine(LevelManager.canvas.Warning(LevelManager.canvas.missionPanel));

        if (effected)
            CanvasScript.barDurations[count] += duration;
        else
        {
            if (OnScaleBonus != null)
                OnScaleBonus();

            PlayerControl.isMassive = true;

            cnvs.BonusBar(out count, this, duration);

            effected = true;

            tempScale = player.transform.localScale;

            tempIncreasedScale.x = tempScale.x * scaleIncrease;

            // Scale 1.5 with scaleIncrease 2 and maxScale 2.5 targets 2.5. The lower bound stops a
            // factor under 1 from shrinking the player.
            tempIncreasedScale.x = Mathf.Clamp(tempIncreasedScale.x, tempScale.x, LevelManager.plyrCntrl.maxScale);
            tempIncreasedScale.y = tempIncreasedScale.z = tempIncreasedScale.x;

            // The duration is re-read every frame, so extensions from later pickups lengthen this
            // loop.
            for (var timer = 0f; timer < CanvasScript.barDurations[count]; timer += Time.deltaTime)
            {
                player.transform.localScale = Vector3.Lerp(player.transform.localScale, tempIncreasedScale, 0.1f);
                yield return null;
            }

            // Restoring the saved scale discards any growth or damage taken during the effect.
            player.transform.localScale = tempScale;

            if (OnReverseScaleBonus != null)
                OnReverseScaleBonus();

            PlayerControl.isMassive = false;
            effected = false;
        }
    }
}
