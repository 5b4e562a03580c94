// The host's main menu scene (build index 0): MainCanvas with its menus, the 30 level buttons, the
// store of equipment and aids with their upgrade rows, lessons, hints, options and credits.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Each entry is a store item: its name, its price, the scene index that unlocks it, and its
    /// upgrade rows as a name and a step. Store builds the items in this order, and the order
    /// matters: Electric and every entry after it form the element chain, so Cold follows Electric,
    /// Fire follows Cold, and so on.
    /// </summary>
    static readonly (string name, int price, int openLock, (string row, float addition)[] upgrades)[] equipment =
    {
        ("Core", 0, 0, new[] { ("CoreSpeed", 0.5f), ("EnginePower", 2f), ("CoreResistance", 0.02f) }),
        ("SpeedUp", 100, 2, new[] { ("SpeedUpTime", 10f), ("SpeedUpAddition", 1f), ("SpeedUpCharge", 0.1f) }),
        ("Shield", 150, 4, new[] { ("ShieldQuality", 0.1f), ("ShieldRegeneration", 0.01f) }),
        ("Electric", 200, 3, new[] { ("ElectroDamage", 0.01f), ("ElectroChargeTime", 0.2f), ("ElectroBlastChargeAmount", 1f), ("LightningJump", 1f) }),
        ("Cold", 300, 5, new[] { ("ColdNovaRate", 0.3f), ("ColdSlowEffect", 0.5f), ("ColdDamage", 0.01f), ("ColdBlastChargeAmount", 1f) }),
        ("Fire", 400, 8, new[] { ("FireDamage", 0.01f), ("BurnTime", 0.5f), ("FireTrail", 0.2f), ("FireBlastChargeAmount", 1f) }),
        ("MagicOrbs", 500, 11, new[] { ("OrbCount", 1f), ("OrbSpeed", 1f), ("MagicOrbsBlastChargeAmount", 1f), ("OrbBlastDuration", 0.5f) }),
        ("Spikes", 600, 14, new[] { ("SpikeDamage", 0.005f), ("SpikeResistance", 0.02f), ("SpikesBlastDuration", 0.5f), ("SpikesBlastChargeAmount", 1f) }),
    };

    /// <summary>
    /// Builds the menu scene. Store must run before the tutorial panels, because the armoury lesson
    /// reads mc.coreBuyEquipment, which Store sets. Perks takes its list from the GameMaster on the
    /// loader's gameMaster.
    /// </summary>
    static void Menu()
    {
        var loader = Loader();
        Obj("UserSettings").AddComponent<UserSettings>();
        var cam = Obj("Main Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<FreeCamMouseLook>();
        Background();

        var mc = UI("MainCanvas", null).AddComponent<MainCanvas>();
        var t = mc.transform;
        mc.coin = Text("Coin", t);
        mc._warningPanel = UI("WarningPanel", t, false);
        Text("Text", mc._warningPanel.transform);
        mc.mainPanel = UI("MainPanel", t);
        var main = mc.mainPanel.transform;
        // Play calls ContinueStoryStartButton; the other buttons call the handlers they are named
        // after.
        Btn("Play", main, mc.ContinueStoryStartButton);
        mc.buttonImg1 = Btn("SkillButton", main, mc.SkillButton).GetComponent<Image>();
        mc.buttonImg2 = Btn("PerkButton", main, mc.PerkButton).GetComponent<Image>();
        mc.buttonImg3 = Btn("ArenaButton", main, mc.ArenaButton).GetComponent<Image>();
        // Each label is a child of its button's image, and all three use yellow as their
        // new-button colour.
        mc.storeButtonText = Text("Text", mc.buttonImg1.transform, "STORE");
        mc.aidButtonText = Text("Text", mc.buttonImg2.transform, "AIDS");
        mc.arenaButtonText = Text("Text", mc.buttonImg3.transform, "ARENA");
        mc.newBtnClr1 = mc.newBtnClr2 = mc.newBtnClr3 = Color.yellow;
        Btn("OptionsButton", main, mc.OptionsButton);
        Btn("CreditsButton", main, mc.CreditsButton);
        Btn("QuitButton", main, mc.QuitButton);
        // The main panel carries a MainMenuPanel in armoury mode. Perks adds a second one, in
        // supply mode, to the perk menu.
        var armoury = mc.mainPanel.AddComponent<MainMenuPanel>();
        armoury.mainMenuScript = mc;
        armoury.armoury = true;
        mc.bottomPanel = UI("BottomPanel", t);

        mc.skillMenu = UI("SkillMenu", t);
        mc.perkMenu = UI("PerkMenu", t);
        mc.arenaMenu = UI("ArenaMenu", t);
        // menus lists the skill, perk and arena menus in that order.
        mc.menus = new[] { mc.skillMenu, mc.perkMenu, mc.arenaMenu };
        LevelButtons(mc);
        Store(mc);
        Perks(mc, loader.gameMaster.GetComponent<GameMaster>());

        mc.optionsMenu = UI("OptionsMenu", t);
        var options = mc.optionsMenu.transform;
        mc.musicToggle = Tgl("MusicToggle", options, mc.ToggleMusic);
        mc.soundToggle = Tgl("SoundToggle", options, mc.ToggleSound);
        mc.music = Sld("MusicSlider", options, mc.SliderMusic);
        mc.sound = Sld("SoundSlider", options, mc.SliderSound);
        mc.loadingPanel = UI("LoadingPanel", t);
        mc.loadingBarFilling = Img("LoadingBar", mc.loadingPanel.transform);
        mc.loadingBarFilling.fillAmount = 0;

        // The lessons after the first level: welcome, armoury, supply crates.
        mc.tutorialPanel = UI("TutorialBackdrop", t, false);
        // Each lesson's Next calls mc.NextLesson. The armoury hint goes on lesson 1 and the supply
        // crate hint on lesson 2; lesson 0 gets none.
        mc.tutorialPanels = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            mc.tutorialPanels[i] = UI("Lesson" + i, t, false);
            Btn("Next", mc.tutorialPanels[i].transform, mc.NextLesson);
        }
        Hint("ExpressionArmoury", mc.tutorialPanels[1].transform, mc);
        // sliding is the single UpgradeScroll ScrollRect that Store gives to every item, reached
        // here through the core item.
        mc.tutorialPanels[1].AddComponent<ArmouryTutorialMessage>().sliding = mc.coreBuyEquipment.scrollRect;
        Hint("ExpressionSupplyCrate", mc.tutorialPanels[2].transform, mc);
        mc.supportTutorialPanel = UI("SupportTutorialPanel", t, false);
        mc.dontHaveWeaponWarning = UI("DontHaveWeaponWarning", t, false);
        Text("Text", mc.dontHaveWeaponWarning.transform, "YOU HAVE NO WEAPON. LOAD AN ELEMENT IN THE STORE");
        var warning = mc.dontHaveWeaponWarning;
        // The lambda captures warning, so this button passes that same panel to CloseButton.
        Btn("Close", warning.transform, () => mc.CloseButton(warning));
        mc.creditsPanel = UI("CreditsPanel", t);
        mc.creditsPanelRect = mc.creditsPanel.GetComponent<RectTransform>();
        mc.creditsPanelRect.anchoredPosition = new Vector2(0, -300);
        mc.selectedSceneFrameImage = UI("SelectedFrame", t, false);
        mc.startButton = Btn("StartButton", t, mc.StartButton, false).gameObject;

        var message = Obj("UIMessage").AddComponent<UIMessage>();
        message.MessageGO = UI("Message", t, false);
        Btn("Logo", message.MessageGO.transform, message.OnLogoClick);
        Btn("Close", message.MessageGO.transform, message.CloseMessage);
    }

    static TutorialMessage Hint(string name, Transform parent, MainCanvas mc)
    {
        // Adds a TutorialMessage to the given panel, linked back to the main canvas, with a
        // blinking arrow child at 1.5 times scale.
        var hint = UI(name, parent).AddComponent<TutorialMessage>();
        hint.mainMenuScript = mc;
        hint.blinkObject = Img("Arrow", hint.transform).gameObject;
        hint.blinkScaleFactor = 1.5f;
        hint.blinkSpeed = 0.2f;
        return hint;
    }

    // Five columns of six, each column under a page of the scrolled content.
    static void LevelButtons(MainCanvas mc)
    {
        // The content is 1000 by 1200, and each column is 200 by 1200.
        var content = UI("LevelContent", mc.arenaMenu.transform).GetComponent<RectTransform>();
        content.sizeDelta = new Vector2(1000, 1200);
        mc.levels = new GameObject[LevelCount];
        for (int i = 0; i < LevelCount; i++)
        {
            // Every sixth button opens a new page and column; the rest reuse the column of the
            // previous button, which exists because mc.levels[i - 1] is filled at the end of the
            // previous pass. With i = 6, button 7 starts Page1; i = 7 puts button 8 in the same
            // column; i = 12 starts Page2.
            var column = i % 6 == 0 ? UI("Column", UI("Page" + i / 6, content).transform).GetComponent<RectTransform>() : (RectTransform)mc.levels[i - 1].transform.parent;
            column.sizeDelta = new Vector2(200, 1200);
            // Buttons are named from 1, so i = 0 gives the name "1".
            var button = UI((i + 1).ToString(), column).AddComponent<Button>();
            button.gameObject.AddComponent<Image>();
            var rect = button.GetComponent<RectTransform>();
            // rect is declared inside the loop, so each listener passes its own button's
            // RectTransform to PlaceStartButton.
            button.onClick.AddListener(() => mc.PlaceStartButton(rect));
            mc.levels[i] = button.gameObject;
        }
        mc.lockImage = Engine.Prefab(UI("Lock", null));
        mc.lockImage.AddComponent<Image>();
        mc.lockImage.AddComponent<Button>();
    }

    static void Store(MainCanvas mc)
    {
        var skill = mc.skillMenu.transform;
        // Every store item shares this one description panel.
        var description = Description("SkillDescriptionPanel", skill, mc);
        mc.skillDescriptionPanel = description.gameObject;
        mc.upgradeMainPanel = UI("UpgradeMainPanel", skill, false);
        var scroll = UI("UpgradeScroll", skill).AddComponent<ScrollRect>();
        var elements = new System.Collections.Generic.List<BuyEquipment>();
        BuyEquipment previous = null;
        foreach (var (name, price, openLock, upgrades) in equipment)
        {
            var item = Item(name, skill, price, openLock, description);
            item.upgradePanel = UI(name + "Upgrades", mc.upgradeMainPanel.transform, false);
            item.upgradeMainPanel = mc.upgradeMainPanel;
            // All items share the same UpgradeScroll, while each has its own upgrade panel under
            // upgradeMainPanel.
            item.scrollRect = scroll;
            foreach (var (row, addition) in upgrades)
            {
                UpgradeRow(row, item, addition);
            }
            // Given the table's order, Core, SpeedUp and Shield stay ungrouped. Electric starts
            // the group with no previous item, and each later entry links to the one before it in
            // both directions: Electric, Cold, Fire, MagicOrbs, Spikes.
            if (elements.Count > 0 || name == "Electric")
            {
                // The elements are loaded one at a time and unlock one after another.
                item.grouped = true;
                item.previousBuyEquip = previous;
                if (previous)
                {
                    previous.nextBuyEquip = item;
                }
                elements.Add(item);
                previous = item;
            }
        }
        mc.elementsGroup = elements.ToArray();
        // Find looks for a direct child named Core. If that entry is renamed in the table, Find
        // returns null and this line throws; the same holds for Shield below.
        mc.coreBuyEquipment = skill.Find("Core").GetComponent<BuyEquipment>();
        mc.coreBuyEquipment.primaryAtt = true;
        Hint("StoreTutorialPanel", skill, mc);
        Hint("ExpressionShield", skill.Find("Shield"), mc);
    }

    static void Perks(MainCanvas mc, GameMaster gameMaster)
    {
        var perkMenu = mc.perkMenu.transform;
        var description = Description("PerkDescriptionPanel", perkMenu, mc);
        mc.perkDescriptionPanel = description.gameObject;
        var order = mc.perkMenu.AddComponent<PerkPanelBuyOrder>();
        var perks = gameMaster.perks;
        order.perks = new BuyEquipment[perks.Count];
        for (int i = 0; i < perks.Count; i++)
        {
            // Each perk costs 100 + 20 * i, so 100, 120, 140 and so on, and every perk unlocks at
            // scene index 2. With no perks, the array is empty.
            order.perks[i] = Item(perks[i].name, perkMenu, 100 + 20 * i, 2, description);
            // This replaces the upper-case name that Item set with the UNAid's description.
            order.perks[i].description = perks[i].GetComponent<UNAid>().description;
            if (i > 0)
            {
                // Each perk links to the one before it in both directions, the same way the
                // elements do.
                order.perks[i].previousBuyEquip = order.perks[i - 1];
                order.perks[i - 1].nextBuyEquip = order.perks[i];
            }
        }
        var supply = mc.perkMenu.AddComponent<MainMenuPanel>();
        supply.mainMenuScript = mc;
        supply.supply = true;
    }

    static DescriptionPanel Description(string name, Transform parent, MainCanvas mc)
    {
        var panel = UI(name, parent, false).AddComponent<DescriptionPanel>();
        panel.warningPanel = mc._warningPanel;
        // Item finds these two texts by their names, Description and Details, so renaming them
        // breaks those lookups.
        Text("Description", panel.transform);
        Text("Details", panel.transform);
        panel.upgradeButtonPriceText = Text("UpgradePrice", panel.transform);
        Btn("Buy", panel.transform, panel.BuyIt);
        Btn("Upgrade", panel.transform, panel.Upgrade);
        Btn("Load", panel.transform, panel.LoadEquipment);
        return panel;
    }

    // A store item named after its GameMaster property; pressing it selects, then buys or loads.
    static BuyEquipment Item(string name, Transform parent, int price, int openLock, DescriptionPanel description)
    {
        var go = UI(name, parent);
        go.AddComponent<Image>();
        var item = go.AddComponent<BuyEquipment>();
        item.price = price;
        item.openLockSceneIndex = openLock;
        // Until Perks overwrites it, the description is the upper-case name, for example
        // MAGICORBS.
        item.description = name.ToUpper();
        item.lockImage = UI("Lock", go.transform, false);
        item.priceImage = UI("Price", go.transform, false);
        item.priceText = Text("PriceText", item.priceImage.transform);
        item.toggle = UI("Loaded", go.transform).AddComponent<Toggle>();
        item.loadButton = UI("LoadButton", go.transform, false);
        item.loadButtonText = Text("Text", item.loadButton.transform, "LOAD");
        item.loadButton.AddComponent<Button>().onClick.AddListener(item.LoadEquipment);
        // These lookups expect the Text helper to give the Description and Details children a
        // TextMeshProUGUI.
        item.descriptionText = description.transform.Find("Description").GetComponent<TextMeshProUGUI>();
        item.descriptionTextDetails = description.transform.Find("Details").GetComponent<TextMeshProUGUI>();
        // Pressing the item itself calls Press, while its LOAD child calls LoadEquipment.
        go.AddComponent<Button>().onClick.AddListener(item.Press);
        return item;
    }

    // An upgrade row named after its GameMaster property less "Upgrade", with five bars.
    static UpgradePanel UpgradeRow(string name, BuyEquipment item, float addition)
    {
        var row = UI(name, item.upgradePanel.transform).AddComponent<UpgradePanel>();
        row.buyScript = item;
        // Every row costs 100 and inherits its item's unlock index, so Fire's rows unlock with
        // Fire at 8.
        row.price = 100;
        row.openLockSceneIndex = item.openLockSceneIndex;
        row.upgradeAddition = addition;
        row.upgradeBars = new GameObject[5];
        for (int i = 0; i < row.upgradeBars.Length; i++)
        {
            row.upgradeBars[i] = UI("Bar" + i, row.transform, false);
        }
        // The Plus button serves as both buyButton and upgradeButton.
        row.buyButton = row.upgradeButton = Btn("Plus", row.transform, row.Press).gameObject;
        // The lambda reads upgradeAddition when clicked, so Minus uses the row's step, for example
        // 0.5 for CoreSpeed.
        Btn("Minus", row.transform, () => row.Minus(row.upgradeAddition));
        row.lockUpgrade = UI("Lock", row.transform, false);
        row.priceText = Text("PriceText", UI("Price", row.transform).transform);
        return row;
    }

    // Balls drifting down and clouds drifting right behind the menu.
    static void Background()
    {
        var move = Obj("Background").AddComponent<CloudMove>();
        // Writing fields straight into the new arrays' elements works only if Ball and CloudObject
        // are value types; an array of a class would start with null elements and throw.
        move.balls = new CloudMove.Ball[3];
        move.cloudObjs = new CloudMove.CloudObject[3];
        for (int i = 0; i < 3; i++)
        {
            var ball = Obj("Ball" + i, move.transform);
            move.balls[i].ballTransform = ball.transform;
            move.balls[i].ballMesh = Mesh("Mesh", ball.transform, Color.yellow).transform;
            // The three ball meshes get sortingOrder 1, 2 and 3.
            move.balls[i].ballMesh.gameObject.AddComponent<SetSortingOrder>().sortingOrder = i + 1;
            move.cloudObjs[i].cloudTransform = Obj("Cloud" + i, move.transform).transform;
        }
        move.scaleCloudMin = 1;
        move.scaleCloudMax = 3;
        move.speedCloudMin = 0.01f;
        move.speedCloudMax = 0.03f;
        move.scaleBallMin = 0.5f;
        move.scaleBallMax = 2;
        move.speedBallMin = 0.02f;
        move.speedBallMax = 0.05f;
        move.posXBallMax = 10;
        move.posYBallMax = -8;
        move.posXCloudMax = 12;
        move.posYCloudMax = 6;
        move.siblingCount = 5;
    }
}
