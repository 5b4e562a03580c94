/*
 * On start, an armoury panel shows tutorial panel 1 once, when tutorial 1 is done, level 2 is
 * unlocked and tutorial 4 is unseen. A supply panel hides tutorial panel 2 when it is disabled.
 */
using UnityEngine;

public class MainMenuPanel : MonoBehaviour
{
    public MainCanvas mainMenuScript;
    public bool armoury;
    public bool supply;
    void Start()
    {
        if (armoury && !GameMaster.tutorialsChecked[4] && GameMaster.tutorialsChecked[1] && GameMaster.levelLockStates[2])
        {
            mainMenuScript.tutorialPanels[1].SetActive(true);
            GameMaster.tutorialsChecked[4] = true;
        }
    }
    void OnDisable()
    {
        if (supply)
        {
            mainMenuScript.tutorialPanels[2].SetActive(false);
        }
    }
}
