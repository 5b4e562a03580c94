/*
 * Offers a rewarded video that pays the coins earned in the level a second time. It runs on a
 * 600-second cooldown measured from GameMaster.gameEndDoubleCoinTime. Update drives the fill image
 * and button, and pulses the panel with Blink while the video is available. WatchAd subscribes the
 * ad handlers, shows the video and restarts the cooldown. The reward handler credits the coins and
 * raises a flag that Update consumes to slide in the double mark and drop the handlers, which
 * AdClosed also drops.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WatchAdForDoubleCoin : MonoBehaviour
{
    public Image fill;
    public RectTransform doubleMark;
    public TextMeshProUGUI plusCoinText;
    public const float timeToWatch = 600; //10 mins
    public Button watchButton;
    /// <summary>
    /// Handle of the running Blink; null lets Update start another.
    /// </summary>
    Coroutine blink;
    Vector3 firstScale;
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
        // With no level coins the fill is not recomputed, so it keeps its previous value and the
        // button state follows that value.
        if (LevelManager.coin > 0)
        {
            // Elapsed time over 600 s: 150 s gives 0.75. Image clamps fillAmount to 0..1, so it
            // stays at 0 after the cooldown.
            fill.fillAmount = 1f - (float)(DateTime.UtcNow - GameMaster.gameEndDoubleCoinTime).TotalSeconds / timeToWatch;
        }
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
            // Started on LevelManager.lvl rather than this component, so the slide keeps running
            // even if this object is deactivated.
            LevelManager.lvl.StartCoroutine(DoubleMarkSlide()); 
            rewarded = false;
            // Removing one that AdClosed already removed does nothing.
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
        // Restarting the timestamp with fill at 1 makes Blink's loop condition fail, so it
        // finishes by itself.
        GameMaster.gameEndDoubleCoinTime = DateTime.UtcNow;
        fill.fillAmount = 1f;

        blink = null;
        transform.localScale = firstScale;
    }

    void OnAdRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        Debug.Log("ON AD REWARDED");
        // Credits the level's coin count truncated to int: 37.8 shows +37 and adds 37.
        plusCoinText.text = ("+" + (int)LevelManager.coin);
        GameMaster.coin += (int)LevelManager.coin;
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
    }    

    private void OnDisable()
    {
        // Clearing the handle lets Update start a new Blink after the panel is shown again.
        blink = null;
        transform.localScale = firstScale;
    }

    IEnumerator Blink()
    {
        // blinkScale is fixed from the scale when Blink begins.
        Vector3 blinkScale = transform.localScale * blinkScaleFactor;
        bool increasing = true, decreasing = false;
        while (fill.fillAmount <= 0)
        {
            if (increasing)
            {
                // Lerp never lands exactly on its target, so each phase flips at 90% of the
                // enlarged scale or within 110% of firstScale.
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
        // Puts the panel back to its original size when the cooldown restarts.
        transform.localScale = firstScale;
    }

    IEnumerator DoubleMarkSlide()
    {
        // Each frame moves the mark 10% of the remaining way to x = 0, for example 200, 180, 162;
        // the loop continues while x is not exactly 0.
        while (doubleMark.anchoredPosition.x != 0)
        {
            doubleMark.gameObject.SetActive(true);
            Vector2 newPos = doubleMark.anchoredPosition;
            newPos.x = Mathf.Lerp(newPos.x, 0, .1f);
            doubleMark.anchoredPosition = newPos;
            yield return null;
        }
    }

}
