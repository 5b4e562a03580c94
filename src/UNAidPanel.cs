/*
 * Panel where the player picks aids. OnEnable sets it up with a selection limit of one, and
 * UNAidButton.Select fills the static queues. GiveAids takes the first queued choice as
 * LevelManager.tokenAid's aid and an optional second choice as its reward aid. It spawns each one
 * under the player and writes their names into the mission text, then empties the list and closes
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UNAidPanel : MonoBehaviour
{
    public static Queue<UNAidButton> aids = new Queue<UNAidButton>();
    public static Queue<Toggle> aidPanelToggles = new Queue<Toggle>();
    public TextMeshProUGUI description;
    public static bool willBeReward;
    public static int deservedCount;
    CanvasScript canvas;
    private void OnEnable()
    {
        canvas = LevelManager.canvas;
        LevelManager.lvl.SetupAidPanels();
        canvas.unAidLoadButton.SetActive(false);
        deservedCount = 1;
        description.text = "CHOOSE WISELY";
    }
    public void GiveAids()
    {
        if (aids.Count > 0)
        {
            // Peek followed by Dequeue reads the same button twice: first its aid, then its name.
            LevelManager.tokenAid.aid = aids.Peek().aid;
            canvas.missionText.text = LevelManager.tokenAid.aidName = aids.Dequeue().aidNameText.text;
        }
        if (aids.Count > 0) 
        {
            LevelManager.tokenAid.rewardAid = aids.Peek().aid;
            LevelManager.tokenAid.rewardAidName = aids.Peek().aidNameText.text;
            canvas.missionText.text += " & " + aids.Dequeue().aidNameText.text;
            // Taking a second pick costs one perk.
            LevelManager.perkCount -= 1;
        }
        if (LevelManager.tokenAid.aid) { Instantiate(LevelManager.tokenAid.aid, LevelManager.player.transform); }
        if (LevelManager.tokenAid.rewardAid) { Instantiate(LevelManager.tokenAid.rewardAid, LevelManager.player.transform); }
        if (LevelManager.tokenAid.aid) { canvas.StartAidWarningCoroutine(); }
        canvas.EmptyAidList();
        canvas.CloseAidPanel();
    }
}
