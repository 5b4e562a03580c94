using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : Game
{
    [Fact]
    public void ABubbleRunsFromANearPlayerAndAtItWhenAttacking()
    {
        var lvl = Quiet(3);
        var bubble = Spawn(lvl.bubblePrefab, new Vector3(3, 0, 0));
        bubble.escape = true;
        Frames(1);
        Assert.Equal(1 - 3 / 7f, bubble.forceAxis.x, 2);
        Seconds(1);
        Assert.True(bubble.transform.position.x > 3.5f);

        bubble.transform.position = new Vector3(10, 0.5f, 0);
        Frames(1);
        Assert.Equal(Vector3.zero, bubble.forceAxis);

        bubble.escape = false;
        bubble.attack = true;
        Frames(1);
        Assert.Equal(-1, bubble.forceAxis.x, 3);
    }

    [Fact]
    public void ABubbleOutsideTheArenaRadiusSteersAroundAndItsDeathIsCounted()
    {
        var lvl = Quiet(3);
        var bubble = Spawn(lvl.bubblePrefab, new Vector3(18, 0, 0));
        bubble.escape = true;
        Frames(2);
        Assert.True(bubble.dontGetCornered);
        var around = Vector3.ClampMagnitude(Quaternion.AngleAxis(-120, Vector3.up) * new Vector3(18, 0, 0), 1);
        Assert.Equal(0, Vector3.Angle(around, bubble.forceAxis), 0);

        Assert.Equal(1, LevelManager.bubbleCount);
        bubble.DestroyNpc(false, false);
        Assert.Equal(0, LevelManager.bubbleCount);
        Assert.Equal(0, LevelManager.bubbleKillCount);
        Spawn(lvl.bubblePrefab, Vector3.zero).DestroyNpc(false, true);
        Assert.Equal(1, LevelManager.bubbleKillCount);
    }

    [Fact]
    public void AHunterAttacksCloseAndBlocksAnIncomingPlayer()
    {
        var lvl = Quiet(3);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(3, 0, 0));
        hunter.attack = true;
        Frames(1);
        Assert.Equal(-1, hunter.forceAxis.x, 3);

        hunter.transform.position = new Vector3(10, 0.5f, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Frames(1);
        Assert.True(hunter.playerIncoming);
        Assert.Equal(-1, hunter.forceAxis.x, 3);

        // A red and a spiked kill are counted apart.
        hunter.DestroyNpc(false, true);
        Spawn(lvl.spkHntrPrefab, Vector3.zero).DestroyNpc(false, true);
        Frames(1);
        Assert.Equal(1, LevelManager.redKillCount);
        Assert.Equal(1, LevelManager.spikeKillCount);
        Assert.Equal(2, LevelManager.killCount);
    }

    [Fact]
    public void HuntersTakeTheCatchPointsTheCloserFirst()
    {
        var lvl = Quiet(3);
        var far = Spawn(lvl.redHntrPrefab, new Vector3(0, 0, 15));
        var near = Spawn(lvl.redHntrPrefab, new Vector3(0, 0, 10));
        var team = LevelManager.hunterTeam;
        far.attack = near.attack = far.getPosition = near.getPosition = true;
        LevelManager.player.transform.position = new Vector3(0, 0.5f, 0);
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Frames(2);

        Assert.Equal(LevelManager.player.transform.position + new Vector3(1.5f, 0, 0), team.playerCatchPoints[0]);
        Assert.Equal(LevelManager.player.transform.position + new Vector3(20, 0, 0), team.playerCatchPoints[7]);
        Assert.Same(near, team.hunters[0]);
        Assert.Same(far, team.hunters[1]);

        // More hunters than points: a slot is added each frame.
        lvl.timedMinions.Add(new LevelManager.Minion { redHunter = true, amount = 9 });
        Frames(1);
        lvl.timedMinions.Clear();
        Frames(1);
        Assert.Equal(9, team.playerCatchPoints.Count);
        Frames(1);
        Assert.Equal(10, team.playerCatchPoints.Count);
        Frames(3);
        Assert.Equal(11, team.playerCatchPoints.Count);
        Assert.Equal(11, team.hunters.Count);
    }

    [Fact]
    public void AShooterHaltsThenShootsThePlayerOrIsDodged()
    {
        var lvl = Quiet(3);
        var shooter = (ShooterAI)Spawn(lvl.shtrPrefab, new Vector3(6, 0, 0));
        shooter.wander = shooter.attack = true;
        Seconds(0.6f);
        Assert.NotEqual(Vector3.zero, shooter.body.velocity);
        Assert.True(Until(() => LevelManager.player.transform.localScale.x < 1, 5));
        Assert.Equal(Vector3.zero, shooter.body.velocity);
        Assert.Equal(1 - shooter.damage, LevelManager.player.transform.localScale.x, 4);

        LevelManager.plyrCntrl.dodgeChance = 1;
        Assert.True(Until(() => Object.FindObjectsOfType<HitCanvas>().Any(h => h.text.text == "DODGE!"), 8));
        Assert.Equal(1 - shooter.damage, LevelManager.player.transform.localScale.x, 4);
    }

    [Fact]
    public void AShooterAimsAheadOfAMovingPlayer()
    {
        var lvl = Quiet(3);
        var shooter = (ShooterAI)Spawn(lvl.shtrPrefab, new Vector3(6, 0, 0));
        shooter.wander = shooter.attack = true;
        var aim = shooter.transform.forward;
        LevelManager.plyrCntrl.maxPlayerSpeed = 2;
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, 2);
        Assert.True(Until(() => shooter.transform.forward != aim, 8));

        var player = LevelManager.player.transform.position - shooter.transform.position;
        Assert.Equal(0, Vector3.Angle(shooter.transform.forward, player + LevelManager.plyrCntrl.body.velocity), 0);
    }

    [Fact]
    public void ShootersBombersAndHuntersSpawnedDuringInvisibilityLeaveThePlayerAlone()
    {
        var lvl = Quiet(3);
        PlayerControl.invisible = true;
        lvl.timedMinions.Add(new LevelManager.Minion { shooter = true, amount = 1 });
        lvl.timedMinions.Add(new LevelManager.Minion { bomber = true, amount = 1 });
        lvl.timedMinions.Add(new LevelManager.Minion { redHunter = true, amount = 1 });
        lvl.timedMinions.Add(new LevelManager.Minion { bubble = true, amount = 1 });
        Frames(1);
        lvl.timedMinions.Clear();
        Assert.False(Object.FindObjectOfType<ShooterAI>().attack);
        Assert.False(Object.FindObjectOfType<BomberBall>().attack);
        Assert.False(Object.FindObjectOfType<HunterAI>().attack);
        Assert.True(Object.FindObjectOfType<HunterAI>().wander);
        Assert.False(Object.FindObjectOfType<BubbleAI>().escape);
    }
}
