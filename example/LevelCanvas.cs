// The host's level canvas: CanvasScript and every part it reads, with the buttons wired to their
// handlers as the scene's UI events would be.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the level canvas and returns its CanvasScript, which Level passes on to
    /// LevelTutorial. Buttons call CanvasScript methods directly, so Resume and the on-screen pause
    /// button share PauseButton, and the pause and end panels share Restart and MainMenuButton.
    /// </summary>
    static CanvasScript LevelCanvas()
    {
        var cs = UI("Canvas", null).AddComponent<CanvasScript>();
        var t = cs.transform;
        cs.scoreText = Text("Score", t, "0");
        cs.scoreText.fontSize = 30;
        cs.scoreBar = UI("ScoreBar", t).GetComponent<RectTransform>();
        // The score fill is a child of the score bar's RectTransform.
        cs.scoreImage = Img("ScoreFill", cs.scoreBar);
        cs.timerText = Text("Timer", t);
        // The timer text starts inactive, and nothing in this method turns it back on.
        cs.timerText.gameObject.SetActive(false);
        cs.blastChargeFilling = Img("BlastCharge", t);
        cs.blastbarParticle = Particles("BlastBarShine", t);
        cs.elementImage = Img("Element", t);
        // The five element sprites are new Sprite objects carrying only their names.
        cs.electricImg = new Sprite { name = "Electric" };
        cs.coldImg = new Sprite { name = "Cold" };
        cs.fireImg = new Sprite { name = "Fire" };
        cs.orbImg = new Sprite { name = "MagicOrbs" };
        cs.spikeImg = new Sprite { name = "Spikes" };

        // Health and shield each get 60 segments from Bars. The health segments hang under a
        // HealthBar object, the shield segments under the Shield0 image.
        cs.healthBars = Bars("Health", UI("HealthBar", t).transform);
        var shield = Img("Shield0", t, false);
        cs.shieldBars = Bars("Shield", shield.transform);
        // After this, slot 0 of shieldBars holds the Shield0 image itself instead of the first
        // segment Bars made under it, and the list keeps 60 entries.
        cs.shieldBars[0] = shield;
        cs.singleBarHealth = 0.05f;
        cs.scoreExpandFactor = 0.2f;
        // Both colour arrays hold four entries, in this order.
        cs.healthColors = new[] { Color.green, Color.yellow, Color.red, Color.white };
        cs.shieldColors = new[] { Color.cyan, Color.white, Color.yellow, Color.green };
        // The loop writes five slots of bonusBars, which this method never creates, so
        // CanvasScript must already hold at least five. Each bar's Filling starts at fillAmount 0.
        for (int i = 0; i < 5; i++)
        {
            cs.bonusBars[i] = UI("BonusBar" + i, t, false);
            Img("Filling", cs.bonusBars[i].transform).fillAmount = 0;
        }

        cs.missionPanel = UI("MissionPanel", t, false);
        cs.missionText = Text("MissionText", cs.missionPanel.transform);
        cs.levelNamePanel = UI("LevelNamePanel", t);
        Text("LevelName", cs.levelNamePanel.transform);
        cs.comboPanel = UI("ComboPanel", t, false);
        cs.comboPanelRect = cs.comboPanel.GetComponent<RectTransform>();
        cs.comboPanelRect.sizeDelta = new Vector2(280, 100);
        cs.comboPanelRect.anchoredPosition = new Vector2(280, 0);
        cs.comboFactorText = Text("ComboFactor", cs.comboPanel.transform);
        cs.comboScoreText = Text("ComboScore", cs.comboPanel.transform);
        cs.pauseButton = Btn("PauseButton", t, cs.PauseButton).gameObject;
        cs.unAidMissionPanelButton = UI("AidMissionButton", t, false);

        cs.touchpadPanel = UI("TouchpadPanel", t);
        var pad = cs.touchpadPanel.AddComponent<OnTouchAppearPad>();
        // The pad's touch panel is an Image on the panel object itself, with the base and knob
        // images as its children.
        pad.touchPanel = cs.touchpadPanel.AddComponent<Image>();
        pad.bgImg = Img("PadBase", cs.touchpadPanel.transform, false);
        pad.vjImg = Img("PadKnob", cs.touchpadPanel.transform, false);

        // The other two pads of the game, for a different feel; the level steers by the one above.
        var dragPad = UI("OnDragTouchPad", t, false).AddComponent<OnDragTouchPad>();
        dragPad.touchPanel = dragPad.gameObject.AddComponent<Image>();
        dragPad.vjImg = Img("PadKnob", dragPad.transform, false);
        dragPad.posStep = 150;
        dragPad.distanceInput = 10;
        var joystick = UI("VirtualJoystick", t, false);
        joystick.AddComponent<Image>();
        joystick.AddComponent<VirtualJoystick>();
        Img("Knob", joystick.transform);

        cs.speedUpButton = UI("SpeedUpButton", t, false);
        cs.speedUpButton.AddComponent<Image>();
        var speedUp = cs.speedUpButton.AddComponent<SpeedUpButton>();
        // The speed-up button's filling and ring images are its own children.
        speedUp.filling = Img("Filling", speedUp.transform);
        speedUp.ring = Img("Ring", speedUp.transform, false);
        speedUp.speedUpIncrease = 5;
        speedUp.counterDecrease = 1;
        speedUp.counterIncrease = 0.5f;
        speedUp.speedUpAmount = 100;

        cs.pausePanel = UI("PausePanel", t, false);
        // The pause menu and the options menu both sit under the pause panel. Back in the options
        // calls cs.Back.
        cs.pauseMenu = UI("PauseMenu", cs.pausePanel.transform);
        var menu = cs.pauseMenu.transform;
        Btn("Resume", menu, cs.PauseButton);
        Btn("Options", menu, cs.OptionsButton);
        Btn("Restart", menu, cs.Restart);
        Btn("Quit", menu, cs.Quit);
        Btn("MainMenu", menu, cs.MainMenuButton);
        cs.optionsMenu = UI("OptionsMenu", cs.pausePanel.transform, false);
        var options = cs.optionsMenu.transform;
        cs.musicToggle = Tgl("MusicToggle", options, cs.ToggleMusic);
        cs.soundToggle = Tgl("SoundToggle", options, cs.ToggleSound);
        cs.musicSlider = Sld("MusicSlider", options, cs.SliderMusic);
        cs.soundSlider = Sld("SoundSlider", options, cs.SliderSound);
        Btn("Back", options, cs.Back);

        cs.unAidPanel = UI("UNAidPanel", t, false);
        var aidPanel = cs.unAidPanel.AddComponent<UNAidPanel>();
        // One Description text is shared: the aid panel, CanvasScript.unAidDescription, every aid
        // button and the watch-ad button all point at it.
        aidPanel.description = cs.unAidDescription = Text("Description", aidPanel.transform);
        // aidList is fixed at three entries, and the loop runs to its Length, so changing the size
        // here changes how many aid buttons are built.
        cs.aidList = new UNAidButton[3];
        for (int i = 0; i < cs.aidList.Length; i++)
        {
            var aid = UI("Aid" + i, aidPanel.transform, false).AddComponent<UNAidButton>();
            aid.toggle = UI("Toggle", aid.transform).AddComponent<Toggle>();
            aid.aidNameText = Text("Name", aid.transform);
            aid.description = aidPanel.description;
            // Each aid has a Toggle child, a name text, and a Button on itself that calls Select.
            aid.gameObject.AddComponent<Button>().onClick.AddListener(aid.Select);
            cs.aidList[i] = aid;
        }
        // The LoadAid button calls the panel's GiveAids.
        cs.unAidLoadButton = Btn("LoadAid", aidPanel.transform, aidPanel.GiveAids, false).gameObject;
        var watchAid = UI("WatchAdForAid", aidPanel.transform).AddComponent<WatchAdForAid>();
        watchAid.fill = Img("Fill", watchAid.transform);
        watchAid.watchButton = watchAid.gameObject.AddComponent<Button>();
        watchAid.watchButton.onClick.AddListener(watchAid.WatchAd);
        watchAid.description = aidPanel.description;
        watchAid.blinkScaleFactor = 1.5f;
        watchAid.blinkSpeed = 0.2f;

        cs.gameEndPanel = UI("GameEndPanel", t, false);
        var end = cs.gameEndPanel.transform;
        var endPanel = cs.gameEndPanel.AddComponent<GameEndPanel>();
        // gameText belongs to CanvasScript, while the coin text and gift mark belong to
        // GameEndPanel.
        cs.gameText = Text("GameText", end);
        endPanel.coinText = Text("Coins", end);
        endPanel.giftMark = UI("GiftMark", end, false);
        Btn("Continue", end, cs.Continue);
        Btn("Restart", end, cs.Restart);
        Btn("MainMenu", end, cs.MainMenuButton);
        var doubleCoin = UI("WatchAdForDoubleCoin", end).AddComponent<WatchAdForDoubleCoin>();
        doubleCoin.fill = Img("Fill", doubleCoin.transform);
        doubleCoin.doubleMark = UI("DoubleMark", doubleCoin.transform, false).GetComponent<RectTransform>();
        doubleCoin.doubleMark.anchoredPosition = new Vector2(200, 0);
        doubleCoin.plusCoinText = Text("PlusCoin", doubleCoin.transform);
        doubleCoin.watchButton = doubleCoin.gameObject.AddComponent<Button>();
        // Pressing the double-coin element calls WatchAd on it. It blinks with the same factor and
        // speed as the watch-ad element in the aid panel.
        doubleCoin.watchButton.onClick.AddListener(doubleCoin.WatchAd);
        doubleCoin.blinkScaleFactor = 1.5f;
        doubleCoin.blinkSpeed = 0.2f;

        cs.loadingPanel = UI("LoadingPanel", t, false);
        cs.loadingBarFilling = Img("LoadingBar", cs.loadingPanel.transform);
        // The loading bar starts empty.
        cs.loadingBarFilling.fillAmount = 0;
        return cs;
    }

    // 60 segments, transparent until the bar steps over them.
    static List<Image> Bars(string name, Transform parent)
    {
        var bars = new List<Image>();
        // Builds 60 images named after name plus the index, for example Health0 to Health59, each
        // white with alpha 0.
        for (int i = 0; i < 60; i++)
        {
            var bar = Img(name + i, parent);
            bar.color = new Color(1, 1, 1, 0);
            bars.Add(bar);
        }
        return bars;
    }
}
