using System.Linq;
using UnityEngine;
using Xunit;

public class AidTests : Game
{
    static GameObject Bonus(string name) => LevelManager.lvl.bonuss.Single(b => b.name == name);

    // The level drops the given bonus; once it has landed the player rolls into it.
    static BonusBehaviour Pickup(GameObject prefab)
    {
        var lvl = LevelManager.lvl;
        var all = lvl.bonuss;
        lvl.bonuss = new System.Collections.Generic.List<GameObject> { prefab };
        lvl.maxBonus = 1;
        lvl.bonusSpawnTime = 0;
        Frames(1);
        lvl.maxBonus = 0;
        lvl.bonuss = all;
        var bonus = Object.FindObjectsOfType<BonusBehaviour>().Last();
        Assert.True(Until(() => !bonus.falling, 3));
        bonus.wander = false;
        Frames(1);
        bonus.body.velocity = Vector3.zero;
        bonus.transform.position = LevelManager.player.transform.position + new Vector3(2, 0, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Assert.True(Until(() => !bonus, 1));
        LevelManager.plyrCntrl.body.velocity = Vector3.zero;
        return bonus;
    }

    static void Mission(string text)
    {
        Assert.Equal(text, LevelManager.canvas.missionText.text);
        Assert.True(LevelManager.canvas.missionPanel.activeSelf);
    }

    static GameObject Bar(int i) => LevelManager.canvas.bonusBars[i];

    [Fact]
    public void HealthGrowsThePlayer()
    {
        Quiet(3);
        Pickup(Bonus("HealthBonus"));
        Mission("HEALTH");
        Assert.Equal(1.3f, LevelManager.player.transform.localScale.x, 4);
        Assert.Equal(0, LevelManager.bonusCount);
    }

    [Fact]
    public void InvisibilityHidesThePlayerFromHuntersForItsBar()
    {
        var lvl = Quiet(3);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(8, 0, 8));
        hunter.attack = true;
        var mesh = LevelManager.plyrCntrl.playerMesh.GetComponent<Renderer>();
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
        LevelManager.plyrCntrl.DislargePlayer(0.5f, Vector3.right);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Seconds(5);
        Pickup(Bonus("InvulnerabilityBonus"));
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
        Object.Instantiate(GameMaster.instance.perks.Single(p => p.name == "BonusBoy"), LevelManager.player.transform);
        Frames(1);
        Pickup(Bonus("InvulnerabilityBonus"));
        Assert.Equal(15, CanvasScript.barDurations[0]);
    }
}
