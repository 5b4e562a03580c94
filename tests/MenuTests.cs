/*
 * Drives the main menu through the shared Game base and checks the result. Each test builds the
 * menu with Menu(), clicks controls with Press, and steps time with Frames. It then asserts on
 * MainCanvas fields and on the static GameMaster, SoundManager and LevelManager state. Store() is
 * the setup most store tests share: it sets coins and progress, recomputes the next scene index
 * and leaves the skill store open. Persistence tests quit through the menu's QuitButton, call
 * NewRun and build the menu again, so later assertions check values across a fresh run.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : Game
{
    /// <summary>
    /// Build index of the active scene; the assertions treat 0 as the menu and a level's number as
    /// its own scene index.
    /// </summary>
    static int Scene() => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// A level button counts as locked while a clone of the lock prefab sits under it; levels is
    /// zero-based, so level 1 is levels[0].
    /// </summary>
    static bool Locked(MainCanvas menu, int level) => menu.levels[level - 1].transform.Find("Lock(Clone)") != null;

    [Fact]
    public void StartupMakesOneOfEachManagerOnAFirstRun()
    {
        var menu = Menu();

        // A first run must create exactly one of each persistent manager.
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<ObjectPooler>());
        Assert.Equal("0", menu.coin.text);
        Assert.False(Locked(menu, 1));
        // Range(2, 29) yields levels 2 through 30, and all of them must start locked.
        Assert.All(Enumerable.Range(2, 29), level => Assert.True(Locked(menu, level)));
        Assert.True(menu.coreBuyEquipment.bought);
        Assert.True(SoundManager.isMusicOn && SoundManager.isSoundOn);
        // Music starts at 0 on the mixer's decibel scale, with both audio flags on.
        SoundManager.instance.masterAudioMixer.GetFloat("musicVol", out float music);
        Assert.Equal(0, music);

        // Reloading the menu scene must not add duplicate managers; two frames give the async load
        // time to complete.
        SceneManager.LoadSceneAsync(0);
        Frames(2);
        Assert.Single(Object.FindObjectsOfType<GameMaster>());
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
        Assert.Single(Object.FindObjectsOfType<ObjectPooler>());
    }

    [Fact]
    public void PressingAnUnlockedLevelAndStartLoadsIt()
    {
        var menu = Menu();
        Press(menu.levels[0]);
        Assert.True(menu.startButton.activeSelf);
        // Selecting a level reparents both the start button and the selection frame under the
        // pressed level button.
        Assert.Same(menu.levels[0].transform, menu.startButton.transform.parent);
        Assert.Same(menu.levels[0].transform, menu.selectedSceneFrameImage.transform.parent);

        Press(menu.startButton);
        Frames(1);

        // One frame after Start the loading bar is full, level 1 is the active scene and
        // LevelManager.lvl is set.
        Assert.Equal(1, menu.loadingBarFilling.fillAmount);
        Assert.Equal(1, Scene());
        Assert.NotNull(LevelManager.lvl);
    }

    [Fact]
    public void ALockedLevelCannotBeSelected()
    {
        var menu = Menu();
        // levels[4] is level 5, which is locked on a first run, so the press leaves the start
        // button hidden and the selection at scene 1.
        Press(menu.levels[4]);

        Assert.False(menu.startButton.activeSelf);
        Assert.Equal(1, GameMaster.selectedSceneIndex);
    }

    [Fact]
    public void ALevelAboveTwoWithNoElementWarnsOnceThenLoads()
    {
        var menu = Menu();
        // levelLockStates is indexed by level number: setting index 3 unlocks level 3, whose
        // button is levels[2].
        GameMaster.levelLockStates[3] = true;
        Press(menu.levels[2]);
        Press(menu.startButton);
        Frames(2);

        // The first Start on a level above 2 with no element bought shows the warning and stays in
        // the menu; the second Start loads scene 3 anyway.
        Assert.True(menu.dontHaveWeaponWarning.activeSelf);
        Assert.Equal(0, Scene());

        Press(menu.startButton);
        Frames(2);
        Assert.Equal(3, Scene());
    }

    [Fact]
    public void MenuButtonsOpenTheirPanelAndCloseTheOthers()
    {
        var menu = Menu();
        var main = menu.mainPanel.transform;
        var panels = new[] { menu.skillMenu, menu.perkMenu, menu.arenaMenu, menu.optionsMenu, menu.creditsPanel };
        // Asserts that exactly the given panel is active among the five; null means all of them
        // are closed.
        void Shows(GameObject open) => Assert.All(panels, p => Assert.Equal(p == open, p.activeSelf));

        // Each image button opens its panel and closes the others; pressing the same button again
        // closes it.
        Press(menu.buttonImg1);
        Shows(menu.skillMenu);
        Press(menu.buttonImg2);
        Shows(menu.perkMenu);
        Press(menu.buttonImg2);
        Shows(null);
        Press(menu.buttonImg3);
        Shows(menu.arenaMenu);
        Press(menu.buttonImg3);
        Shows(null);
        Press(main.Find("OptionsButton"));
        Shows(menu.optionsMenu);
        Press(main.Find("OptionsButton"));
        Shows(null);
        Press(main.Find("CreditsButton"));
        Shows(menu.creditsPanel);
        // After nine frames the credits panel has slid to y = -290, checked to three decimal
        // places.
        Frames(9);
        Assert.Equal(-290, menu.creditsPanelRect.anchoredPosition.y, 3);
    }

    [Fact]
    public void PlayOpensTheNextMenuEachPressThenLoadsTheLevel()
    {
        var menu = Menu();
        var play = menu.mainPanel.transform.Find("Play");
        // Each Play press opens the next entry of menus in list order and keeps exactly one open;
        // once all have shown, one more press loads level 1.
        foreach (var expected in menu.menus)
        {
            Press(play);
            Frames(1);
            Assert.True(expected.activeSelf);
            Assert.Equal(1, menu.menus.Count(m => m.activeSelf));
        }
        Press(play);
        Frames(2);
        Assert.Equal(1, Scene());
    }

    [Fact]
    public void TheArmouryLessonOpensOnceAfterTheFirstTutorial()
    {
        Menu();
        // With tutorial 1 checked and level 2 unlocked, the reloaded menu opens the armoury lesson
        // and marks tutorial 4 checked.
        GameMaster.tutorialsChecked[1] = true;
        GameMaster.levelLockStates[2] = true;
        SceneManager.LoadSceneAsync(0);
        Frames(2);
        var menu = Object.FindObjectOfType<MainCanvas>();
        Assert.True(menu.tutorialPanels[1].activeSelf);
        Assert.True(GameMaster.tutorialsChecked[4]);

        // Its hint hides once the store is open, and the lesson is not shown again.
        var hint = menu.tutorialPanels[1].transform.Find("ExpressionArmoury").gameObject;
        // Opening the skill store hides the lesson's armoury hint, and a second reload must not
        // show the lesson again.
        Press(menu.buttonImg1);
        Frames(1);
        Assert.False(hint.activeSelf);
        SceneManager.LoadSceneAsync(0);
        Frames(2);
        Assert.False(Object.FindObjectOfType<MainCanvas>().tutorialPanels[1].activeSelf);
    }

    [Fact]
    public void NextLessonWalksTheLessonsAndChecksTheMainTutorial()
    {
        var menu = Menu();
        // StartTutorialMain(0) opens the main tutorial at panel 0; the loop then presses each
        // panel's Next in turn.
        GameMaster.instance.StartTutorialMain(0);
        Frames(1);
        Assert.True(menu.tutorialPanel.activeSelf && menu.tutorialPanels[0].activeSelf);

        // The store does not scroll while the armoury lesson (1) shows.
        for (int i = 0; i < menu.tutorialPanels.Length; i++)
        {
            // Store scrolling is disabled only while panel 1 is the one showing.
            Assert.Equal(i != 1, menu.coreBuyEquipment.scrollRect.enabled);
            Press(menu.tutorialPanels[i].transform.Find("Next"));
            Assert.False(menu.tutorialPanels[i].activeSelf);
        }
        // Passing the last panel marks tutorial 0 checked and closes the tutorial container.
        Assert.True(GameMaster.tutorialsChecked[0]);
        Assert.False(menu.tutorialPanel.activeSelf);
    }

    [Fact]
    public void StoreHintsHideOnTheirCondition()
    {
        var menu = Menu();
        Press(menu.buttonImg1);
        Frames(1);
        var skill = menu.skillMenu.transform;
        var storeHint = skill.Find("StoreTutorialPanel").gameObject;
        // With no shield bought, the shield hint stays hidden while the general store hint shows;
        // setting Shield hides the store hint on the next frame.
        Assert.False(skill.Find("Shield").Find("ExpressionShield").gameObject.activeSelf);
        Assert.True(storeHint.activeSelf);
        Assert.True(GameMaster.tutorialsChecked[4]);

        GameMaster.Shield = true;
        Frames(1);
        Assert.False(storeHint.activeSelf);
    }

    [Fact]
    public void QuitEndsTheRunAndKeepsWhatWasBought()
    {
        // The first Electric press selects the item and the second buys it for 200, so 250 coins
        // drop to 50.
        var menu = Store(250, 3);
        Press(Item(menu, "Electric"));
        Press(Item(menu, "Electric"));
        Press(menu.mainPanel.transform.Find("QuitButton"));

        // Quit sets Engine.quit and removes the menu canvas; after NewRun both the 50 coins and
        // the bought element come back.
        Assert.True(Engine.quit);
        Assert.Null(Object.FindObjectOfType<MainCanvas>());
        NewRun();
        Menu();
        Assert.Equal(50, GameMaster.coin);
        Assert.True(GameMaster.Electric);
    }

    [Fact]
    public void AudioOptionsSetTheMixerAndComeBackInANewRun()
    {
        var menu = Menu();
        var mixer = SoundManager.instance.masterAudioMixer;
        // Reads a mixer parameter, or returns NaN when GetFloat cannot find the name.
        float Volume(string name) => mixer.GetFloat(name, out float v) ? v : float.NaN;

        // While music is off the mixer holds -80 whatever the slider says; turning music back on
        // applies the slider's -10.
        menu.musicToggle.isOn = false;
        Assert.Equal(-80, Volume("musicVol"));
        menu.music.value = -10;
        Assert.Equal(-80, Volume("musicVol"));
        menu.musicToggle.isOn = true;
        Assert.Equal(-10, Volume("musicVol"));
        menu.sound.value = -5;
        Assert.Equal(-5, Volume("soundVol"));
        // Sound follows the same rule: the slider value applies while sound is on, and -80 applies
        // once it is toggled off.
        menu.soundToggle.isOn = false;
        Assert.Equal(-80, Volume("soundVol"));

        // Toggle states and slider values must survive a quit and a new run, and the sound channel
        // must come back muted at -80.
        Press(menu.mainPanel.transform.Find("QuitButton"));
        NewRun();
        menu = Menu();
        Assert.True(menu.musicToggle.isOn);
        Assert.Equal(-10, menu.music.value);
        Assert.False(menu.soundToggle.isOn);
        Assert.Equal(-5, menu.sound.value);
        Assert.Equal(-80, Volume("soundVol"));
    }

    /// <summary>
    /// After Menu, sets the coins, unlocks the given level and recomputes the next scene index. It
    /// then presses image buttons 1, 2 and 1, so after one frame the skill store is the open panel.
    /// </summary>
    static MainCanvas Store(int coins, int progress)
    {
        var menu = Menu();
        GameMaster.coin = coins;
        GameMaster.levelLockStates[progress] = true;
        GameMaster.SetNextSceneIndex();
        Press(menu.buttonImg1);
        Press(menu.buttonImg2);
        Press(menu.buttonImg1);
        Frames(1);
        return menu;
    }

    /// <summary>
    /// Finds a store item by its child name under the skill menu.
    /// </summary>
    static BuyEquipment Item(MainCanvas menu, string name) => menu.skillMenu.transform.Find(name).GetComponent<BuyEquipment>();

    /// <summary>
    /// Returns the warning panel's text, or null while the panel is hidden.
    /// </summary>
    static string Warning(MainCanvas menu) => menu._warningPanel.activeSelf ? menu._warningPanel.GetComponentInChildren<TextMeshProUGUI>().text : null;

    [Fact]
    public void PressingAnItemSelectsItThenBuysItThenUnloadsIt()
    {
        var menu = Store(250, 3);
        var electric = Item(menu, "Electric");
        // With level 3 unlocked, Electric is unlocked and priced at 200.
        Assert.False(electric.locked);
        Assert.Equal("200", electric.priceText.text);

        // The first press only selects the item: the description and upgrade panels show and
        // nothing is bought.
        Press(electric);
        Assert.True(menu.skillDescriptionPanel.activeSelf);
        Assert.Equal("ELECTRIC", electric.descriptionText.text);
        Assert.True(electric.upgradePanel.activeSelf);
        Assert.False(electric.bought);

        // The second press buys the item: 250 - 200 leaves 50 coins, the element is loaded and
        // toggled on, and ElectricBought is saved as 1.
        Press(electric);
        Assert.Equal(50, GameMaster.coin);
        Assert.True(electric.bought && GameMaster.Electric && electric.toggle.isOn);
        Assert.Equal("UNLOAD", electric.loadButtonText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("ElectricBought"));

        // The third press unloads the element and sets the button label back to LOAD.
        Press(electric);
        Assert.False(GameMaster.Electric || electric.toggle.isOn);
        Assert.Equal("LOAD", electric.loadButtonText.text);
    }

    [Fact]
    public void TooFewCoinsShowsTheWarningEachTime()
    {
        var menu = Store(50, 3);
        var speedUp = Item(menu, "SpeedUp");
        // The warning appears on every failed attempt; 150 frames are enough for it to hide before
        // the next try.
        for (int i = 0; i < 2; i++)
        {
            Press(speedUp);
            Press(speedUp);
            Assert.Equal("NOT ENOUGH COIN", Warning(menu));
            Frames(150);
            Assert.Null(Warning(menu));
        }
        // The failed attempts buy nothing and leave all 50 coins.
        Assert.False(speedUp.bought);
        Assert.Equal(50, GameMaster.coin);
    }

    [Fact]
    public void GroupedElementsLoadOneAtATimeAndUnlockInAChain()
    {
        // With level 5 unlocked, Cold starts locked; buying Electric unlocks Cold, while Fire
        // stays locked.
        var menu = Store(1000, 5);
        var electric = Item(menu, "Electric");
        var cold = Item(menu, "Cold");
        Assert.True(cold.locked);

        Press(electric);
        Press(electric);
        Assert.False(cold.locked);
        Assert.False(Item(menu, "Fire").locked == false);

        // Loading Cold unloads Electric and the reverse also holds, so only one element of the
        // group is loaded at a time.
        Press(cold);
        Press(cold);
        Assert.True(GameMaster.Cold);
        Assert.False(GameMaster.Electric || electric.toggle.isOn);

        Press(electric);
        Press(electric);
        Assert.True(GameMaster.Electric);
        Assert.False(GameMaster.Cold);
    }

    [Fact]
    public void DescriptionButtonsActOnTheSelectedItem()
    {
        var menu = Store(300, 3);
        var panel = menu.skillDescriptionPanel.transform;
        var speedUp = Item(menu, "SpeedUp");
        Press(speedUp);
        // The description panel's Buy and Load buttons act on the item selected last.
        Press(panel.Find("Buy"));
        Assert.True(speedUp.bought && GameMaster.SpeedUp);
        Press(panel.Find("Load"));
        Assert.False(GameMaster.SpeedUp);
    }

    [Fact]
    public void PerksUnlockInOrderFromTheFirstUnbought()
    {
        var menu = Menu();
        GameMaster.coin = 1000;
        // Unlocking level 2 is enough for the perk panel to open with its first perk available.
        GameMaster.levelLockStates[2] = true;
        GameMaster.SetNextSceneIndex();
        Press(menu.buttonImg2);
        Frames(1);
        var order = menu.perkMenu.GetComponent<PerkPanelBuyOrder>();
        Assert.False(order.perks[0].locked);
        Assert.True(order.perks[1].locked);

        // Buying perk 0 unlocks perk 1 at once, but CheckForBoughtPerks locks it again; reopening
        // the panel unlocks it once more while perk 2 stays locked.
        Press(order.perks[0]);
        Press(order.perks[0]);
        Assert.True(GameMaster.EngineFuelPump);
        Assert.False(order.perks[1].locked);
        order.CheckForBoughtPerks();
        Assert.False(order.perks[0].locked);
        Assert.True(order.perks[1].locked);

        // Reopened, each perk after a bought one unlocks itself.
        Press(menu.buttonImg2);
        Press(menu.buttonImg2);
        Assert.False(order.perks[1].locked);
        Assert.True(order.perks[2].locked);
    }

    /// <summary>
    /// Finds an upgrade row by name inside an item's upgrade panel.
    /// </summary>
    static UpgradePanel Row(BuyEquipment item, string name) => item.upgradePanel.transform.Find(name).GetComponent<UpgradePanel>();

    [Fact]
    public void UpgradesSpendCoinsLightBarsAndRaiseTheStat()
    {
        // Core equipment is bought on a first run, so its upgrades are available without a
        // purchase.
        var menu = Store(100000, 1);
        var core = menu.coreBuyEquipment;
        Press(core);
        Frames(1);
        var speed = Row(core, "CoreSpeed");
        Assert.Equal("100", speed.priceText.text);

        // The first CoreSpeed step costs 100 and sets the stat to 0.5. The second step costs 200
        // (99900 down to 99700) and raises the next price to 600.
        Press(speed.buyButton);
        Assert.Equal(99900, GameMaster.coin);
        Assert.True(speed.upgradeBars[0].activeSelf);
        Assert.Equal(0.5f, GameMaster.CoreSpeedUpgrade);
        Press(speed.buyButton);
        Assert.Equal(99700, GameMaster.coin);
        Assert.Equal(600, speed.price);

        // Minus turns off the second bar and returns the stat to 0.5, and the coins stay at 99700.
        Press(speed.transform.Find("Minus"));
        Assert.False(speed.upgradeBars[1].activeSelf);
        Assert.Equal(0.5f, GameMaster.CoreSpeedUpgrade);
        Assert.Equal(99700, GameMaster.coin);

        // Buying until the button hides stops at five steps with every bar lit; the loop stops
        // after ten presses at most.
        for (int i = 0; i < 10 && speed.buyButton.activeSelf; i++)
        {
            Press(speed.buyButton);
        }
        Assert.Equal(5, speed.upCount);
        Assert.All(speed.upgradeBars, bar => Assert.True(bar.activeSelf));
    }

    [Fact]
    public void UpgradesAreRefusedWhenNotBoughtOrTooDear()
    {
        var menu = Store(150, 3);
        var speedUp = Item(menu, "SpeedUp");
        Press(speedUp);
        Frames(1);
        // Upgrading an item that is not bought is refused with NOT YET, and the stat stays 0.
        Press(Row(speedUp, "SpeedUpTime").buyButton);
        Assert.Equal("NOT YET", Warning(menu));
        Assert.Equal(0, GameMaster.SpeedUpTimeUpgrade);

        // The 150 frames let the earlier warning hide before the next check.
        Frames(150);
        var core = menu.coreBuyEquipment;
        Press(core);
        Frames(1);
        var power = Row(core, "EnginePower");
        // The first EnginePower step costs 100 of the 150 coins; the second is refused with NOT
        // ENOUGH COIN, leaving one step and 50 coins.
        Press(power.buyButton);
        Press(power.buyButton);
        Assert.Equal("NOT ENOUGH COIN", Warning(menu));
        Assert.Equal(50, GameMaster.coin);
        Assert.Equal(1, power.upCount);
    }

    [Fact]
    public void ProgressComesBackInANewRun()
    {
        // Setting the level 25 timer to 1 wins the level within 60 frames, which unlocks level 26;
        // MainMenu then returns to the menu.
        var level = Level(25);
        level.levelTimer = 1;
        Frames(60);
        Assert.True(LevelManager.win);
        Assert.True(GameMaster.levelLockStates[26]);
        Press(LevelManager.canvas.gameEndPanel.transform.Find("MainMenu"));
        Frames(2);

        // The win leaves 250 coins. The test buys SpeedUp and one CoreSpeed step, then selects and
        // starts level 26 before the new run.
        var menu = Store(GameMaster.coin, 26);
        Assert.Equal(250, GameMaster.coin);
        Press(Item(menu, "SpeedUp"));
        Press(Item(menu, "SpeedUp"));
        Press(menu.coreBuyEquipment);
        Frames(1);
        Press(Row(menu.coreBuyEquipment, "CoreSpeed").buyButton);
        Press(menu.levels[25]);
        Press(menu.startButton);

        NewRun();
        menu = Menu();
        Press(menu.buttonImg1);
        Frames(1);
        // After the new run the coin label reads 50, and level 26's unlock and selection come
        // back, as do the bought SpeedUp and the CoreSpeed step.
        Assert.Equal("50", menu.coin.text);
        Assert.True(GameMaster.levelLockStates[26]);
        Assert.Same(menu.levels[25].transform, menu.selectedSceneFrameImage.transform.parent);
        Assert.True(Item(menu, "SpeedUp").bought && GameMaster.SpeedUp);
        Press(menu.coreBuyEquipment);
        Frames(1);
        Assert.Equal(1, Row(menu.coreBuyEquipment, "CoreSpeed").upCount);
        Assert.Equal(0.5f, GameMaster.CoreSpeedUpgrade);
    }
}
