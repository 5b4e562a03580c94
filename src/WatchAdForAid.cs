/*
 * Runs a 180-second cooldown for a rewarded video that grants an extra aid choice. Update draws
 * the time remaining since GameMaster.gameMenuAdForAidTime into the fill image. Once that time is
 * spent and a video is loaded, Update enables the button and starts a pulsing scale animation.
 * WatchAd subscribes the ad event handlers, shows the video and restarts the cooldown. The
 * handlers are removed again when the ad closes or, after a reward, on the next Update.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using System;

public class WatchAdForAid : MonoBehaviour
{
    public Image fill;
    const float timeToWatch = 180f;
    public Button watchButton;
    /// <summary>
    /// Handle of the running Blink; null lets Update start a new one.
    /// </summary>
    Coroutine blink;
    Vector3 firstScale;
    public TextMeshProUGUI description;
    /// <summary>
    /// Set by the reward handler and consumed by Update.
    /// </summary>
    bool rewarded = false;

    public float blinkScaleFactor, blinkSpeed;

    private void Start()
    {
        firstScale = transform.localScale;
    }
    private void OnEnable()
    {
    }

    void Update()
    {
        // Elapsed time over 180 s: 90 s gives 0.5. Image clamps fillAmount to 0..1, so it reaches
        // and stays at 0 once the cooldown ends.
        fill.fillAmount = 1f - (float)(DateTime.UtcNow - GameMaster.gameMenuAdForAidTime).TotalSeconds / timeToWatch;

        if (fill.fillAmount <= 0)
        {
            if (GameMaster.instance.rewardBasedVideo.IsLoaded())
            {
                watchButton.interactable = true;

                if (blink == null)
                {
                    blink = StartCoroutine(Blink());
                }

            }
        }

        else
        {
            watchButton.interactable = false;
        }

        if (rewarded)
        {
            rewarded = false;
            // Removing a handler that AdClosed already removed has no effect, so either path
            // leaves no subscriptions.
            GameMaster.instance.rewardBasedVideo.OnAdRewarded -= OnAdRewarded;
            GameMaster.instance.rewardBasedVideo.OnAdOpening -= OnAdOpened;
            GameMaster.instance.rewardBasedVideo.OnAdClosed -= AdClosed;
            GameMaster.instance.rewardBasedVideo.OnAdCompleted -= OnAdCompleted;

        }
    }

    public void WatchAd()
    {
        // Subscribes before showing so that events raised by this showing reach the handlers.
        GameMaster.instance.rewardBasedVideo.OnAdRewarded += OnAdRewarded;
        GameMaster.instance.rewardBasedVideo.OnAdOpening += OnAdOpened;
        GameMaster.instance.rewardBasedVideo.OnAdClosed += AdClosed;
        GameMaster.instance.rewardBasedVideo.OnAdCompleted += OnAdCompleted;
        GameMaster.instance.ShowRewardBasedVideo();

        watchButton.interactable = false;
        // Resetting the timestamp restarts the 180 s cooldown. Fill set to 1 makes Blink's loop
        // condition fail, so it ends by itself, and the cleared handle lets a later cycle start a
        // new one.
        GameMaster.gameMenuAdForAidTime = DateTime.UtcNow;
        fill.fillAmount = 1f;
        blink = null;
        transform.localScale = firstScale;

    }

    void OnAdRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        Debug.Log("ON AD REWARDED");
        // deservedCount is capped at 2.
        if (UNAidPanel.deservedCount < 2)
        {
            UNAidPanel.deservedCount++;
        }
        description.text = "CHOOSE ONE MORE";
        LevelManager.canvas.unAidLoadButton.SetActive(false);
            rewarded = true;
    }

    void OnAdCompleted(object sender, EventArgs args)
    {
        Debug.Log("AD COMPLETED");
    }

    void OnAdOpened(object sender, EventArgs args)
    {
        Debug.Log("AD OPENED");
    }

    private void AdClosed(object sender, EventArgs args)
    {
        Debug.Log("AFTER AD");
        GameMaster.instance.rewardBasedVideo.OnAdRewarded -= OnAdRewarded;
        GameMaster.instance.rewardBasedVideo.OnAdOpening -= OnAdOpened;
        GameMaster.instance.rewardBasedVideo.OnAdClosed -= AdClosed;
        GameMaster.instance.rewardBasedVideo.OnAdCompleted -= OnAdCompleted;
        Debug.Log("OLAYLAR CIKARILDI");
    }

    IEnumerator Blink()
    {
        // The target is taken from the scale when Blink starts.
        Vector3 blinkScale = transform.localScale * blinkScaleFactor;
        bool increasing = true, decreasing = false;
        while (fill.fillAmount <= 0)
        {
            if (increasing)
            {
                // Lerp only approaches its target, so each phase switches at 90% of the enlarged
                // scale or within 110% of the start scale instead of waiting for equality.
                while (transform.localScale.x < blinkScale.x * 0.9f)
                {
                    transform.localScale = Vector3.Lerp(transform.localScale, blinkScale, blinkSpeed);
                    if (transform.localScale.x >= blinkScale.x * 0.9f)
                    {
                        increasing = false;
                        decreasing = true;
                    }
                    yield return null;
                }




            }
            if (decreasing)
            {
                while (transform.localScale.x > firstScale.x * 1.1f)
                {
                    transform.localScale = Vector3.Lerp(transform.localScale, firstScale, blinkSpeed);
                    if (transform.localScale.x <= firstScale.x * 1.1f)
                    {
                        increasing = true;
                        decreasing = false;
                    }
                    yield return null;
                }

            }
            yield return null;
        }
        // Restores the original size once the cooldown restarts.
        transform.localScale = firstScale;
    }


    private void OnDisable()
    {
        // Clearing the handle lets Update start a fresh Blink when the panel is shown again.
        blink = null;
        Debug.Log("disabled");
        transform.localScale = firstScale;
    }
}
