/*
 * Drives one tutorial hint object. It optionally pauses the game while enabled and resumes on
 * disable, and it pulses blinkObject between its starting scale and that scale times
 * blinkScaleFactor. Update picks a dismissal rule from the GameObject's name. Two hints call
 * Tutorial.Close once the touchpad image or the overspeed trail appears, and the others hide
 * themselves when a menu opens or the shield state changes. Four of them write a fixed slot of
 * GameMaster.tutorialsChecked on every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialMessage : MonoBehaviour
{
    public GameObject blinkObject;
    public float blinkScaleFactor;
    public float blinkSpeed;
    public bool pauseOnStart;
    public Tutorial mainTutorial;
    public MainCanvas mainMenuScript;
    Vector3 firstScale;
    void Start()
    {
        
        if (pauseOnStart) { 
            LevelManager.PauseGame(); 
            LevelManager.isPausedOnMessage = true;
        }
        if(blinkObject)
        {
            // firstScale must be captured before Blink starts, because Blink uses it as the lower
            // bound of the pulse.
            firstScale = blinkObject.transform.localScale;
            StartCoroutine(Blink());
        }
    }                  

    // Update is called once per frame
    void Update()
    {
        if (gameObject.name == "ExpressionTouchpad")
        {
            // Close advances the Tutorial's lesson and resumes play, so seeing the touchpad on
            // screen dismisses this hint.
            if (LevelManager.touchPad.vjImg.gameObject.activeInHierarchy) { mainTutorial.Close(gameObject); }
        }
        if (gameObject.name == "ExpressionTurbo")
        {
            if (LevelManager.plyrCntrl.overspeedTrail.emitting) { mainTutorial.Close(gameObject); }
        }
        if (gameObject.name == "ExpressionArmoury")
        {
            if (mainMenuScript.skillMenu.activeInHierarchy) { gameObject.SetActive(false); }
            GameMaster.tutorialsChecked[0] = true;
        }
        if(gameObject.name == "StoreTutorialPanel")
        {
            if (GameMaster.Shield) { gameObject.SetActive(false); }
            GameMaster.tutorialsChecked[4] = true;
        }
        if(gameObject.name == "ExpressionSupplyCrate")
        {
            if(mainMenuScript.perkMenu.activeInHierarchy) { gameObject.SetActive(false); }
            GameMaster.tutorialsChecked[5] = true;
        }
        if(gameObject.name == "ExpressionShield")
        {
            if (!GameMaster.Shield) { gameObject.SetActive(false); }
            GameMaster.tutorialsChecked[6] = false;
        }
    }

    private void OnDisable()
    {
        // Undoes the pause taken in Start whenever this hint is hidden or destroyed.
        if(pauseOnStart) { 
            LevelManager.ResumeGame(); 
            LevelManager.isPausedOnMessage = false;
        }
    }
    /// <summary>
    /// Alternates two phases while this object is active. It lerps toward the enlarged scale until
    /// x reaches 95% of it, then back toward firstScale until x is within 105% of it. Lerp covers a
    /// fixed fraction of the remaining gap each frame, so the approach slows and the margins let
    /// each phase end. Example: firstScale 1, factor 2 and speed 0.1 give x values of 1.1, 1.19 and
    /// so on, until x reaches 1.9.
    /// </summary>
    IEnumerator Blink()
    {
        Vector3 blinkScale = blinkObject.transform.localScale * blinkScaleFactor;
        bool increasing = true;
        bool decreasing = false;

        while (gameObject.activeInHierarchy)
        {
            if (increasing)
            {
                while (blinkObject.transform.localScale.x < blinkScale.x * 0.95f)
                {
                    blinkObject.transform.localScale = Vector3.Lerp(blinkObject.transform.localScale, blinkScale, blinkSpeed);
                    if (blinkObject.transform.localScale.x >= blinkScale.x * 0.95f)
                    {
                        increasing = false;
                        decreasing = true;
                    }
                    yield return null;
                }
            }
            if (decreasing)
            {
                while(blinkObject.transform.localScale.x > firstScale.x * 1.05f)
                {
                    blinkObject.transform.localScale = Vector3.Lerp(blinkObject.transform.localScale, firstScale, blinkSpeed);
                    if (blinkObject.transform.localScale.x <= firstScale.x * 1.05f)
                    {
                        increasing = true;
                        decreasing = false;
                    }
                    yield return null;
                }
            }
            yield return null;
        }
    }
}
