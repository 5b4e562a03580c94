/*
 * Drives the in-level HUD and menus. Each frame it refreshes the score text, the level progress
 * bar, the stepped health and shield bars, and the blast charge bar. Button handlers cover
 * pausing, options, audio mixer volumes, restarting and changing scenes. Coroutines run the
 * bonus-duration bars, flickering panels, the score pop animation, and scene loading, which may
 * show an interstitial ad first. State is shared mostly through the static fields of LevelManager,
 * GameMaster and SoundManager, plus the aid panel that pauses the game with isPausedOnMessage.
 */
using System;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public class CanvasScript : MonoBehaviour
{
    public TextMeshProUGUI gameText;
    public TextMeshProUGUI scoreText, timerText, missionText, unAidDescription, comboFactorText, comboScoreText;

    public GameObject[] bonusBars = new GameObject[5];
    public GameObject pausePanel, pauseMenu, optionsMenu, touchpadPanel, gameEndPanel, speedUpButton, missionPanel, unAidPanel;
    public GameObject unAidLoadButton, comboPanel, loadingPanel, pauseButton, unAidMissionPanelButton, levelNamePanel;
    public Image scoreImage, blastChargeFilling, elementImage;
    public Sprite electricImg, coldImg, fireImg, orbImg, spikeImg;

    public RectTransform scoreBar, comboPanelRect;

    public List<Image> healthBars, shieldBars;

    public float singleBarHealth, scoreExpandFactor;

    public Color[] healthColors, shieldColors;

    private Color scoreBarColor = new Color(1f, 1f, 0f);

    public Slider musicSlider, soundSlider;

    public Toggle musicToggle, soundToggle;

    public Image loadingBarFilling;

    public UNAidButton[] aidList;
    
    public ParticleSystem blastbarParticle;

    [Space] private int barCountHealth = 0;
    [Space] private int barCountShield = 0;
    private float singleBarShield;

    /// <summary>
    /// Holds one duration per bonus slot; Countdown rereads it every frame, so changing an entry
    /// while a bonus runs changes how long that bar lasts.
    /// </summary>
    public static float[] barDurations = new float[5];
    /// <summary>
    /// Seconds that must pass since GameMaster.afterLevelAdsTime before a scene change shows an
    /// interstitial.
    /// </summary>
    const float afterLevelAdTime = 150f;

    // Start is called before the first frame update
    void Start()
    {
        if (GameMaster.Shield)
            shieldBars[0].gameObject.SetActive(true);

        pausePanel.SetActive(false);
        optionsMenu.SetActive(false);

        musicToggle.isOn = SoundManager.isMusicOn;
        soundToggle.isOn = SoundManager.isSoundOn;

        musicSlider.value = SoundManager.musicValue;
        soundSlider.value = SoundManager.soundValue;

        levelNamePanel.GetComponentInChildren<TextMeshProUGUI>().text = LevelManager.lvl.level;
        StartCoroutine(Warning(levelNamePanel, false));

        // If it is a mission level:
        if (LevelManager.lvl.minionLevel || LevelManager.lvl.survivalLevel)
        {
            missionText.text = "DESTROY THEM ALL";
        }
        else if (LevelManager.lvl.timedLevel)
        {
            missionText.text = "SURVIVE <color=green>" + LevelManager.lvl.levelTimer + "</color> SECONDS";
            timerText.gameObject.SetActive(true);
        }
        else if (LevelManager.lvl.tutorialLevel)
        {
            missionText.text = "TUTORIAL";
        }

        StartCoroutine(Warning(missionPanel, false));
        
        GameMaster.instance.RequestInterstitial();
        GameMaster.instance.RequestRewardBasedVideo();
    }

    // Update is called once per frame
    void Update()
    {
        scoreText.text = LevelManager.score.ToString();

        if (Input.GetKeyDown(KeyCode.Escape))
            PauseButton();

        ScoreBar();

        // The target bar count is the HP divided by the HP per bar, truncated; for example, 95 HP
        // with 10 per bar gives 9 bars.
        StepBar(healthBars, ref barCountHealth, (int) (LevelManager.playerHP / singleBarHealth), healthColors);
        if (PlayerControl.isShieldOn)
        {
            // Shield bars are sized so a full shield fills as many bars as the current health, and
            // at least one.
            singleBarShield = PlayerControl.maxShieldHP / Mathf.Max(barCountHealth, 1);
            StepBar(shieldBars, ref barCountShield, (int) (PlayerControl.shieldHP / singleBarShield), shieldColors);
        }

        BlastChargeBar();
    }

    public void PauseButton()
    {
        SoundManager.instance.ButtonClickSound();
        if (!LevelManager.isPaused)
        {
            pausePanel.SetActive(true);

            touchpadPanel.SetActive(false);

            LevelManager.PauseGame();
        }
        else
        {
            pausePanel.SetActive(false);
            touchpadPanel.SetActive(true);

            // If the aid panel paused the game, closing the pause menu leaves it paused until that
            // panel is closed.
            if (!LevelManager.isPausedOnMessage)
                LevelManager.ResumeGame();
        }
    }

    public void Back()
    {
        SoundManager.instance.ButtonClickSound();
        optionsMenu.SetActive(false);
        pauseMenu.SetActive(true);
    }

    public void Restart()
    {
        SoundManager.instance.ButtonClickSound();
        StartCoroutine(LoadAsync(LevelManager.lvl.sceneIndex));
        LevelManager.ResumeGame();
    }

    public void Quit()
    {
        SoundManager.instance.ButtonClickSound();
        pausePanel.gameObject.SetActive(false);
        LevelManager.lvl.GameOver();
    }

    public void MainMenuButton()
    {
        SoundManager.instance.ButtonClickSound();
        StartCoroutine(LoadAsync(0));
    }

    public void Continue()
    {
        SoundManager.instance.ButtonClickSound();
        StartCoroutine(LoadAsync(LevelManager.lvl.sceneIndex + 1));
    }

    public void OptionsButton()
    {
        SoundManager.instance.ButtonClickSound();
        pauseMenu.SetActive(false);
        optionsMenu.SetActive(true);
    }

    public void ToggleMusic(bool check)
    {
        if (check)
        {
            SoundManager.instance.masterAudioMixer.SetFloat("musicVol", SoundManager.musicValue);
        }
        else
        {
            // -80 dB is the AudioMixer minimum, so this mutes the group while keeping the stored
            // slider value.
            SoundManager.instance.masterAudioMixer.SetFloat("musicVol", -80f);
        }

        SoundManager.instance.ButtonClickSound();

        SoundManager.isMusicOn = check;
    }

    public void ToggleSound(bool check)
    {
        if (check)
        {
            SoundManager.instance.masterAudioMixer.SetFloat("soundVol", SoundManager.soundValue);
        }
        else
        {
            SoundManager.instance.masterAudioMixer.SetFloat("soundVol", -80f);
        }

        SoundManager.instance.ButtonClickSound();

        SoundManager.isSoundOn = check;
    }

    public void SliderMusic(float value)
    {
        // The value is always stored, so turning the channel back on later restores it even if it
        // was moved while muted.
        if (SoundManager.isMusicOn)
        {
            SoundManager.instance.masterAudioMixer.SetFloat("musicVol", value);
        }

        SoundManager.musicValue = value;
    }

    public void SliderSound(float value)
    {
        if (SoundManager.isSoundOn)
        {
            SoundManager.instance.masterAudioMixer.SetFloat("soundVol", value);
        }

        SoundManager.soundValue = value;
    }

    public void GameOver()
    {
        gameText.color = Color.red;
        
        if (LevelManager.lvl.survivalLevel)
        {
            // Survival levels end by game over, so their end text is not shown in red.
            gameText.color = Color.white;
        }

        gameEndPanel.SetActive(true);
    }

    public void Win()
    {
        gameText.color = Color.green;
        gameEndPanel.SetActive(true);
    }

    private void ScoreBar()
    {
        if (LevelManager.lvl.minionLevel)
        {
            // For example, 15 of 30 kills gives fill 0.5 and color (0.5, 1, 0).
            scoreImage.fillAmount = (float) LevelManager.killCount / LevelManager.killCountToWin;
            // Red drops as the bar fills, so it turns from yellow to green.
            scoreBarColor.r = 1f - scoreImage.fillAmount;
            scoreImage.color = scoreBarColor;
        }
        else if (LevelManager.lvl.timedLevel)
        {
            scoreImage.fillAmount = Time.timeSinceLevelLoad / LevelManager.lvl.levelTimer;
            scoreBarColor.r = 1f - scoreImage.fillAmount;
            scoreImage.color = scoreBarColor;

            // Shows the remaining whole seconds: a 60 s timer at 42.7 s shows 17. Once time passes
            // the limit, the absolute value would count up again, so the text is forced to 0.
            timerText.text = ((int) Mathf.Abs(Time.timeSinceLevelLoad - LevelManager.lvl.levelTimer)).ToString();

            if (Time.timeSinceLevelLoad - LevelManager.lvl.levelTimer > 0)
                timerText.text = "0";
        }
    }
    
    private void BlastChargeBar()
    {
        blastChargeFilling.fillAmount = LevelManager.plyrCntrl.blastCharge / LevelManager.plyrCntrl.blastAmount;

        // The particles play only when the charge is exactly full.
        if (blastChargeFilling.fillAmount == 1)
        {
            blastbarParticle.Play();
        }
        else
        {
            blastbarParticle.Stop();
        }
    }

    void StepBar(List<Image> bars, ref int barCount, int calculatedCount, Color[] barColor)
    {
        // With min 0, a negative count such as from HP below zero becomes 0, and any positive
        // count passes through unchanged.
        calculatedCount = Mathf.Clamp(calculatedCount, 0, calculatedCount);

        // Moves barCount one bar at a time toward the target. Bar images are reused in layers of
        // 60: index barCount % 60 picks the image and barCount / 60 picks the layer color. Each
        // bar is 0.02 more opaque than the one before, so going from 0 to 3 gives alphas 0.16,
        // 0.18 and 0.20.
        if (barCount < calculatedCount)
        {
            while (barCount < calculatedCount)
            {
                int i = barCount % 60;
                if (i > 0)
                {
                    Color color = bars[i - 1].color;
                    color.a += 0.02f;
                    bars[i].color = color;
                }
                else if (i == 0)
                {
                    // Starting a new layer of 60 switches to the next color, cycling through
                    // barColor, and continues the alpha from the last bar of the previous layer.
                    Color color = barColor[barCount / 60 % barColor.Length];
                    color.a = bars[59].color.a + 0.02f;
                    bars[0].color = color;

                    if (barCount == 0)
                    {
                        color.a = 0.16f;
                        bars[0].color = color;
                    }
                }

                barCount++;
            }
        }
        else if (barCount > calculatedCount)
        {
            // Going down, each freed bar takes the next bar's color minus 0.02 alpha.
            while (barCount > calculatedCount)
            {
                barCount--;
                int i = barCount % 60;
                if (i < 59)
                {
                    Color color = bars[i + 1].color;
                    color.a -= 0.02f;
                    bars[i].color = color;
                }
                else if (i == 59)
                {
                    // At the top of a layer it falls back to the previous layer's color; the index
                    // is kept within 0 to 3.
                    int k = barCount / 60 - 1;
                    k %= barColor.Length;
                    k = Mathf.Clamp(k, 0, 3);
                    Color color = barColor[k];
                    color.a = bars[0].color.a - 0.02f;
                    bars[59].color = color;
                }

                // Within the first layer there is nothing underneath, so the freed bar becomes
                // fully transparent.
                if (barCount <= 59)
                {
                    Color color = bars[i].color;
                    color.a = 0f;
                    bars[i].color = color;
                }
            }
        }

        // An empty count hides bar 0 as well.
        if (calculatedCount == 0)
        {
            Color color = bars[0].color;
            color.a = 0f;
            bars[0].color = color;
        }
    }

    public void BonusBar(out int counter, BonusBehaviour bnsScrpt, float duration)
    {
        // Uses the first of the five slots that is inactive. If all are busy, nothing starts and
        // counter stays 0.
        counter = 0;

        for (int i = 0; i < 5; i++)
        {
            if (!bonusBars[i].activeInHierarchy)
            {
                bonusBars[i].SetActive(true);
                barDurations[i] = duration;
                counter = i;
                StartCoroutine(Countdown(bnsScrpt, i));
                break;
            }
        }
    }

    private IEnumerator Countdown(BonusBehaviour bnsScrpt, int i)
    {
        // Fills the slot's Filling image from 0 to 1 over the duration with the bonus logo shown
        // on it, then hides the slot, resets the fill and destroys the logo.
        Image filling = bonusBars[i].transform.Find("Filling").gameObject.GetComponent<Image>();
        GameObject logo = Instantiate(bnsScrpt.bonusLogo, bonusBars[i].transform);

        for (float timer = 0; timer < barDurations[i]; timer += Time.deltaTime)
        {
            filling.fillAmount = timer / barDurations[i];

            yield return null;
        }

        bonusBars[i].SetActive(false);
        filling.fillAmount = 0;

        Destroy(logo);
    }

    IEnumerator LoadAsync(int index)
    {
        // Save the process results
        GameMaster.coin += (int) LevelManager.coin;
        // More than 150 seconds since the last after-level ad pauses the game and shows an
        // interstitial before saving and loading.
        if ((DateTime.UtcNow - GameMaster.afterLevelAdsTime).TotalSeconds > afterLevelAdTime)
        {
            LevelManager.PauseGame();
            GameMaster.instance.ShowInterstitial();
        }

        GameMaster.Save();
        SoundManager.Save();
        
        ObjectPooler.ClearQueues();

        // Ad opened control
        while (GameMaster.isInterstitialAdShowing)
        {
            yield return null;
        }

        // Reached only after the ad closes, so the game resumes and the ad object is destroyed
        // before the scene starts loading.
        LevelManager.ResumeGame();

        GameMaster.instance.interstitial.Destroy();

        // Loading scene asynchronously
        AsyncOperation op = SceneManager.LoadSceneAsync(index);

        loadingPanel.SetActive(true);
        pauseMenu.SetActive(false);
        pauseButton.SetActive(false);
        scoreText.gameObject.SetActive(false);
        touchpadPanel.SetActive(false);

        while (!op.isDone)
        {
            float progress = Mathf.Clamp01(op.progress / .9f); // Clamps the progress in 0-1
            loadingBarFilling.fillAmount = progress;
            yield return null;
        }
    }

    public IEnumerator Warning(GameObject obj, bool inTheEndState = false)
    {
        // Flickering
        obj.SetActive(true);
        // Flashes three times, 0.75 s on and 0.25 s off, about 3 seconds in all.
        yield return new WaitForSeconds(.75f);
        obj.SetActive(false);
        yield return new WaitForSeconds(.25f);
        
        obj.SetActive(true);
        yield return new WaitForSeconds(.75f);
        obj.SetActive(false);
        yield return new WaitForSeconds(.25f);
        
        obj.SetActive(true);
        yield return new WaitForSeconds(.75f);
        obj.SetActive(false);
        yield return new WaitForSeconds(.25f);

        // The object ends visible only when requested; otherwise it is left hidden.
        if (inTheEndState)
            obj.SetActive(true);
    }

    public void EmptyAidList()
    {
        for (int i = 0; i < aidList.Length; i++)
        {
            // Every visible aid button that is not toggled on puts its aid back into the perk list
            // for its level 1, 2 or 3. Aids with any other level are not added.
            if (!aidList[i].toggle.isOn && aidList[i].gameObject.activeSelf)
            {
                int aidLevel = aidList[i].aid.GetComponent<UNAid>().aidLevel;
                if (aidLevel == 1)
                    LevelManager.lvl.perks1.Add(aidList[i].aid);
                else if (aidLevel == 2)
                    LevelManager.lvl.perks2.Add(aidList[i].aid);
                else if (aidLevel == 3)
                    LevelManager.lvl.perks3.Add(aidList[i].aid);
            }
        }

        // Every entry of t_Perks is also added to the perk list for its level.
        for (int i = 0; i < LevelManager.lvl.t_Perks.Count; i++)
        {
            GameObject tPerk = LevelManager.lvl.t_Perks[i];
            int aidLevel = tPerk.GetComponent<UNAid>().aidLevel;
            if (aidLevel == 1)
                LevelManager.lvl.perks1.Add(tPerk);
            else if (aidLevel == 2)
                LevelManager.lvl.perks2.Add(tPerk);
            else if (aidLevel == 3)
                LevelManager.lvl.perks3.Add(tPerk);
        }

        LevelManager.tokenAid = null;

        foreach (var unAidBtn in aidList)
        {
            unAidBtn.gameObject.SetActive(false);
        }

        LevelManager.lvl.CalculateAidValues();
    }

    public void CloseAidPanel()
    {
        UNAidPanel.aids.Clear();
        UNAidPanel.aidPanelToggles.Clear();

        unAidPanel.SetActive(false);

        // Resumes only if the pause menu is not open, so closing the aid panel under the pause
        // menu keeps the game paused.
        if (!pausePanel.activeInHierarchy)
            LevelManager.ResumeGame();

        LevelManager.isPausedOnMessage = false;
    }

    public void OpenAidPanel()
    {
        unAidPanel.SetActive(true);
        missionPanel.SetActive(false);
        LevelManager.PauseGame();
        // This flag makes PauseButton leave the game paused until CloseAidPanel clears it.
        LevelManager.isPausedOnMessage = true;
    }

    Coroutine scoreCor;
    
    public void Score(int score)
    {
        // Only one pop animation runs at a time. The score is added at the start of each
        // coroutine, so stopping an earlier one keeps its addition.
        if (scoreCor != null)
            StopCoroutine(scoreCor);
        
        scoreCor = StartCoroutine(ScoreCoroutine(score));
    }

    public void StartAidWarningCoroutine()
    {
        StartCoroutine(Warning(missionPanel, false));
    }

    IEnumerator ScoreCoroutine(int scoreAddition)
    {
        LevelManager.score += scoreAddition;
        
        // The target is 20 above the current size, kept within 30 to 90. From 30 it grows to 50;
        // pressed again at 80 mid-animation, it grows only to 90.
        var targetSize = scoreText.fontSize;

        targetSize += 20f;
        targetSize = Mathf.Clamp(targetSize, 30f, 90f);
        
        while (scoreText.fontSize < targetSize)
        {
            scoreText.fontSize = Mathf.Lerp(scoreText.fontSize, scoreText.fontSize + 20f, scoreExpandFactor);
            
            yield return null;
        }

        // After reaching the target, the size eases back down to 30.
        while (scoreText.fontSize > 30f)
        {
            scoreText.fontSize = Mathf.Lerp(scoreText.fontSize, 30f, scoreExpandFactor);

            yield return null;
        }
    }
}
