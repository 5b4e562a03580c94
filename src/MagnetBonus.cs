/*
 * Grants the magnet effect for a set time, and extends that time instead of stacking when another
 * magnet bonus is picked up while it is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagnetBonus : BonusBehaviour
{
    public static bool effected = false;
    public static int count = 0;
    public override IEnumerator Effect()
    {
        CanvasScript canvas = LevelManager.canvas;
        canvas.missionText.text = "MAGNET";
        LevelManager.canvas.StartCoroutine(LevelManager.canvas.Warning(LevelManager.canvas.missionPanel, false));
        if (effected)
        {
            // count is the bar slot saved by the first pickup, and the running loop re-reads that
            // slot's duration every frame.
            CanvasScript.barDurations[count] += duration;
        }
        else
        {
            PlayerControl.isMagnet = true;
            GameObject particle = Instantiate(bonusParticleEffect, player.transform);
            canvas.BonusBar(out count, this, duration);
            effected = true;
            // The bound is re-read every frame, so extra time added by a later pickup lengthens
            // this wait.
            for (float timer = 0; timer < CanvasScript.barDurations[count]; timer += Time.deltaTime)
            {
                yield return null;
            }
            Destroy(particle);
            PlayerControl.isMagnet = false;
            effected = false;
        }
    }
}
