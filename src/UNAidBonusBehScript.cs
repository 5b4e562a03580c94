/*
 * A bonus effect that registers itself as LevelManager.tokenAid and opens the aid panel, where
 * UNAidPanel.GiveAids later fills in its aid fields.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UNAidBonusBehScript : BonusBehaviour
{
    public GameObject aid;
    public GameObject rewardAid;
    public string aidName;
    public string rewardAidName;
    
    public override IEnumerator Effect()
    {
        LevelManager.tokenAid = this;
        LevelManager.canvas.OpenAidPanel();
        yield break;
    }
}
