/*
 * Runs a step-by-step tutorial made of UI panels for one slot of GameMaster.tutorialsChecked. If
 * that slot is unset, Start pauses the game and opens the first panel. Otherwise it sets the level
 * to zero red hunters and minion mode. Panels then advance either through NextLesson or through
 * Close, followed by the timed coroutines. lessonIndex is the single cursor that all of these
 * steps move.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial : MonoBehaviour
{
    public Transform[] tutorialPanels;
    public int tutorialIndex;
    public GameObject expressions;
    private int lessonIndex;

    void Start()
    {
        if(!GameMaster.tutorialsChecked[tutorialIndex])
        {
            InsertLesson(0);
            return;
        }
        else
        {
            // These are the same level settings that CountForNextLesson applies when the last
            // panel is reached.
            LevelManager.lvl.maxRedHunters = 0;
            LevelManager.lvl.minionLevel = true;
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < tutorialPanels.Length; i++)
        {
            if (tutorialPanels[i].gameObject.activeInHierarchy)
            {
                // This is rechecked every frame, so the mission panel stays hidden for as long as
                // any tutorial panel is active.
                LevelManager.canvas.missionPanel.SetActive(false);
            }
        }
        if (LevelManager.win) { tutorialPanels[tutorialPanels.Length - 1].gameObject.SetActive(false); }
    }

    void InsertLesson(int index)
    {
        LevelManager.PauseGame();
        LevelManager.canvas.missionPanel.SetActive(false);
        LevelManager.isPausedOnMessage = true;
        // Moves the expressions object under the main canvas at sibling index 11, resetting its
        // scale and centring it on the canvas.
        expressions.transform.parent = LevelManager.canvas.transform;
        expressions.transform.SetSiblingIndex(11);
        expressions.transform.localScale = Vector3.one;
        expressions.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;        
        // Always opens the first panel, matching lessonIndex starting at 0.
        tutorialPanels[0].gameObject.SetActive(true);
    }
    /// <summary>
    /// Button handler that hides the current panel and shows the next one. After the last panel, it
    /// resumes the game unless the pause menu is open and marks this tutorial as seen. For example,
    /// with 3 panels the third call moves lessonIndex to 3 and takes the else branch.
    /// </summary>
    public void NextLesson()
    {
        SoundManager.instance.ButtonClickSound();
        LevelManager.canvas.missionPanel.SetActive(false);
        tutorialPanels[lessonIndex].gameObject.SetActive(false);        
        lessonIndex = lessonIndex + 1;
        if(lessonIndex < tutorialPanels.Length) { tutorialPanels[lessonIndex].gameObject.SetActive(true); }
        else
        { 
            if (!LevelManager.canvas.pausePanel.activeInHierarchy) { LevelManager.ResumeGame(); }
            LevelManager.isPausedOnMessage = false;
            GameMaster.tutorialsChecked[tutorialIndex] = true;
        }
    }
    /// <summary>
    /// Closes the given window without showing the next panel at once. It advances lessonIndex,
    /// resumes play, and leaves CountForNextLesson to show that panel five seconds later.
    /// </summary>
    public void Close(GameObject window)
    {
        SoundManager.instance.ButtonClickSound();
        window.SetActive(false);
        lessonIndex = lessonIndex + 1;
        if (!LevelManager.canvas.pausePanel.activeInHierarchy) { LevelManager.ResumeGame(); }
        LevelManager.isPausedOnMessage = false;
        StartCoroutine(CountForNextLesson());
    }
    IEnumerator CountForShowingLesson()
    {
        yield return new WaitForSeconds(7);
        if (lessonIndex < tutorialPanels.Length - 1)
        {
            tutorialPanels[lessonIndex].gameObject.SetActive(false);
            lessonIndex = lessonIndex + 1;
            
            StartCoroutine(CountForNextLesson());
        }
    }
    IEnumerator CountForNextLesson()
    {
        yield return new WaitForSeconds(5);
        if (lessonIndex < tutorialPanels.Length) { tutorialPanels[lessonIndex].gameObject.SetActive(true); }
        else { GameMaster.tutorialsChecked[tutorialIndex] = true; }
        // When the panel just shown is the last one, the slot is marked seen and the level
        // switches to minion mode.
        if (lessonIndex == tutorialPanels.Length-1)
        {
            LevelManager.lvl.maxRedHunters = 0;
            LevelManager.lvl.minionLevel = true;
            GameMaster.tutorialsChecked[tutorialIndex] = true;
            StartCoroutine(CountForShowingLesson());
        }
    }

    private void OnDestroy()
    {
        // If this is destroyed while build index 1 is the active scene, a won level with slot 0
        // still unchecked starts the main tutorial through GameMaster.
        if(SceneManager.GetActiveScene().buildIndex == 1)
        {
            if(LevelManager.win && !GameMaster.tutorialsChecked[0])
            {
                GameMaster.instance.StartTutorialMain(0);
            }
        }
    }
}
