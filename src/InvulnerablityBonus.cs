/*
 * Coroutine bonus that makes the player invulnerable under a particle effect until its bar runs
 * out. Picking it up again while active adds time to the running bar instead of starting a second
 * effect.
 */
using System.Collections;
using UnityEngine;

public class InvulnerablityBonus : BonusBehaviour
{
    public static bool effected;
    public static int count;

    public override IEnumerator Effect()
    {
        CanvasScript cs = LevelManager.canvas;
        cs.missionText.text = "INVULNERABLITY";
        LevelManager.canvas.StartCoroutine(LevelManager.canvas.Warning(LevelManager.canvas.missionPanel, false));

        if (effected) { CanvasScript.barDurations[count] += duration; }
        else
        {
            PlayerControl.invulnerable = true;
            GameObject particle = Instantiate(bonusParticleEffect, plyrCntrl.playerMesh);
            cs.BonusBar(out count, this, duration);
            effected = true;
            // The wait re-reads barDurations every frame, so extensions made by later pickups are
            // honoured.
            for (float timer = 0; timer < CanvasScript.barDurations[count]; timer += Time.deltaTime) { yield return null; }
            Destroy(particle);
            PlayerControl.invulnerable = false;
            effected = false;
        }
    }
}
