/*
 * Tests the level flow end to end. This covers start-up text and wisps, loaded elements and aids,
 * the touch pads, speed-up, camera, ramming damage and its modifiers, wave and timer spawning,
 * difficulty scaling, winning, losing, the end panel and pausing. Tests that need GameMaster flags
 * load the menu, set the static flags, then load the level so it reads them at start-up. Most use
 * Quiet so only hand-placed enemies act, and the static helpers RamInto, HunterHits, Alive and
 * PressEnd share the collision setups and lookups.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : Game
{
    [Fact]
    public void ALevelSetsUpThePlayerTheNameAndTheMission()
    {
        Level(3);
        Frames(1);
        var canvas = LevelManager.canvas;

        // The player starts resting at height 0.5 with 0.8 HP. The name panel is gone by 0.8 s,
        // and level 3 opens with five wisps at height 0.25.
        Assert.Equal(0.5f, LevelManager.player.transform.position.y);
        Assert.Equal(0.8f, LevelManager.playerHP, 5);
        Assert.Equal("LEVEL 3", canvas.levelNamePanel.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(canvas.levelNamePanel.activeSelf);
        Seconds(0.8f);
        Assert.False(canvas.levelNamePanel.activeSelf);
        Assert.Equal("DESTROY THEM ALL", canvas.missionText.text);
        var wisps = Object.FindObjectsOfType<Wisp>();
        Assert.Equal(5, wisps.Length);
        Assert.All(wisps, w => Assert.Equal(0.25f, w.transform.position.y));
    }

    [Theory]
    [InlineData(5, "SURVIVE <color=green>60</color> SECONDS")]
    [InlineData(1, "TUTORIAL")]
    public void TheMissionTextFitsTheLevelType(int index, string mission)
    {
        Level(index);
        Frames(1);
        Assert.Equal(mission, LevelManager.canvas.missionText.text);
        // The timer text is shown only for level 5, the survival mission in this data; the
        // tutorial level 1 hides it.
        Assert.Equal(index == 5, LevelManager.canvas.timerText.gameObject.activeSelf);
    }

    [Fact]
    public void ALoadedElementPutsItsPartsOnThePlayerAndItsImageOnTheCanvas()
    {
        Menu();
        // Marks lesson 2 as seen so no lesson pauses these loads. The next test shows that an
        // unseen Fire lesson pauses the level and sets this flag.
        GameMaster.tutorialsChecked[2] = true;
        var elements = new (string name, System.Type part, System.Func<CanvasScript, Sprite> image)[]
        {
            ("Electric", typeof(LightningBlast), c => c.electricImg),
            ("Cold", typeof(ColdNova), c => c.coldImg),
            ("Fire", typeof(Burn), c => c.fireImg),
            ("MagicOrbs", typeof(MagicOrbs), c => c.orbImg),
            ("Spikes", typeof(Spikes), c => c.spikeImg),
        };
        foreach (var (name, part, image) in elements)
        {
            // Each element is a static bool property on GameMaster, switched on through reflection
            // for one load and off again, so exactly one element is active per check.
            typeof(GameMaster).GetProperty(name).SetValue(null, true);
            Level(3);
            Frames(1);
            Assert.Contains(LevelManager.player.GetComponentsInChildren<MonoBehaviour>(), c => c.GetType() == part);
            Assert.Same(image(LevelManager.canvas), LevelManager.canvas.elementImage.sprite);
            typeof(GameMaster).GetProperty(name).SetValue(null, false);
        }
        // With no shield or speed-up bought, their canvas controls stay hidden. Buying both and
        // reloading shows them.
        Assert.False(LevelManager.canvas.speedUpButton.activeSelf);
        Assert.False(LevelManager.canvas.shieldBars[0].gameObject.activeSelf);

        GameMaster.Shield = GameMaster.SpeedUp = true;
        Level(3);
        Frames(1);
        Assert.True(LevelManager.canvas.speedUpButton.activeSelf);
        Assert.True(LevelManager.canvas.shieldBars[0].gameObject.activeSelf);
    }

    [Fact]
    public void AnElementLoadedTheFirstTimeShowsItsLesson()
    {
        Menu();
        GameMaster.Fire = true;
        Level(3);
        Frames(1);
        // The first load with Fire pauses on its lesson. Pressing the Next button resumes play and
        // records lesson 2 as seen.
        Assert.True(LevelManager.isPaused);
        Press(GameObject.Find("Next"));
        Assert.False(LevelManager.isPaused);
        Assert.True(GameMaster.tutorialsChecked[2]);
    }

    [Fact]
    public void OnlyBoughtAidsEnterTheirTiers()
    {
        Menu();
        GameMaster.BattleRam = GameMaster.Mitosis = GameMaster.CleanPage = true;
        var lvl = Level(3);
        Frames(1);

        // Each bought aid lands alone in its own tier list by name, and the count covers all
        // three.
        Assert.Equal(new[] { "BattleRam" }, lvl.perks1.Select(p => p.name));
        Assert.Equal(new[] { "Mitosis" }, lvl.perks2.Select(p => p.name));
        Assert.Equal(new[] { "CleanPage" }, lvl.perks3.Select(p => p.name));
        Assert.Equal(3, LevelManager.perkCount);
    }

    [Fact]
    public void DraggingTheTouchPadRollsTheBallThatWayUpToItsTopSpeed()
    {
        Quiet(3);
        var mesh = LevelManager.plyrCntrl.playerMesh.rotation;
        Drag(new Vector2(1, 0));
        Assert.True(LevelManager.touchPad.vjImg.gameObject.activeSelf);
        Seconds(1.5f);

        var velocity = LevelManager.plyrCntrl.body.velocity;
        // 1.5 s of a rightward drag is enough to reach the speed cap of 10, within 1 degree of +x.
        // The mesh rotation changing shows the ball is rolling, not sliding.
        Assert.Equal(10, velocity.magnitude, 3);
        Assert.Equal(0, Vector3.Angle(velocity, Vector3.right), 1);
        Assert.True(LevelManager.player.transform.position.x > 5);
        Assert.NotEqual(mesh, LevelManager.plyrCntrl.playerMesh.rotation);

        // Lifting the finger clears the input direction at once and hides the pad image.
        LevelManager.touchPad.OnPointerUp(new PointerEventData());
        Assert.Equal(Vector3.zero, LevelManager.touchPad.InputDirection);
        Assert.False(LevelManager.touchPad.vjImg.gameObject.activeSelf);
    }

    [Fact]
    public void TheOtherPadsTurnADragIntoTheirDirection()
    {
        Quiet(3);
        var dragPad = LevelManager.canvas.transform.Find("OnDragTouchPad").GetComponent<OnDragTouchPad>();
        dragPad.gameObject.SetActive(true);
        dragPad.OnPointerDown(new PointerEventData { position = new Vector2(500, 500) });
        dragPad.OnDrag(new PointerEventData { position = new Vector2(500, 560) });
        // A 60 unit upward drag reads as straight forward.
        Assert.Equal(Vector3.forward, dragPad.InputDirection);
        // A drag past posStep moves the origin to the finger and keeps the last direction.
        dragPad.OnDrag(new PointerEventData { position = new Vector2(800, 560) });
        Assert.Equal(Vector3.forward, dragPad.InputDirection);

        var joystick = LevelManager.canvas.transform.Find("VirtualJoystick").GetComponent<VirtualJoystick>();
        joystick.gameObject.SetActive(true);
        Frames(1);
        joystick.OnPointerDown(new PointerEventData { position = new Vector2(75, 50) });
        // A press 25 to the right of the joystick at (75, 50) already gives half strength on x.
        // The far drag to (200, 200) is clamped to length 1.
        Assert.Equal(new Vector3(0.5f, 0, 0), joystick.InputDirection);
        joystick.OnDrag(new PointerEventData { position = new Vector2(200, 200) });
        Assert.Equal(1, joystick.InputDirection.magnitude, 5);
        joystick.OnPointerUp(new PointerEventData());
        Assert.Equal(Vector3.zero, joystick.InputDirection);
    }

    [Fact]
    public void SpeedingUpRaisesTheCapWhileTheChargeLasts()
    {
        Menu();
        GameMaster.SpeedUp = true;
        Quiet(3);
        var player = LevelManager.plyrCntrl;
        var button = LevelManager.canvas.speedUpButton.GetComponent<SpeedUpButton>();

        // Holding LeftControl acts as the speed-up button. It raises the cap from 10 to 15 and
        // starts the overspeed trail and flag.
        Input.SetKey(KeyCode.LeftControl, true);
        Frames(1);
        Assert.Equal(15, player.maxPlayerSpeed);
        Assert.True(player.overspeedTrail.emitting && PlayerControl.overSpeed);
        Frames(100);
        // Within 100 held frames the charge runs out, dropping the cap back to 10 with the fill
        // near 0. After release it refills past 0.05 within 10 frames.
        Assert.Equal(10, player.maxPlayerSpeed);
        Assert.Equal(0, button.filling.fillAmount, 2);
        Input.SetKey(KeyCode.LeftControl, false);
        Frames(1);
        Assert.Equal(10, player.maxPlayerSpeed);
        Frames(10);
        Assert.True(button.filling.fillAmount > 0.05f);

        button.OnPointerDown(new PointerEventData());
        Frames(1);
        // The on-screen button does the same: pressing raises the cap after one frame, and
        // releasing lowers it at once, with no frame stepped.
        Assert.Equal(15, player.maxPlayerSpeed);
        button.OnPointerUp(new PointerEventData());
        Assert.Equal(10, player.maxPlayerSpeed);
    }

    [Fact]
    public void TheCameraFollowsTheBallAndRisesAsItGrows()
    {
        Quiet(3);
        var cam = Camera.main.transform;
        Drag(new Vector2(0, 1));
        Seconds(1);
        LevelManager.touchPad.OnPointerUp(new PointerEventData());
        LevelManager.plyrCntrl.body.velocity = Vector3.zero;
        Seconds(2);
        // After a second of forward driving, the ball is stopped and the camera given 2 s to
        // settle. Its z must then end within 1 unit of the ball's.
        Assert.InRange(cam.position.z - LevelManager.player.transform.position.z, -1, 1);
        float height = cam.position.y;

        // Growing the ball by 1 must lift the camera more than 3 units within 2 s.
        LevelManager.plyrCntrl.EnlargePlayer(1);
        Seconds(2);
        Assert.True(cam.position.y > height + 3);
    }

    [Fact]
    public void AHardHitAtOverspeedLaunchesTheBlastAndShakesTheCamera()
    {
        Quiet(3);
        var cam = Camera.main.transform;
        // The camera is held still sideways, so only a shake moves it that way.
        LevelManager.camCntrl.camSlipNearSpeed = 0;
        // The player starts at x 19, rolling +x at 10 with overspeed forced on. Within 7 frames it
        // has rebounded to negative x speed and launched the blast.
        LevelManager.player.transform.position = new Vector3(19, 0.5f, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(10, 0, 0);
        PlayerControl.overSpeed = true;
        Frames(1);
        // The camera position is taken one frame in, so any later sideways change comes from the
        // shake.
        var before = cam.position;
        Frames(7);

        Assert.True(PlayerControl.blastLaunch);
        Assert.True(LevelManager.plyrCntrl.body.velocity.x < 0);
        Assert.NotEqual(before.x, cam.position.x);
    }

    // The player rolls at a given speed into an enemy standing 3 units to its right.
    static NpcAI RamInto(GameObject prefab, float speed)
    {
        var npc = Spawn(prefab, new Vector3(3, 0, 0));
        LevelManager.player.transform.position = new Vector3(0, 0.5f, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(speed, 0, 0);
        // Waits the time needed to cover 2.2 units at that speed, for example 0.275 s at speed 8
        // and 1.1 s at speed 2.
        Seconds(2.2f / speed);
        return npc;
    }

    /// <summary>
    /// Reads the hit number from the last HitCanvas found.
    /// </summary>
    static HitCanvas LastHit() => Object.FindObjectsOfType<HitCanvas>().Last();

    [Fact]
    public void RammingABubbleShrinksItByTheHit()
    {
        Quiet(3);
        var bubble = RamInto(LevelManager.lvl.bubblePrefab, 8);

        // At speed 8 the bubble drops from scale 1 to 0.6. The green hit text reads 400, the lost
        // 0.4 in thousandths, and a hit that does not kill scores nothing.
        Assert.Equal(0.6f, bubble.transform.localScale.x, 3);
        Assert.Equal("400", LastHit().text.text);
        Assert.Equal(Color.green.g, LastHit().text.color.g);
        Assert.Equal(0, LevelManager.score);
    }

    [Fact]
    public void RammingABubbleToDeathScoresAndGrowsThePlayer()
    {
        Quiet(3);
        var bubble = Spawn(LevelManager.lvl.bubblePrefab, new Vector3(3, 0, 0));
        // Starting at half size, the bubble dies from the same ram speed within 15 frames.
        bubble.transform.localScale = Vector3.one * 0.5f;
        LevelManager.plyrCntrl.body.velocity = new Vector3(8, 0, 0);
        Frames(15);

        Assert.False(bubble.gameObject.activeSelf);
        // One kill pays 125 score and 1 coin, grows the player to 1.02, updates the bubble
        // counters and leaves no wisp.
        Assert.Equal(125, LevelManager.score);
        Assert.Equal(1, LevelManager.coin);
        Assert.Equal(1.02f, LevelManager.player.transform.localScale.x, 4);
        Assert.Equal(0, LevelManager.bubbleCount);
        Assert.Equal(1, LevelManager.bubbleKillCount);
        Assert.Empty(Object.FindObjectsOfType<Wisp>());
    }

    [Fact]
    public void CriticalAndLifestealHitsShowTheirColour()
    {
        Quiet(3);
        LevelManager.plyrCntrl.criticalChance = 1;
        var bubble = RamInto(LevelManager.lvl.bubblePrefab, 2);
        // At speed 2 a certain critical takes the bubble to 0.8 and shows white text; alpha is
        // ignored in the colour check.
        Assert.Equal(0.8f, bubble.transform.localScale.x, 3);
        Assert.Equal(Color.white, LastHit().text.color with { a = 1 });

        LevelManager.plyrCntrl.criticalChance = 0;
        LevelManager.plyrCntrl.lifestealChance = 1;
        LevelManager.plyrCntrl.lifestealPercent = 0.5f;
        // The first bubble stands where the next one is placed, so it is switched off first.
        bubble.gameObject.SetActive(false);
        RamInto(LevelManager.lvl.bubblePrefab, 2);
        // With a certain lifesteal at 0.5, the ram grows the player to 1.05 and the hit text turns
        // cyan.
        Assert.Equal(1.05f, LevelManager.player.transform.localScale.x, 3);
        Assert.Equal(Color.cyan, LastHit().text.color with { a = 1 });
    }

    // A hunter standing 3 units to the left of the player rolls into it at a given speed.
    static NpcAI HunterHits(float speed)
    {
        var hunter = Spawn(LevelManager.lvl.redHntrPrefab, new Vector3(-3, 0, 0));
        LevelManager.player.transform.position = new Vector3(0, 0.5f, 0);
        hunter.body.velocity = new Vector3(speed, 0, 0);
        // Setting maxSpeed to the push keeps the hunter at that speed until it reaches the player.
        hunter.maxSpeed = speed;
        Seconds(2.2f / speed);
        return hunter;
    }

    [Fact]
    public void AHunterRammingThePlayerShrinksIt()
    {
        Quiet(3);
        var hunter = HunterHits(6);
        // The player's loss is the hunter's damage times its speed of 6. It shows as a red hit
        // number in thousandths, truncated by the int cast.
        float damage = hunter.damage * 6;

        Assert.Equal(1 - damage, LevelManager.player.transform.localScale.x, 4);
        Assert.Contains(Object.FindObjectsOfType<HitCanvas>(), h => h.text.text == ((int)(damage * 1000)).ToString() && h.text.color.r == 1);
    }

    [Fact]
    public void TheShieldDodgeAndInvulnerabilityStopAHuntersHit()
    {
        Menu();
        GameMaster.Shield = true;
        Quiet(3);
        // With a shield the hit leaves the player at scale 1 and costs shield HP instead.
        HunterHits(6);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Assert.True(PlayerControl.shieldHP < PlayerControl.maxShieldHP);

        GameMaster.Shield = false;
        // Quiet reloads level 3 between cases, so each guard is tested alone: shield off, then a
        // certain dodge, then invulnerability.
        Quiet(3);
        LevelManager.plyrCntrl.dodgeChance = 1;
        HunterHits(6);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Assert.Contains(Object.FindObjectsOfType<HitCanvas>(), h => h.text.text == "DODGE!");

        Quiet(3);
        PlayerControl.invulnerable = true;
        HunterHits(6);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        // Invulnerability blocks the hit with neither a red damage number nor a DODGE! text.
        Assert.DoesNotContain(Object.FindObjectsOfType<HitCanvas>(), h => h.text.text == "DODGE!" || h.text.color.r == 1);
    }

    /// <summary>
    /// Lists the active enemies of one type as NpcAI, so DestroyNpc can be called on each.
    /// </summary>
    static NpcAI[] Alive<T>() where T : NpcAI => Object.FindObjectsOfType<T>().Cast<NpcAI>().ToArray();

    [Fact]
    public void TimedWavesComeEveryIntervalAndKillWavesOnce()
    {
        var lvl = Level(5);
        lvl.maxRedHunters = lvl.maxShooters = lvl.maxSpikeHunters = lvl.maxBombers = lvl.maxHydra = 0;
        // Level 5's timed wave comes at 20 s and brings 2 hunters. The next comes 20 s later,
        // bringing the count to 4.
        Seconds(19.9f);
        Assert.Equal(0, LevelManager.redHunterCount);
        Seconds(0.2f);
        Assert.Equal(2, LevelManager.redHunterCount);
        Seconds(20);
        Assert.Equal(4, LevelManager.redHunterCount);

        lvl = Level(3);
        Frames(2);
        // Level 3 opens with 2 hunters and 4 minion entries. Killing those hunters lets exactly
        // one entry fire, adding one shooter that does not repeat in the next 10 frames.
        Assert.Equal(2, LevelManager.redHunterCount);
        Assert.Equal(4, lvl.minions.Count);
        foreach (var hunter in Alive<HunterAI>())
        {
            hunter.DestroyNpc(false, true);
        }
        Frames(2);
        Assert.Equal(1, LevelManager.shooterCount);
        Assert.Equal(3, lvl.minions.Count);
        Frames(10);
        Assert.Equal(1, LevelManager.shooterCount);
    }

    [Fact]
    public void EachKindSpawnsOnItsTimerUpToItsCap()
    {
        var lvl = Level(5);
        lvl.timedMinions.Clear();
        lvl.maxShooters = lvl.maxSpikeHunters = lvl.maxBombers = lvl.maxHydra = lvl.maxBubbles = lvl.maxBonus = 0;
        // The player stands still and takes no harm, so no hunter dies meanwhile.
        LevelManager.plyrCntrl.maxPlayerSpeed = 0;
        PlayerControl.invulnerable = true;
        // The hunter timer is 6 s. Spawns at 6, 12 and 18 s reach the cap of 3, and at 30.6 s the
        // count still holds at 3.
        Seconds(5.9f);
        Assert.Equal(0, LevelManager.redHunterCount);
        Seconds(0.2f);
        Assert.Equal(1, LevelManager.redHunterCount);
        Seconds(12.5f);
        Assert.Equal(3, LevelManager.redHunterCount);
        Seconds(12);
        Assert.Equal(3, LevelManager.redHunterCount);

        // A dead enemy's object comes back for the next spawn.
        var dead = Alive<HunterAI>()[0];
        dead.DestroyNpc(false, true);
        // Within 6.1 s the killed hunter's own object is reused: it is active again, and the pool
        // still holds 3.
        Seconds(6.1f);
        Assert.True(dead.gameObject.activeSelf);
        Assert.Equal(3, LevelManager.redHunterCount);
        Assert.Equal(3, lvl.allRedHunters.Count);
    }

    [Fact]
    public void TheLevelScalesWhatItSpawns()
    {
        var lvl = Quiet(3);
        var prefab = lvl.shtrPrefab.GetComponent<ShooterAI>();
        // Level 3 scales enemy damage by 0.76724, and the first spawned shooter's damage is the
        // prefab's times that.
        Assert.Equal(0.76724f, lvl.damageFactor, 4);
        var shooter = (ShooterAI)Spawn(lvl.shtrPrefab, Vector3.zero);
        Assert.Equal(prefab.damage * 0.76724f, shooter.damage, 5);

        lvl.npcLevel = 2;
        lvl.maxShooters = 2;
        // A second shooter slot with a zero timer spawns one more shooter on the next frame, made
        // at npcLevel 2.
        lvl.shooterSpawnTime = 0;
        Frames(1);
        var stronger = Alive<ShooterAI>().Single(s => s != shooter).GetComponent<ShooterAI>();
        // At level 2 the shoot rate halves, damage and score double, and bullets fly at 24.
        Assert.Equal(prefab.shootRate / 2, stronger.shootRate);
        Assert.Equal(prefab.damage * 0.76724f * 2, stronger.damage, 5);
        Assert.Equal(prefab.score * 2, stronger.score);
        Assert.Equal(24, stronger.launcher.bulletSpeed);
    }

    [Fact]
    public void ASurvivalLevelHardensEveryTenSeconds()
    {
        var lvl = Level(30);
        Frames(1);
        Assert.Equal(0, lvl.damageFactor);
        Seconds(10.1f);
        // Every 10 s the survival level 30 raises npcLevel to 1.01 and the wave level with it. The
        // hunter timer moves 3 percent of the way from 6 toward 0.2: 6 - 5.8 * 0.03 = 5.826.
        Assert.Equal(1.01f, lvl.npcLevel, 5);
        Assert.Equal(1.01f, lvl.timedMinions[0].level, 5);
        Assert.Equal(6 + (0.2f - 6) * 0.03f, lvl.redHntrSpawnTime, 4);
        Seconds(10);
        // After the second step npcLevel is 1.0199.
        Assert.Equal(1.0199f, lvl.npcLevel, 4);
        // The wave that came after a step is a little bigger, not shrunk.
        Assert.Contains(Alive<HunterAI>(), h => h.transform.localScale.x > 1);
        Assert.All(Alive<HunterAI>(), h => Assert.True(h.transform.localScale.x >= 1));
    }

    static GameObject EndPanel => LevelManager.canvas.gameEndPanel;

    static void PressEnd(string button) => Press(EndPanel.transform.Find(button));

    [Fact]
    public void AMinionLevelIsWonWhenNoEnemyAndNoWaveIsLeft()
    {
        var lvl = Level(3);
        Frames(2);
        // Emptying the minion list and killing the opening hunters leaves nothing to fight, which
        // counts as a win.
        lvl.minions.Clear();
        foreach (var hunter in Alive<HunterAI>())
        {
            hunter.DestroyNpc(false, true);
        }
        Frames(2);

        Assert.True(LevelManager.win);
        Assert.True(EndPanel.activeSelf);
        Assert.Equal("YOU WIN", LevelManager.canvas.gameText.text);
        Assert.Equal(Color.green, LevelManager.canvas.gameText.color);
        Assert.True(EndPanel.GetComponent<GameEndPanel>().giftMark.activeSelf);
        // The win pays 30 coins plus a thousandth of the score, and the panel text shows 30. Five
        // more frames must not pay again.
        float coins = 30 + LevelManager.score * 0.001f;
        Assert.Equal(coins, LevelManager.coin, 4);
        Assert.Equal("30", EndPanel.GetComponent<GameEndPanel>().coinText.text);
        // Winning level 3 unlocks entry 4 and sets the next scene to 4. Leaving for the menu moves
        // 30 coins into GameMaster and selects scene 4.
        Assert.True(GameMaster.levelLockStates[4]);
        Assert.Equal(4, GameMaster.nextSceneIndex);
        Frames(5);
        Assert.Equal(coins, LevelManager.coin, 4);

        PressEnd("MainMenu");
        Frames(2);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(30, GameMaster.coin);
        Assert.Equal(4, GameMaster.selectedSceneIndex);
    }

    [Fact]
    public void AWonLevelPaysNoGiftTheSecondTime()
    {
        Menu();
        // Level 6 is already unlocked, so winning level 5 by its timer stops time but pays no coin
        // and shows no gift mark.
        GameMaster.levelLockStates[6] = true;
        var lvl = Level(5);
        lvl.levelTimer = 1;
        Seconds(1.1f);
        Assert.True(LevelManager.win);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, LevelManager.coin);
        Assert.False(EndPanel.GetComponent<GameEndPanel>().giftMark.activeSelf);
    }

    [Fact]
    public void TheGameIsOverWhenTheBallIsUsedUpOrFallsOffTheArena()
    {
        Quiet(3);
        // The 10 coins held in the level must reach GameMaster once the end panel's MainMenu is
        // pressed.
        LevelManager.coin = 10;
        // Shrinking the ball by 0.9 uses it up. The game ends, the player is switched off, and the
        // panel shows red GAME OVER.
        LevelManager.plyrCntrl.DislargePlayer(0.9f, Vector3.right);
        Frames(2);
        Assert.True(LevelManager.gameOver);
        Assert.False(LevelManager.player.activeSelf);
        Assert.True(EndPanel.activeSelf);
        Assert.Equal("GAME OVER", LevelManager.canvas.gameText.text);
        Assert.Equal(Color.red, LevelManager.canvas.gameText.color);
        Frames(5);
        PressEnd("MainMenu");
        Frames(2);
        Assert.Equal(10, GameMaster.coin);

        Quiet(3);
        // Rolling at 10 toward -z from z -18 carries the ball off the arena within 1 s.
        LevelManager.player.transform.position = new Vector3(0, 0.5f, -18);
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, -10);
        Seconds(1);
        Assert.True(LevelManager.gameOver);
    }

    [Fact]
    public void TheEndPanelGoesOnRestartsOrLeavesWithAnAdAtMostEveryHundredFiftySeconds()
    {
        var lvl = Level(3);
        lvl.levelTimer = 0;
        // A timed level whose timer is already 0 ends within 2 frames, which brings up the end
        // panel.
        lvl.timedLevel = true;
        Frames(2);
        PressEnd("Continue");
        Frames(2);
        // Continue loads scene 4 and records the ad time just now.
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        var shown = GameMaster.afterLevelAdsTime;
        Assert.True((System.DateTime.UtcNow - shown).TotalSeconds < 5);

        LevelManager.lvl.levelTimer = 0;
        LevelManager.lvl.timedLevel = true;
        Frames(2);
        PressEnd("Restart");
        Frames(2);
        Assert.Equal(4, SceneManager.GetActiveScene().buildIndex);
        // Restart inside the 150 s window leaves the recorded ad time unchanged, shows no
        // interstitial and runs at normal time scale.
        Assert.Equal(shown, GameMaster.afterLevelAdsTime);
        Assert.False(GameMaster.isInterstitialAdShowing);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EscapePausesAndResumesAndQuitEndsTheLevel()
    {
        Quiet(3);
        var canvas = LevelManager.canvas;
        Input.SetKey(KeyCode.Escape, true);
        Frames(1);
        Assert.True(canvas.pausePanel.activeSelf && LevelManager.isPaused);
        Assert.Equal(0, Time.timeScale);
        Assert.False(canvas.touchpadPanel.activeSelf);
        // The key is released for one frame between presses, so the second press counts again and
        // unpauses.
        Input.SetKey(KeyCode.Escape, false);
        Frames(1);
        Input.SetKey(KeyCode.Escape, true);
        Frames(1);
        Assert.False(canvas.pausePanel.activeSelf || LevelManager.isPaused);
        Assert.True(canvas.touchpadPanel.activeSelf);

        Press(canvas.pauseButton);
        Press(canvas.pauseMenu.transform.Find("Options"));
        Assert.True(canvas.optionsMenu.activeSelf && !canvas.pauseMenu.activeSelf);
        canvas.musicToggle.isOn = false;
        SoundManager.instance.masterAudioMixer.GetFloat("musicVol", out float music);
        // Turning music off sets the mixer's musicVol to -80, and the sound slider writes its
        // value straight to soundVol.
        Assert.Equal(-80, music);
        canvas.soundSlider.value = -20;
        SoundManager.instance.masterAudioMixer.GetFloat("soundVol", out float sound);
        Assert.Equal(-20, sound);
        Press(canvas.optionsMenu.transform.Find("Back"));
        Assert.True(canvas.pauseMenu.activeSelf && !canvas.optionsMenu.activeSelf);

        // Quit from the pause menu ends the level as a game over, closing the pause panel and
        // opening the end panel.
        Press(canvas.pauseMenu.transform.Find("Quit"));
        Assert.True(LevelManager.gameOver);
        Assert.False(canvas.pausePanel.activeSelf);
        Assert.True(EndPanel.activeSelf);
    }

    [Fact]
    public void ASecondKillInAChainShowsTheComboAndTheScorePulses()
    {
        Quiet(3);
        var canvas = LevelManager.canvas;
        var first = Spawn(LevelManager.lvl.bubblePrefab, new Vector3(5, 0, 5));
        var second = Spawn(LevelManager.lvl.bubblePrefab, new Vector3(-5, 0, 5));
        first.DestroyNpc(false, true);
        Frames(1);
        // One kill only pulses the score text above size 30, with no combo yet.
        Assert.True(canvas.scoreText.fontSize > 30);
        Assert.False(canvas.comboPanel.activeSelf);
        second.DestroyNpc(false, true);
        Frames(1);

        Assert.True(canvas.comboPanel.activeSelf);
        Assert.Equal("2x  COMBO", canvas.comboFactorText.text);
        // The second kill in the chain shows a 2x combo worth 100. The total is 100 + 25 + 200 +
        // 25 = 350.
        Assert.Equal("+100", canvas.comboScoreText.text);
        Assert.Equal(100 + 25 + 200 + 25, LevelManager.score);
        // After 4 s the combo panel hides, the factor resets to 0 and the score text settles back
        // to size 30.
        Seconds(4);
        Assert.False(canvas.comboPanel.activeSelf);
        Assert.Equal(0, LevelManager.comboFactor);
        Assert.Equal(30, canvas.scoreText.fontSize, 1);
    }
}
