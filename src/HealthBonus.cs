/*
 * Bonus effect that shows a HEALTH message on the mission panel, then enlarges the player by
 * healthIncrease and ends at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealthBonus : BonusBehaviour
{
    public float healthIncrease;
    public override IEnumerator Effect()
    {
        LevelManager.canvas.missionText.text = "HEALTH";
        LevelManager.canvas.StartCoroutine(LevelManager.canvas.Warning(LevelManager.canvas.missionPanel, false));
        plyrCntrl.EnlargePlayer(healthIncrease);
        yield break;
    }
}
