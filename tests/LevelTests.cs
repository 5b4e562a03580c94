using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests : Game
{
    static void Drag(Vector2 direction)
    {
        var center = new Vector2(500, 500);
        LevelManager.touchPad.OnPointerDown(new PointerEventData { position = center });
        LevelManager.touchPad.OnDrag(new PointerEventData { position = center + direction * 100 });
    }

    [Fact]
    public void ALevelSetsUpThePlayerTheNameAndTheMission()
    {
        Level(3);
        Frames(1);
        var canvas = LevelManager.canvas;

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
        Assert.Equal(index == 5, LevelManager.canvas.timerText.gameObject.activeSelf);
    }

    [Fact]
    public void ALoadedElementPutsItsPartsOnThePlayerAndItsImageOnTheCanvas()
    {
        Menu();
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
            typeof(GameMaster).GetProperty(name).SetValue(null, true);
            Level(3);
            Frames(1);
            Assert.Contains(LevelManager.player.GetComponentsInChildren<MonoBehaviour>(), c => c.GetType() == part);
            Assert.Same(image(LevelManager.canvas), LevelManager.canvas.elementImage.sprite);
            typeof(GameMaster).GetProperty(name).SetValue(null, false);
        }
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
        Assert.Equal(10, velocity.magnitude, 3);
        Assert.Equal(0, Vector3.Angle(velocity, Vector3.right), 1);
        Assert.True(LevelManager.player.transform.position.x > 5);
        Assert.NotEqual(mesh, LevelManager.plyrCntrl.playerMesh.rotation);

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
        Assert.Equal(Vector3.forward, dragPad.InputDirection);
        // A drag past posStep moves the origin to the finger and keeps the last direction.
        dragPad.OnDrag(new PointerEventData { position = new Vector2(800, 560) });
        Assert.Equal(Vector3.forward, dragPad.InputDirection);

        var joystick = LevelManager.canvas.transform.Find("VirtualJoystick").GetComponent<VirtualJoystick>();
        joystick.gameObject.SetActive(true);
        Frames(1);
        joystick.OnPointerDown(new PointerEventData { position = new Vector2(75, 50) });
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

        Input.SetKey(KeyCode.LeftControl, true);
        Frames(1);
        Assert.Equal(15, player.maxPlayerSpeed);
        Assert.True(player.overspeedTrail.emitting && PlayerControl.overSpeed);
        Frames(100);
        Assert.Equal(10, player.maxPlayerSpeed);
        Assert.Equal(0, button.filling.fillAmount, 2);
        Input.SetKey(KeyCode.LeftControl, false);
        Frames(1);
        Assert.Equal(10, player.maxPlayerSpeed);
        Frames(10);
        Assert.True(button.filling.fillAmount > 0.05f);

        button.OnPointerDown(new PointerEventData());
        Frames(1);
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
        Assert.InRange(cam.position.z - LevelManager.player.transform.position.z, -1, 1);
        float height = cam.position.y;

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
        LevelManager.player.transform.position = new Vector3(19, 0.5f, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(10, 0, 0);
        PlayerControl.overSpeed = true;
        Frames(1);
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
        Seconds(2.2f / speed);
        return npc;
    }

    static HitCanvas LastHit() => Object.FindObjectsOfType<HitCanvas>().Last();

    [Fact]
    public void RammingABubbleShrinksItByTheHit()
    {
        Quiet(3);
        var bubble = RamInto(LevelManager.lvl.bubblePrefab, 8);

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
        bubble.transform.localScale = Vector3.one * 0.5f;
        LevelManager.plyrCntrl.body.velocity = new Vector3(8, 0, 0);
        Frames(15);

        Assert.False(bubble.gameObject.activeSelf);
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
        Assert.Equal(0.8f, bubble.transform.localScale.x, 3);
        Assert.Equal(Color.white, LastHit().text.color with { a = 1 });

        LevelManager.plyrCntrl.criticalChance = 0;
        LevelManager.plyrCntrl.lifestealChance = 1;
        LevelManager.plyrCntrl.lifestealPercent = 0.5f;
        bubble.gameObject.SetActive(false);
        RamInto(LevelManager.lvl.bubblePrefab, 2);
        Assert.Equal(1.05f, LevelManager.player.transform.localScale.x, 3);
        Assert.Equal(Color.cyan, LastHit().text.color with { a = 1 });
    }

    // A hunter standing 3 units to the left of the player rolls into it at a given speed.
    static NpcAI HunterHits(float speed)
    {
        var hunter = Spawn(LevelManager.lvl.redHntrPrefab, new Vector3(-3, 0, 0));
        LevelManager.player.transform.position = new Vector3(0, 0.5f, 0);
        hunter.body.velocity = new Vector3(speed, 0, 0);
        hunter.maxSpeed = speed;
        Seconds(2.2f / speed);
        return hunter;
    }

    [Fact]
    public void AHunterRammingThePlayerShrinksIt()
    {
        Quiet(3);
        var hunter = HunterHits(6);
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
        HunterHits(6);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Assert.True(PlayerControl.shieldHP < PlayerControl.maxShieldHP);

        GameMaster.Shield = false;
        Quiet(3);
        LevelManager.plyrCntrl.dodgeChance = 1;
        HunterHits(6);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Assert.Contains(Object.FindObjectsOfType<HitCanvas>(), h => h.text.text == "DODGE!");

        Quiet(3);
        PlayerControl.invulnerable = true;
        HunterHits(6);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Assert.DoesNotContain(Object.FindObjectsOfType<HitCanvas>(), h => h.text.text == "DODGE!" || h.text.color.r == 1);
    }
}
