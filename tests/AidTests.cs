/*
 * Exercises bonuses, UN aid crates, aid perks and ad rewards by running the live level through
 * helpers inherited from Game, then reading static state on LevelManager, PlayerControl,
 * CanvasScript and GameMaster. Pickup briefly narrows the level's drop list to one prefab so the
 * next frame drops exactly that item. It then restores the list and rolls the player into the
 * item. Most facts start from Quiet(3). Facts that depend on owned aids call Menu first and set
 * GameMaster flags before the level is built. Durations, scales and thresholds are checked as
 * worked numbers, for example a 10 second bar, a 1.3 scale or a coin threshold of 22.1.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AidTests : Game
{
    /// <summary>
    /// Single throws when the level's list holds no entry or several entries with this name, so the
    /// fact fails here rather than at a later assertion.
    /// </summary>
    static GameObject Bonus(string name) => LevelManager.lvl.bonuss.Single(b => b.name == name);

    // The level drops the given bonus; once it has landed the player rolls into it.
    static BonusBehaviour Pickup(GameObject prefab)
    {
        var lvl = LevelManager.lvl;
        var all = lvl.bonuss;
        // A one-item list with one free slot and no spawn delay makes the next frame drop exactly
        // this prefab. Setting maxBonus back to 0 and restoring the full list right after keeps
        // any further bonus from dropping during the fact.
        lvl.bonuss = new System.Collections.Generic.List<GameObject> { prefab };
        lvl.maxBonus = 1;
        lvl.bonusSpawnTime = 0;
        Frames(1);
        lvl.maxBonus = 0;
        lvl.bonuss = all;
        // Takes the last BonusBehaviour found as the item that was just dropped.
        var bonus = Object.FindObjectsOfType<BonusBehaviour>().Last();
        // The item must land before it can be moved reliably. Turning off wander and zeroing its
        // velocity keeps it parked while the player approaches.
        Assert.True(Until(() => !bonus.falling, 3));
        bonus.wander = false;
        Frames(1);
        bonus.body.velocity = Vector3.zero;
        // The item sits 2 units along +x and the player is pushed along +x at 5, so contact should
        // come well inside the 1 second wait. `!bonus` uses Unity's destroyed-object check and
        // becomes true once the item is consumed.
        bonus.transform.position = LevelManager.player.transform.position + new Vector3(2, 0, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Assert.True(Until(() => !bonus, 1));
        // Stopping the player keeps later position checks free of the roll's momentum.
        LevelManager.plyrCntrl.body.velocity = Vector3.zero;
        return bonus;
    }

    /// <summary>
    /// Checks both the text and that the panel is shown, because several facts expect the text to
    /// be set a frame before the panel appears.
    /// </summary>
    static void Mission(string text)
    {
        Assert.Equal(text, LevelManager.canvas.missionText.text);
        Assert.True(LevelManager.canvas.missionPanel.activeSelf);
    }

    /// <summary>
    /// Index 0 is the first running bonus bar and index 1 the next one.
    /// </summary>
    static GameObject Bar(int i) => LevelManager.canvas.bonusBars[i];

    [Fact]
    public void HealthGrowsThePlayer()
    {
        Quiet(3);
        Pickup(Bonus("HealthBonus"));
        Mission("HEALTH");
        // The scale is compared to 4 decimals against Quiet's starting scale of 1, and bonusCount
        // returns to 0 once the item is taken.
        Assert.Equal(1.3f, LevelManager.player.transform.localScale.x, 4);
        Assert.Equal(0, LevelManager.bonusCount);
    }

    [Fact]
    public void InvisibilityHidesThePlayerFromHuntersForItsBar()
    {
        var lvl = Quiet(3);
        // The hunter is set to attack before the pickup so the fact can see invisibility switch it
        // to wander and later back.
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(8, 0, 8));
        hunter.attack = true;
        var mesh = LevelManager.plyrCntrl.playerMesh.GetComponent<Renderer>();
        // Keeping the original material instance lets the later Assert.Same prove that the exact
        // material is restored, not just its colour.
        var own = mesh.material;
        Pickup(Bonus("InvisibilityBonus"));

        Mission("INVISIBILITY");
        Assert.True(PlayerControl.invisible);
        Assert.Equal(0.3f, mesh.material.color.a);
        Assert.False(hunter.attack);
        Assert.True(hunter.wander);
        Assert.True(Bar(0).activeSelf);
        Assert.NotNull(Bar(0).transform.Find("InvisibilityBonusLogo(Clone)"));
        var filling = Bar(0).transform.Find("Filling").GetComponent<UnityEngine.UI.Image>();
        // Halfway through a 10 second bar the filling reads 0.5 to one decimal. Another 5.1
        // seconds then passes the 10 second mark and everything reverts.
        Seconds(5);
        Assert.Equal(0.5f, filling.fillAmount, 1);

        Seconds(5.1f);
        Assert.False(PlayerControl.invisible);
        Assert.Same(own, mesh.material);
        Assert.True(hunter.attack);
        Assert.False(Bar(0).activeSelf);
    }

    [Fact]
    public void ASecondPickupLengthensTheRunningBar()
    {
        Quiet(3);
        Pickup(Bonus("InvulnerabilityBonus"));
        Assert.True(PlayerControl.invulnerable);
        // While invulnerable, a 0.5 shrink leaves the scale at 1.
        LevelManager.plyrCntrl.DislargePlayer(0.5f, Vector3.right);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Seconds(5);
        Pickup(Bonus("InvulnerabilityBonus"));
        // The second pickup comes 5 seconds in and extends the same bar to 20 instead of opening
        // bar 1. So at 17 seconds the player is still invulnerable, and it ends within the next 3
        // seconds.
        Assert.Equal(20, CanvasScript.barDurations[0]);
        Assert.False(Bar(1).activeSelf);
        Seconds(12);
        Assert.True(PlayerControl.invulnerable);
        Assert.True(Until(() => !PlayerControl.invulnerable, 3));
    }

    [Fact]
    public void MagnetPullsWispsToThePlayer()
    {
        Quiet(3);
        // The wisp lies 6 units behind the player on -x while the roll goes +x, so only the magnet
        // can bring it in within 2 seconds. A coin total above 0 shows it was collected.
        var wisp = ObjectPooler.AskLimitedQueue(ObjectPooler.wispQueue, new Vector3(-6, 0.25f, 0));
        Pickup(Bonus("MagnetBonus"));
        Assert.True(PlayerControl.isMagnet);
        Assert.True(Until(() => !wisp.activeSelf, 2));
        Assert.True(LevelManager.coin > 0);
    }

    [Fact]
    public void BigBoyGrowsThePlayerAndSendsHuntersAwayThenRestoresTheSize()
    {
        var lvl = Quiet(3);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(8, 0, 8));
        Pickup(Bonus("ScaleBonus"));
        Mission("BIGBOY");
        Assert.True(hunter.escape && hunter.wander && !hunter.attack);
        // After 2 seconds the scale has grown to 1.5. At 10.5 seconds it is back to 1, and hunters
        // attack again.
        Seconds(2);
        Assert.Equal(1.5f, LevelManager.player.transform.localScale.x, 2);
        Seconds(8.5f);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Assert.True(hunter.attack);
        Assert.False(PlayerControl.isMassive);
    }

    [Fact]
    public void SpeedRaisesPowerAndTheCapThenRestoresThem()
    {
        Quiet(3);
        var player = LevelManager.plyrCntrl;
        Pickup(Bonus("SpeedBonus"));
        Mission("SPEED");
        // Power goes from 20 to 30 and the speed cap from 10 to 15, and both return after 10.5
        // seconds.
        Assert.Equal(30, player.power);
        Assert.Equal(15, player.maxPlayerSpeed);
        Seconds(10.5f);
        Assert.Equal(20, player.power);
        Assert.Equal(10, player.maxPlayerSpeed);
    }

    [Fact]
    public void BonusBoyLengthensEveryBonus()
    {
        Quiet(3);
        // The frame lets the aid apply before the pickup. The invulnerability bar then lasts 15
        // instead of the 10 per pickup implied by the 20 for two pickups above.
        Give("BonusBoy");
        Frames(1);
        Pickup(Bonus("InvulnerabilityBonus"));
        Assert.Equal(15, CanvasScript.barDurations[0]);
    }

    [Fact]
    public void CoinsCallTheCargoPlaneThatDropsACrate()
    {
        // Menu resets the owned aids, and BattleRam becomes the only aid that can be offered.
        Menu();
        GameMaster.BattleRam = true;
        var lvl = Quiet(3);
        LevelManager.coin = 10;
        Frames(1);
        // Reaching 10 coins passes the threshold and raises it by 12.1 to 22.1. The next step
        // grows by a factor of 1.21: 12.1 × 1.21 = 14.641, which gives 36.741 as checked below.
        Assert.Equal(22.1f, lvl.coinToPerk, 3);
        Mission("UN Cargo Plane Estimated Time of Arrival.  <size=60><color=red>6</color></size>   sec!");
        Assert.Null(Object.FindObjectOfType<UNAidBonusBehScript>());
        // The countdown shows 6 seconds, and the crate exists by 5.1 seconds. perkCount stays 0
        // until the crate is opened.
        Seconds(5.1f);
        Assert.NotNull(Object.FindObjectOfType<UNAidBonusBehScript>());
        Assert.Equal(0, LevelManager.perkCount);
        Assert.False(LevelManager.canvas.missionPanel.activeSelf);

        // With no aid left, the next threshold only brings the notice.
        LevelManager.coin = 23;
        Frames(1);
        Assert.Equal(1.21f * 12.1f + 22.1f, lvl.coinToPerk, 3);
        Seconds(5.1f);
        Mission("OOOPS. THERE IS NO AVAILABLE AID");
        Seconds(1);
        Assert.False(LevelManager.canvas.missionPanel.activeSelf);
        Assert.Single(Object.FindObjectsOfType<UNAidBonusBehScript>());
    }

    [Fact]
    public void TheCrateOpensThePanelWhereAnAidIsChosenAndGiven()
    {
        Menu();
        // All three flags are set, but only BattleRam and Evasion are offered in the panel.
        // Phantom is expected in t_Perks instead.
        GameMaster.BattleRam = GameMaster.Evasion = GameMaster.Phantom = true;
        var lvl = Quiet(3);
        var canvas = LevelManager.canvas;
        Pickup(lvl.aidCrate);
        // Opening the crate pauses the game and sets timeScale to 0, so the fact uses Press rather
        // than timed waits while the panel is open.
        Assert.True(canvas.unAidPanel.activeSelf && LevelManager.isPaused);
        Assert.Equal(0, Time.timeScale);
        var offered = canvas.aidList.Where(a => a.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { "BATTLE RAM", "EVASION" }, offered.Select(a => a.aidNameText.text).OrderBy(n => n));
        Assert.Equal(new[] { "Phantom" }, lvl.t_Perks.Select(p => p.name));
        Assert.False(canvas.unAidLoadButton.activeSelf);

        var evasion = offered.Single(a => a.aidNameText.text == "EVASION");
        var other = offered.First(a => a != evasion);
        // With one pick allowed, choosing a second aid clears the first toggle. The load button
        // appears once any aid is chosen.
        Press(other);
        Assert.True(other.toggle.isOn && canvas.unAidLoadButton.activeSelf);
        Press(evasion);
        Assert.False(other.toggle.isOn);
        Assert.True(evasion.toggle.isOn);

        // Loading closes the panel and unpauses at once. The mission panel and a timeScale of 1
        // are only seen after the next frame.
        Press(canvas.unAidLoadButton);
        Assert.NotNull(LevelManager.player.GetComponentInChildren<Evasion>());
        Assert.Equal("EVASION", canvas.missionText.text);
        Assert.False(canvas.unAidPanel.activeSelf || LevelManager.isPaused);
        Frames(1);
        Assert.True(canvas.missionPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
        // The aid that was not taken goes to perks1, and Phantom moves from t_Perks to perks3.
        Assert.Equal(new[] { "BattleRam" }, lvl.perks1.Select(p => p.name));
        Assert.Equal(new[] { "Phantom" }, lvl.perks3.Select(p => p.name));
        Frames(1);
        // Evasion's dodge chance of 0.1 appears one frame after loading.
        Assert.Equal(0.1f, LevelManager.plyrCntrl.dodgeChance, 5);
    }

    [Fact]
    public void AWatchedAdGivesOneMorePickAndRestartsItsCooldown()
    {
        Menu();
        GameMaster.BattleRam = GameMaster.Evasion = true;
        var lvl = Quiet(3);
        var canvas = LevelManager.canvas;
        var watch = canvas.unAidPanel.GetComponentInChildren<WatchAdForAid>(true);
        // An ad 100 seconds ago still blocks the button and one 181 seconds ago frees it, so the
        // cooldown lies between those two ages.
        GameMaster.gameMenuAdForAidTime = System.DateTime.UtcNow.AddSeconds(-100);
        Pickup(lvl.aidCrate);
        Frames(1);
        Assert.False(watch.watchButton.interactable);

        GameMaster.gameMenuAdForAidTime = System.DateTime.UtcNow.AddSeconds(-181);
        Frames(1);
        Assert.True(watch.watchButton.interactable);
        Press(watch);
        Assert.Equal("CHOOSE ONE MORE", watch.description.text);
        // Watching raises the allowed picks to 2, and the frame after, the button is blocked again
        // because the cooldown restarts.
        Assert.Equal(2, UNAidPanel.deservedCount);
        Frames(1);
        Assert.False(watch.watchButton.interactable);

        // With two picks allowed, pressing every offered aid keeps both selected. Loading then
        // adds both components, joins their names with " & " and counts one perk.
        foreach (var aid in canvas.aidList.Where(a => a.gameObject.activeSelf).ToArray())
        {
            Press(aid);
        }
        Press(canvas.unAidLoadButton);
        Assert.NotNull(LevelManager.player.GetComponentInChildren<BattleRam>());
        Assert.NotNull(LevelManager.player.GetComponentInChildren<Evasion>());
        Assert.Contains(" & ", canvas.missionText.text);
        Assert.Equal(1, LevelManager.perkCount);
    }

    [Fact]
    public void AWatchedAdOnTheEndPanelPaysTheLevelsCoinsAgain()
    {
        Quiet(3);
        // Quitting through the pause menu opens the end panel for a level that earned 7.5 coins.
        LevelManager.coin = 7.5f;
        Press(LevelManager.canvas.pauseButton);
        Press(LevelManager.canvas.pauseMenu.transform.Find("Quit"));
        var watch = LevelManager.canvas.gameEndPanel.GetComponentInChildren<WatchAdForDoubleCoin>();
        Frames(1);
        Assert.True(watch.watchButton.interactable);
        // An ad closed before its end pays nothing, and the next one pays once.
        GameMaster.instance.rewardBasedVideo.closedEarly = true;
        Press(watch);
        Assert.Equal(0, GameMaster.coin);
        GameMaster.instance.rewardBasedVideo.closedEarly = false;
        // Setting the last ad 601 seconds back clears the cooldown for the second try.
        GameMaster.gameEndDoubleCoinTime = System.DateTime.UtcNow.AddSeconds(-601);
        Frames(1);
        Press(watch);
        // 7.5 coins shows and pays as 7. Leaving to the main menu then adds the level's 7 again,
        // for 14.
        Assert.Equal("+7", watch.plusCoinText.text);
        Assert.Equal(7, GameMaster.coin);
        Frames(3);
        Assert.True(watch.doubleMark.gameObject.activeSelf);
        Assert.False(watch.watchButton.interactable);

        Press(LevelManager.canvas.gameEndPanel.transform.Find("MainMenu"));
        Frames(2);
        Assert.Equal(14, GameMaster.coin);
    }

    [Fact]
    public void EachStatAidChangesThePlayer()
    {
        Quiet(3);
        var player = LevelManager.plyrCntrl;
        // A tuple snapshot holds the four stats so that each aid's effect can be checked as a
        // delta.
        var before = (player.damage, player.playerResistance, player.power, player.shieldRegen);
        foreach (var aid in new[] { "BattleRam", "BoronShell", "EngineFuelPump", "ShieldGenerator", "CriticalDamage", "GreaseOil", "MasterOfWisps", "BonusBoss", "AutoAimLaser" })
        {
            Give(aid);
        }
        Frames(1);
        // Each line checks one aid's delta: +0.02 damage, +0.1 resistance, +5 power with tempPower
        // following, and +0.05 shield regen. Critical chance and factor become 0.2 and 2.
        Assert.Equal(before.damage + 0.02f, player.damage, 5);
        Assert.Equal(before.playerResistance + 0.1f, player.playerResistance, 5);
        Assert.Equal(before.power + 5, player.power);
        Assert.Equal(player.power, player.tempPower);
        Assert.Equal(before.shieldRegen + 0.05f, player.shieldRegen, 5);
        Assert.Equal((0.2f, 2f), (player.criticalChance, player.criticalFactor));
        Assert.Equal(20, GreaseOil.npcRamAngleDecrease);
        Assert.Equal(2, MasterOfWisps.masterOfWispsFactor);
        Assert.Equal(1, BonusBoy.bonusTimeFactor);
        var aim = LevelManager.player.GetComponentInChildren<AutoAim>();
        Assert.Equal(30, aim.autoAimAngle);
        Assert.True(aim.lr.enabled);
        Assert.NotNull(aim.GetComponent<Laser>());

        // A wisp touched is worth its coins times the MasterOfWisps factor.
        ObjectPooler.AskLimitedQueue(ObjectPooler.wispQueue, LevelManager.player.transform.position + Vector3.right).GetComponent<Wisp>().coinGain = 3;
        // The wisp is placed 1 unit ahead of the player, so the roll touches it within 10 frames.
        // 3 coins × a factor of 2 gives 6.
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Frames(10);
        Assert.Equal(6, LevelManager.coin);
    }

    [Fact]
    public void PhantomAndVampireWorkOnlyOverTheirAncestor()
    {
        Quiet(3);
        var player = LevelManager.plyrCntrl;
        // Given before their ancestors, Phantom and Vampire change nothing. Given after Evasion
        // and Lifesteal, they raise dodge to 0.25 and set lifesteal to a 0.5 chance and 0.3
        // percent.
        Give("Phantom");
        Give("Vampire");
        Frames(1);
        Assert.Equal(0, player.dodgeChance);
        Assert.Equal(0, player.lifestealChance);

        Give("Evasion");
        Give("Lifesteal");
        Frames(1);
        Give("Phantom");
        Give("Vampire");
        Frames(1);
        Assert.Equal(0.25f, player.dodgeChance, 5);
        Assert.Equal((0.5f, 0.3f), (player.lifestealChance, player.lifestealPercent));
    }

    [Fact]
    public void MitosisRegrowsTheBallOverTime()
    {
        Quiet(3);
        LevelManager.player.transform.localScale = Vector3.one * 0.5f;
        Give("Mitosis");
        Seconds(10);
        // The growth rate is taken at the start scale: 0.005769 − 0.5 × 0.003846 = 0.003846 per
        // second. Over 10 seconds this gives 0.53846, checked to 3 decimals.
        Assert.Equal(0.5f + 10 * (-0.5f * 0.003846f + 0.005769f), LevelManager.player.transform.localScale.x, 3);
    }

    [Fact]
    public void CleanPageClearsEveryEnemyAfterASecondWithoutScore()
    {
        var lvl = Quiet(3);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(8, 0, 8));
        var bubble = Spawn(lvl.bubblePrefab, new Vector3(-8, 0, 8));
        Give("CleanPage");
        // At 0.9 seconds the hunter is still there, and by 1.1 seconds both enemies are gone with
        // no score added.
        Seconds(0.9f);
        Assert.True(hunter.gameObject.activeSelf);
        Seconds(0.2f);
        Assert.False(hunter.gameObject.activeSelf || bubble.gameObject.activeSelf);
        Assert.Equal(0, LevelManager.score);
    }

    [Fact]
    public void IceTouchSlowsAndShockPunchPushesWhatThePlayerTouches()
    {
        var lvl = Quiet(3);
        // Without the Cold and Electric flags, touching sets the shock-punch state but adds no
        // ColdSlowed component.
        Give("IceTouch");
        Give("ShockPunch");
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(3, 0, 0));
        float speed = hunter.maxSpeed, size = hunter.transform.localScale.x;
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Frames(30);
        Assert.Null(hunter.GetComponent<ColdSlowed>());
        Assert.True(PlayerControl.isShockPunched);

        GameMaster.Cold = GameMaster.Electric = true;
        // The second hunter is placed relative to where the player has rolled to, so it is still 3
        // units ahead on +x.
        hunter = Spawn(lvl.redHntrPrefab, LevelManager.player.transform.position + new Vector3(3, 0, 0));
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Frames(30);
        Assert.NotNull(hunter.GetComponent<ColdSlowed>());
        Assert.True(hunter.frozen);
        // With both elements owned, the touch adds ColdSlowed, freezes the hunter, cuts maxSpeed
        // to 0.7 of its value, pushes it along +x and shrinks it by more than 0.1.
        Assert.Equal(speed * 0.7f, hunter.maxSpeed, 4);
        Assert.True(hunter.body.velocity.x > 0);
        Assert.True(hunter.transform.localScale.x < size - 0.1f);
    }

    [Fact]
    public void AutoAimLocksOnATargetInItsConeAndLetsGo()
    {
        var lvl = Quiet(3);
        var bubble = Spawn(lvl.bubblePrefab, new Vector3(0, 0, 5));
        // A speed cap of 0 lets the drag set the aim direction without moving the player, so the
        // bubble straight ahead on +z stays in place.
        LevelManager.plyrCntrl.maxPlayerSpeed = 0;
        Drag(new Vector2(0, 1));
        Frames(2);
        Assert.Same(bubble.gameObject, LevelManager.plyrCntrl.fixedBubble);
        Assert.Equal(Vector3.forward, LevelManager.plyrCntrl.forceAxis.normalized);
        // The lock is released within 2.1 seconds even though the bubble has not moved.
        Assert.True(Until(() => LevelManager.plyrCntrl.fixedBubble == null, 2.1f));

        // This point lies 45 degrees off the forward aim, and no lock is taken there.
        bubble.transform.position = new Vector3(3, 0.5f, 3);
        Frames(2);
        Assert.Null(LevelManager.plyrCntrl.fixedBubble);
        // A later lock is held again.
        bubble.transform.position = new Vector3(0, 0.5f, 5);
        Frames(2);
        Assert.Same(bubble.gameObject, LevelManager.plyrCntrl.fixedBubble);
    }
}
