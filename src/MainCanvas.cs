/*
 * Drives the main menu: it switches between the options, skill, perk, arena and credits panels,
 * keeps the audio settings in sync with the sound manager's mixer, and marks and scrolls to the
 * selected level tile. OnEnable and Start read level-lock and tutorial flags from the game master
 * to reorder tiles, overlay locks and choose the selected level. Update highlights the tab of
 * whichever menu is open and records it as menuIndex, which the story button steps forward from.
 * Starting a level saves both managers and loads the scene asynchronously behind a progress bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;

public class MainCanvas : MonoBehaviour
{
    public Toggle musicToggle;
    public Toggle soundToggle;
    public GameObject optionsMenu;
    public GameObject skillMenu;
    public GameObject arenaMenu;
    public GameObject perkMenu;
    public GameObject bottomPanel;
    public GameObject mainPanel;
    public GameObject loadingPanel;
    public Image loadingBarFilling;
    public GameObject startButton;
    public Image buttonImg1;
    public Image buttonImg2;
    public Image buttonImg3;
    public Slider music;
    public Slider sound;
    public GameObject[] levels;
    public GameObject lockImage;
    public GameObject upgradeMainPanel;
    public GameObject tutorialPanel;
    public GameObject dontHaveWeaponWarning;
    public TextMeshProUGUI coin;
    public GameObject[] tutorialPanels;
    public TextMeshProUGUI storeButtonText;
    public TextMeshProUGUI aidButtonText;
    public TextMeshProUGUI arenaButtonText;
    public GameObject supportTutorialPanel;
    public GameObject creditsPanel;
    public GameObject _warningPanel;
    public RectTransform creditsPanelRect;
    public BuyEquipment coreBuyEquipment;
    public BuyEquipment[] elementsGroup;
    /// <summary>
    /// Filled from _warningPanel in Start so the static Warning coroutine can reach it; calling
    /// Warning before Start would find it null.
    /// </summary>
    public static GameObject warningPanel;
    public GameObject selectedSceneFrameImage;
    public GameObject perkDescriptionPanel;
    public GameObject skillDescriptionPanel;
    public GameObject[] menus;
    public Color newBtnClr1;
    public Color newBtnClr2;
    public Color newBtnClr3;
    /// <summary>
    /// While set, Update stops refreshing the coin text and tab colours; nothing in this class
    /// clears it.
    /// </summary>
    public static bool isGamePausedOnMenu;
    private Color mainButtonsColor = new Color(0, 0.8446f, 1f);
    private Color btnClr1;
    private Color btnClr2;
    private Color btnClr3;
    private int menuIndex;
    int lessonIndex;

    private void Awake()
    {

    }
    private void OnEnable()
    {
        // Each unlocked milestone moves one level tile to the front of its parent and may enable a
        // spawn flag. The move changes the sibling index that SlideScreenOntoSelectedScene uses to
        // scroll.
        if (GameMaster.levelLockStates[7])
        {
            for (int i = 0; i < 5; i++)
            {
                levels[5].transform.SetAsFirstSibling();
            }
            LevelManager.willSpikeHunterSpawn = true;
        }
        if (GameMaster.levelLockStates[10])
        {
            LevelManager.willBomberSpawn = true;
        }
        if (GameMaster.levelLockStates[13])
        {
            for (int i = 6; i < 11; i++)
            {
                levels[11].transform.SetAsFirstSibling();
            }
            LevelManager.willHydraSpawn = true;
        }
        if (GameMaster.levelLockStates[19])
        {
            for (int i = 12; i < 17; i++)
            {
                levels[17].transform.SetAsFirstSibling();
            }
        }
        if (GameMaster.levelLockStates[25])
        {
            for (int i = 18; i < 23; i++)
            {
                levels[23].transform.SetAsFirstSibling();
            }
        }
        if (GameMaster.levelLockStates[30])
        {
            for (int i = 24; i < 29; i++)
            {
                levels[29].transform.SetAsFirstSibling();
            }
        }
        // The selection is reset to the game master's next scene every time the canvas is enabled,
        // replacing any earlier pick.
        GameMaster.selectedSceneIndex = GameMaster.nextSceneIndex;
    }
    void Start()
    {
        // Once level 1 is unlocked, the core equipment is marked bought and saved at each menu
        // start.
        if (GameMaster.levelLockStates[1])
        {
            coreBuyEquipment.bought = true;
            coreBuyEquipment.Save();
        }
        musicToggle.isOn = SoundManager.isMusicOn;
        soundToggle.isOn = SoundManager.isSoundOn;
        music.value = SoundManager.musicValue;
        sound.value = SoundManager.soundValue;
        loadingPanel.SetActive(false);
        optionsMenu.SetActive(false);
        skillMenu.SetActive(false);
        perkMenu.SetActive(false);
        arenaMenu.SetActive(false);
        creditsPanel.SetActive(false);
        warningPanel = _warningPanel;
        coin.text = GameMaster.coin.ToString();
        // Lock states are indexed from 1 while the tiles are indexed from 0, so levelLockStates
        // needs at least levels.Length + 1 entries. Each locked tile gets an overlay button that
        // plays the rejected sound.
        for (int i = 1; i <= levels.Length; i++)
        {
            if (!GameMaster.levelLockStates[i])
            {
                Instantiate(lockImage, levels[i - 1].transform).GetComponent<Button>().onClick.AddListener(SoundManager.instance.RejectedSound);
            }
        }
        btnClr1 = buttonImg1.color;
        btnClr2 = buttonImg2.color;
        btnClr3 = buttonImg3.color;
        // selectedSceneIndex is 1-based, so level 3 maps to levels[2]. Index 0 puts the frame
        // first among the tile's children, so UI drawing places it behind them.
        selectedSceneFrameImage.transform.parent = levels[GameMaster.selectedSceneIndex - 1].transform;
        selectedSceneFrameImage.transform.SetSiblingIndex(0);
        selectedSceneFrameImage.transform.localPosition = Vector3.zero;
        selectedSceneFrameImage.SetActive(true);

        SlideScreenOntoSelectedScene();
    }
    // Update is called once per frame
    void Update()
    {
        if (!isGamePausedOnMenu)
        {
            coin.text = GameMaster.coin.ToString();
            if (skillMenu.activeInHierarchy)
            {
                // menuIndex tracks the open tab so ContinueStoryStartButton continues from it.
                menuIndex = 0;
                buttonImg1.color = newBtnClr1;
            }
            else
            {
                buttonImg1.color = btnClr1;
            }
            if (perkMenu.activeInHierarchy)
            {
                menuIndex = 1;
                buttonImg2.color = newBtnClr2;
            }
            else
            {
                buttonImg2.color = btnClr2;
            }
            if (arenaMenu.activeInHierarchy)
            {
                menuIndex = 2;
                buttonImg3.color = newBtnClr3;
            }
            else
            {
                buttonImg3.color = btnClr3;
            }
        }
    }

    public void StartButton()
    {
        SoundManager.instance.ButtonClickSound();
        GameMaster.Save();
        SoundManager.Save();
        StartCoroutine(LoadAsync(GameMaster.selectedSceneIndex));
    }
    /// <summary>
    /// Steps through menus in order. A press opens the current menu if it is closed, or closes it
    /// and opens the next one. On the last menu it saves and loads the selected scene. With three
    /// menus and menuIndex 0 closed: the presses go open 0, move to 1, move to 2, then load.
    /// </summary>
    public void ContinueStoryStartButton()
    {
        SoundManager.instance.ButtonClickSound();
        optionsMenu.SetActive(false);
        creditsPanel.SetActive(false);
        if (menuIndex < menus.Length - 1)
        {
            if (!menus[menuIndex].activeInHierarchy)
            {
                menus[menuIndex].SetActive(true);
            }
            else
            {
                menus[menuIndex].SetActive(false);
                menus[menuIndex + 1].SetActive(true);
                menuIndex++;
            }
        }
        else if (menuIndex == menus.Length - 1)
        {
            GameMaster.Save();
            SoundManager.Save();
            StartCoroutine(LoadAsync(GameMaster.selectedSceneIndex));
        }
        // Runs after any step that leaves menuIndex on the second-to-last menu, re-centring the
        // level list.
        if (menuIndex == menus.Length - 2)
        {
            SlideScreenOntoSelectedScene();
        }
    }
    public void QuitButton()
    {
        SoundManager.instance.ButtonClickSound();
        Application.Quit();
    }
    public void OptionsButton()
    {
        SoundManager.instance.ButtonClickSound();
        if (!optionsMenu.activeInHierarchy)
        {
            arenaMenu.SetActive(false);
            skillMenu.SetActive(false);
            perkMenu.SetActive(false);
            creditsPanel.SetActive(false);
            optionsMenu.SetActive(true);
        }
        else
        {
            optionsMenu.SetActive(false);
        }
    }

    public void SkillButton()
    {
        // The skill menu only opens here, never closes, and every upgrade panel under it is hidden
        // each time it opens. The click sound plays in both cases.
        if (!skillMenu.activeInHierarchy)
        {
            if (!skillMenu.activeInHierarchy)
            {
                optionsMenu.SetActive(false);
                arenaMenu.SetActive(false);
                perkMenu.SetActive(false);
                creditsPanel.SetActive(false);
                skillMenu.SetActive(true);
            }
            else
            {
                skillMenu.SetActive(false);
            }
            for (int i = 0; i < upgradeMainPanel.transform.childCount; i++)
            {
                upgradeMainPanel.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        SoundManager.instance.ButtonClickSound();
    }

    public void ArenaButton()
    {
        SoundManager.instance.ButtonClickSound();
        if (!arenaMenu.activeInHierarchy)
        {
            optionsMenu.SetActive(false);
            skillMenu.SetActive(false);
            perkMenu.SetActive(false);
            creditsPanel.SetActive(false);
            arenaMenu.SetActive(true);
        }
        else
        {
            arenaMenu.SetActive(false);
        }
        // Runs whether the arena menu opened or closed, so the selected tile is re-centred either
        // way.
        SlideScreenOntoSelectedScene();
    }
    /// <summary>
    /// Treats each tile as a sixth of its column's height and each column as a fifth of the outer
    /// width. Example: with a height of 600 and sibling index 2, y = -300 + 50 + 200 = -50. With a
    /// width of 1000 and column index 1, x = 500 - (100 + 200) = 200.
    /// </summary>
    void SlideScreenOntoSelectedScene()
    {
        RectTransform verticalRectTransform = levels[GameMaster.selectedSceneIndex - 1].transform.parent.gameObject.GetComponent<RectTransform>();
        verticalRectTransform.localPosition = new Vector3(0, -verticalRectTransform.rect.height / 2.0f + verticalRectTransform.rect.height / 12.0f + levels[GameMaster.selectedSceneIndex - 1].transform.GetSiblingIndex() * (verticalRectTransform.rect.height / 6.0f));
        RectTransform horizontalRectTransform = verticalRectTransform.parent.parent.gameObject.GetComponent<RectTransform>();
        horizontalRectTransform.localPosition = new Vector3(horizontalRectTransform.rect.width / 2.0f - (horizontalRectTransform.rect.width / 10.0f + verticalRectTransform.parent.GetSiblingIndex() * (horizontalRectTransform.rect.width / 5.0f)), 0f);
    }

    public void PerkButton()
    {
        SoundManager.instance.ButtonClickSound();
        if (!perkMenu.activeInHierarchy)
        {
            optionsMenu.SetActive(false);
            skillMenu.SetActive(false);
            arenaMenu.SetActive(false);
            creditsPanel.SetActive(false);
            perkMenu.SetActive(true);
            perkDescriptionPanel.SetActive(false);
        }
        else
        {
            perkMenu.SetActive(false);
        }
    }
    public void ToggleMusic(bool check)
    {
        if (check)
        {
            // The mixer value is in decibels; -80 is the mixer's floor and mutes the group.
            // Turning music back on restores the stored slider value.
            SoundManager.instance.masterAudioMixer.SetFloat("musicVol", SoundManager.musicValue);
        }
        else
        {
            SoundManager.instance.masterAudioMixer.SetFloat("musicVol", -80);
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
            SoundManager.instance.masterAudioMixer.SetFloat("soundVol", -80);
        }
        SoundManager.instance.ButtonClickSound();
        SoundManager.isSoundOn = check;
    }
    public void SliderMusic(float value)
    {
        // The value is stored even while muted, so switching the music back on restores it.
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
            // Like the music slider, the value is stored while muted and only pushed to the mixer
            // when sound is on.
            SoundManager.instance.masterAudioMixer.SetFloat("soundVol", value);
        }
        SoundManager.soundValue = value;
    }
    public void CloseButton(GameObject panel)
    {
        SoundManager.instance.ButtonClickSound();
        panel.SetActive(false);
    }
    public void PlaceStartButton(RectTransform _transform)
    {
        // Tile names must be integer level numbers starting at 1; int.Parse throws on any other
        // name. A locked level is ignored without playing a sound.
        int index = int.Parse(_transform.gameObject.name);
        if (GameMaster.levelLockStates[index])
        {
            SoundManager.instance.ButtonClickSound();
            startButton.transform.SetParent(_transform);
            startButton.transform.position = _transform.position;
            startButton.SetActive(true);
            GameMaster.selectedSceneIndex = index;
            selectedSceneFrameImage.transform.parent = levels[GameMaster.selectedSceneIndex - 1].transform;
            selectedSceneFrameImage.transform.SetSiblingIndex(0);
            selectedSceneFrameImage.transform.localPosition = Vector3.zero;
        }
    }

    public void CreditsButton()
    {
        optionsMenu.SetActive(false);
        skillMenu.SetActive(false);
        arenaMenu.SetActive(false);
        perkMenu.SetActive(false);
        creditsPanel.SetActive(true);
        StartCoroutine(CreditsSlide());
    }

    IEnumerator CreditsSlide()
    {
        // Scrolls up one unit per frame until y equals the negated start. A start at -500 stops at
        // 500; a start at zero or above never moves.
        float pos = -creditsPanelRect.anchoredPosition.y;
        while (creditsPanelRect.anchoredPosition.y < pos)
        {
            creditsPanelRect.anchoredPosition += Vector2.up;
            yield return null;
        }
    }
    IEnumerator LoadAsync(int index)
    {
        // Blocks a level other than 1 or 2 only once when no weapon is owned: the warning shows,
        // the flag is set, and the next press loads anyway.
        if (!GameMaster.tutorialsChecked[3] && index != 1 && index != 2 && !GameMaster.Electric && !GameMaster.Cold && !GameMaster.Fire && !GameMaster.MagicOrbs && !GameMaster.Spikes)
        {
            dontHaveWeaponWarning.SetActive(true);
            GameMaster.tutorialsChecked[3] = true;
            yield break;
        }
        AsyncOperation op = SceneManager.LoadSceneAsync(index);
        loadingPanel.SetActive(true);
        optionsMenu.SetActive(false);
        skillMenu.SetActive(false);
        perkMenu.SetActive(false);
        arenaMenu.SetActive(false);
        bottomPanel.SetActive(false);
        mainPanel.SetActive(false);
        creditsPanel.SetActive(false);
        while (!op.isDone)
        {
            // Async loads report at most 0.9 before activation, so dividing by 0.9 fills the bar;
            // for example, 0.45 gives a half-full bar.
            float progress = Mathf.Clamp01(op.progress / 0.9f);
            loadingBarFilling.fillAmount = progress;
            yield return null;
        }
    }
    public void NextLesson()
    {
        SoundManager.instance.ButtonClickSound();
        // lessonIndex is not reset, so reopening the tutorial after finishing would index past the
        // array.
        tutorialPanels[lessonIndex].SetActive(false);
        lessonIndex++;
        if (lessonIndex < tutorialPanels.Length)
        {
            tutorialPanels[lessonIndex].SetActive(true);
        }
        else
        {
            // Finishing the last lesson marks tutorial 0 as seen and closes the whole tutorial
            // panel.
            GameMaster.tutorialsChecked[0] = true;
            tutorialPanel.SetActive(false);
        }
    }
    /// <summary>
    /// Blinks the panel three times, 0.75 seconds shown and 0.1 hidden, about 2.45 seconds in all.
    /// It is static, so callers must start it on some other MonoBehaviour. The text goes to the
    /// first TextMeshPro child, including inactive ones.
    /// </summary>
    public static IEnumerator Warning(string text)
    {
        warningPanel.GetComponentInChildren<TextMeshProUGUI>(true).text = text;
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        warningPanel.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        warningPanel.SetActive(false);
        yield return new WaitForSeconds(0.1f);
        warningPanel.SetActive(true);
        yield return new WaitForSeconds(0.75f);
        warningPanel.SetActive(false);
    }
    public static void PauseMainMenuScene()
    {
        isGamePausedOnMenu = true;
    }
}
