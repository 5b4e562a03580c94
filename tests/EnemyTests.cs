/*
 * Checks enemy behaviour by placing enemies by hand or through the level's spawn lists, then
 * reading their steering vector forceAxis, their velocity and LevelManager's counters. Bubbles,
 * hunters, shooters, bombers with their pooled bombs, hydras and self-cloning bubbles each get
 * their own facts. Level spawns are triggered by adding a Minion to timedMinions for one frame and
 * then clearing the list, so exactly one wave appears. DestroyNpc's second argument decides
 * whether a death counts as a kill. The last facts cover falling in, landing and the object pools
 * that hand effects and wisps out again.
 */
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
        // At 3 units an escaping bubble pushes away with strength 1 − 3/7 ≈ 0.571, so the push
        // shrinks linearly to 0 at 7 units. At 10 units forceAxis is zero.
        Assert.Equal(1 - 3 / 7f, bubble.forceAxis.x, 2);
        Seconds(1);
        Assert.True(bubble.transform.position.x > 3.5f);

        bubble.transform.position = new Vector3(10, 0.5f, 0);
        Frames(1);
        Assert.Equal(Vector3.zero, bubble.forceAxis);

        bubble.escape = false;
        bubble.attack = true;
        Frames(1);
        // When attacking, the bubble heads straight at the player at the origin, so x is −1.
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
        // Beyond the arena radius, an escaping bubble steers along its position rotated −120
        // degrees about up, with its length clamped to 1. The angle is compared at integer
        // precision.
        var around = Vector3.ClampMagnitude(Quaternion.AngleAxis(-120, Vector3.up) * new Vector3(18, 0, 0), 1);
        Assert.Equal(0, Vector3.Angle(around, bubble.forceAxis), 0);

        Assert.Equal(1, LevelManager.bubbleCount);
        // With false as the second argument the bubble leaves bubbleCount without counting as a
        // kill. With true, bubbleKillCount rises.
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
        // A player rolling at the hunter sets playerIncoming, and the hunter still pushes toward
        // the player, along −x.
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

        // Catch point 0 lies 1.5 units and point 7 lies 20 units along +x from the player. The
        // nearer hunter takes slot 0.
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
        // The added slots follow the player too.
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, 5);
        Frames(1);
        // Once the player turns to +z, the added slots 9 and 10 equal points 0 and 1.
        Assert.Equal(team.playerCatchPoints[0], team.playerCatchPoints[9]);
        Assert.Equal(team.playerCatchPoints[1], team.playerCatchPoints[10]);
    }

    [Fact]
    public void AShooterHaltsThenShootsThePlayerOrIsDodged()
    {
        var lvl = Quiet(3);
        var shooter = (ShooterAI)Spawn(lvl.shtrPrefab, new Vector3(6, 0, 0));
        shooter.wander = shooter.attack = true;
        // For the first 0.6 seconds the shooter keeps moving. It is standing still when its shot
        // lands, and the player loses exactly its damage.
        Seconds(0.6f);
        Assert.NotEqual(Vector3.zero, shooter.body.velocity);
        Assert.True(Until(() => LevelManager.player.transform.localScale.x < 1, 5));
        Assert.Equal(Vector3.zero, shooter.body.velocity);
        Assert.Equal(1 - shooter.damage, LevelManager.player.transform.localScale.x, 4);
        // The next shot, fired at the smaller player's height, hits too.
        Assert.True(Until(() => LevelManager.player.transform.localScale.x < 1 - shooter.damage, 2.5f));
        float hurt = LevelManager.player.transform.localScale.x;

        // With a dodge chance of 1 the next shot only shows a "DODGE!" hit text and leaves the
        // scale unchanged.
        LevelManager.plyrCntrl.dodgeChance = 1;
        Assert.True(Until(() => Object.FindObjectsOfType<HitCanvas>().Any(h => h.text.text == "DODGE!"), 8));
        Assert.Equal(hurt, LevelManager.player.transform.localScale.x);
    }

    [Fact]
    public void AShooterAimsAheadOfAMovingPlayer()
    {
        var lvl = Quiet(3);
        var shooter = (ShooterAI)Spawn(lvl.shtrPrefab, new Vector3(6, 0, 0));
        shooter.wander = shooter.attack = true;
        var aim = shooter.transform.forward;
        // The player is capped at 2 and moving at 2 along +z, so its velocity stays fixed while
        // the shooter turns.
        LevelManager.plyrCntrl.maxPlayerSpeed = 2;
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, 2);
        Assert.True(Until(() => shooter.transform.forward != aim, 8));

        var player = LevelManager.player.transform.position - shooter.transform.position;
        // The aim equals the offset to the player plus one second of the player's velocity.
        Assert.Equal(0, Vector3.Angle(shooter.transform.forward, player + LevelManager.plyrCntrl.body.velocity), 0);
    }

    [Fact]
    public void ShootersBombersAndHuntersSpawnedDuringInvisibilityLeaveThePlayerAlone()
    {
        var lvl = Quiet(3);
        // Minions spawned while the player is invisible start passive: shooter, bomber and hunter
        // do not attack, the hunter wanders, and the bubble does not flee.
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

    static BomberBall Bomber(Vector3 place)
    {
        var bomber = (BomberBall)Spawn(LevelManager.lvl.bomberPrefab, place);
        bomber.wander = bomber.attack = true;
        return bomber;
    }

    /// <summary>
    /// Returns null when no bomb object exists.
    /// </summary>
    static BomberBomb ActiveBomb() => Object.FindObjectsOfType<BomberBomb>().FirstOrDefault();

    // Waits for the bomb to ignite by the player, then holds it still at a distance.
    static BomberBomb IgniteAt(float distance)
    {
        // Waits up to 10 seconds for a bomb within 3 units of the player, then turns off its chase
        // and power and parks it at the given distance along +x.
        Assert.True(Until(() => ActiveBomb() is BomberBomb b && b.distanceToPlayer > 0 && b.distanceToPlayer <= 3, 10));
        var bomb = ActiveBomb();
        bomb.attack = false;
        bomb.power = 0;
        bomb.body.velocity = Vector3.zero;
        bomb.transform.position = LevelManager.player.transform.position + new Vector3(distance, 0, 0);
        return bomb;
    }

    [Fact]
    public void ABomberDropsABombThatChasesIgnitesFlashingFasterAndExplodes()
    {
        Quiet(3);
        var bomber = Bomber(new Vector3(8, 0, 0));
        Assert.True(Until(() => ActiveBomb() != null, 6));
        Assert.Equal(Vector3.zero, bomber.body.velocity);
        Assert.Equal(bomber.damage, ActiveBomb().dmg);
        Frames(5);
        // A positive dot product with the direction to the origin shows the new bomb moving toward
        // the player.
        Assert.True(Vector3.Dot(ActiveBomb().body.velocity, -ActiveBomb().transform.position) > 0);

        var bomb = IgniteAt(2);
        int[] flashes = new int[2];
        bool red = false;
        // Over 145 frames, those before frame 73 fall in the first half and the rest in the
        // second. Each switch to red counts as one flash, so a faster flash gives the second half
        // the larger count.
        for (int frame = 0; frame < 145; frame++)
        {
            Frames(1);
            bool now = bomb.rndrr.material.color.Equals(Color.red);
            flashes[frame / 73] += now && !red ? 1 : 0;
            red = now;
        }
        Assert.True(flashes[1] > flashes[0]);
        Assert.True(Until(() => LevelManager.player.transform.localScale.x < 1, 0.5f));
        // At a distance of 2 the explosion takes the bomber's full damage. The bomb's renderer and
        // collider turn off, and within 2 seconds it is back in the pool.
        Assert.Equal(1 - bomber.damage, LevelManager.player.transform.localScale.x, 4);
        Assert.False(bomb.rndrr.enabled || bomb.mainCol.enabled);

        Assert.True(Until(() => !bomb.gameObject.activeSelf, 2));
        Assert.Contains(bomb.gameObject, ObjectPooler.bombQueue.queue);

        // Dropped again from the pool, the same bomb chases again (once no longer held still).
        bomb.attack = true;
        Assert.True(Until(() => ActiveBomb() == bomb, 6));
        Frames(5);
        Assert.True(Vector3.Dot(bomb.body.velocity, LevelManager.player.transform.position - bomb.transform.position) > 0);
    }

    [Fact]
    public void ABomberDropsNothingWhileItsRayIsBlockedAndNoMoreThanEveryBombRate()
    {
        var lvl = Quiet(3);
        var wall = Spawn(lvl.bubblePrefab, new Vector3(4, 0, 0));
        var bomber = Bomber(new Vector3(8, 0, 0));
        for (int frame = 0; frame < 300; frame++)
        {
            // Each frame the blocking bubble is placed halfway between the bomber and the origin
            // and raised 0.5, keeping the bomber's ray blocked for all 300 frames.
            wall.transform.position = bomber.transform.position * 0.5f + new Vector3(0, 0.5f, 0);
            Frames(1);
        }
        Assert.Null(ActiveBomb());

        wall.gameObject.SetActive(false);
        Assert.True(Until(() => ActiveBomb() != null, 4));
        var first = ActiveBomb();
        // Hiding the first bomb frees the field, yet no new bomb appears within 3.5 seconds.
        first.gameObject.SetActive(false);
        Seconds(3.5f);
        Assert.Null(ActiveBomb());
    }

    [Theory]
    [InlineData(4, 0.5f)]
    [InlineData(6, 0)]
    public void ABombHurtsLessFartherOut(float distance, float share)
    {
        Quiet(3);
        var bomber = Bomber(new Vector3(8, 0, 0));
        IgniteAt(distance);
        // Disabling the bomber means only the parked bomb can hurt the player in the 3.2 seconds
        // that follow.
        bomber.gameObject.SetActive(false);
        Seconds(3.2f);

        // At 4 units half the damage lands and at 6 units none does, checked to 2 decimals.
        Assert.Equal(1 - bomber.damage * share, LevelManager.player.transform.localScale.x, 2);
    }

    [Fact]
    public void AHydraSplitsIntoSmallerFasterPairsUntilItIsTooSmall()
    {
        // Quiet(13) is used here in place of the 3 used elsewhere.
        var lvl = Quiet(13);
        var hydra = Spawn(lvl.hydraPrefab, new Vector3(5, 0, 5));
        float speed = hydra.maxSpeed, resistance = hydra.resistance;
        Assert.Equal(1, LevelManager.hydraCount);

        // Rams shrink a head until it passes its minScale and splits, or at 0.3 dies; none shrinks
        // to zero.
        void Ram(NpcAI head)
        {
            while (!head.Dislarge(0.05f, false, true))
            {
                Assert.True(head.transform.localScale.x > 0);
            }
        }
        // The hydra starts at 1.5 and each split takes 0.4 off the scale: 1.5, 1.1, 0.7, 0.3.
        Ram(hydra);
        var pair = Object.FindObjectsOfType<HydraBall>();
        Assert.Equal(2, pair.Length);
        Assert.Equal(2, LevelManager.hydraCount);
        Assert.All(pair, h => Assert.Equal(1.1f, h.transform.localScale.x, 4));
        // Each split gives the clones +1 speed and 0.2 less resistance. The score gains twice the
        // hydra's score plus 25.
        Assert.All(pair, h => Assert.Equal(speed + 1, h.npc.maxSpeed));
        Assert.All(pair, h => Assert.Equal(resistance - 0.2f, h.npc.resistance, 4));
        Assert.Equal(2 * hydra.score + 25, LevelManager.score);

        // Each ram down of the newest clone splits it again, until one of scale 0.3 dies.
        foreach (var (scale, count) in new[] { (0.7f, 3), (0.3f, 4) })
        {
            // Only the newest clone is rammed each round, so the count grows by one per split: 3
            // at scale 0.7 and 4 at scale 0.3.
            Ram(Object.FindObjectsOfType<HydraBall>().Last().npc);
            Assert.Equal(count, LevelManager.hydraCount);
            Assert.Equal(scale, Object.FindObjectsOfType<HydraBall>().Last().transform.localScale.x, 4);
        }
        var last = Object.FindObjectsOfType<HydraBall>().Last();
        Ram(last.npc);
        Assert.Equal(3, LevelManager.hydraCount);
        Assert.False(last.gameObject.activeSelf);
        Assert.Equal(3, Object.FindObjectsOfType<HydraBall>().Length);
        // Each remaining head keeps its own indicator icon.
        Assert.Distinct(Object.FindObjectsOfType<HydraBall>().Select(h => h.GetComponent<TargetIndicator>().m_icon));

        // Once every head is gone, the level sends the first ball again whole, and it splits as
        // before.
        while (LevelManager.hydraCount > 0)
        {
            Ram(Object.FindObjectsOfType<HydraBall>().First().npc);
        }
        // The level's next hydra is the same pooled object, reset to scale 1.5, minScale 1.3 and
        // its first speed and resistance.
        Assert.Same(hydra, Spawn(lvl.hydraPrefab, new Vector3(5, 0, 5)));
        Assert.Equal((1.5f, 1.3f, speed, resistance), (hydra.transform.localScale.x, hydra.minScale, hydra.maxSpeed, hydra.resistance));
        Ram(hydra);
        Assert.Equal(2, LevelManager.hydraCount);
        Assert.All(Object.FindObjectsOfType<HydraBall>(), h => Assert.Equal(1.1f, h.transform.localScale.x, 4));
    }

    [Fact]
    public void SceneBubblesCloneThemselvesWhileTheCountIsWithinTheCap()
    {
        // Level(3) keeps the scene bubbles. Clearing the minions, raising the spawn delay and the
        // bonus cap of 0 leave cloning as the only source of new bubbles, capped at 3.
        var lvl = Level(3);
        lvl.minions.Clear();
        lvl.minionLevel = false;
        lvl.maxBubbles = 3;
        lvl.bubbleSpawnTime = 1000;
        lvl.maxBonus = 0;
        Seconds(4.9f);
        Assert.Equal(2, Object.FindObjectsOfType<CloneBubble>().Length);

        // A killed bubble comes back from the pool falling in and clones on the way down.
        var bubble = lvl.allBubbles[1];
        bubble.DestroyNpc(false, false);
        lvl.bubbleSpawnTime = 0;
        Frames(1);
        lvl.bubbleSpawnTime = 1000;
        Assert.True(bubble.falling);
        Seconds(5.2f);
        Assert.Equal(4, Object.FindObjectsOfType<CloneBubble>().Length);
        // After 5.2 seconds there are 4 clone bubbles, all resting at a height of 0.5. The count
        // then stays at 4 for the next 20 seconds.
        Assert.All(Object.FindObjectsOfType<CloneBubble>(), b => Assert.Equal(0.5f, b.transform.position.y, 2));
        Assert.Equal(4, LevelManager.bubbleCount);
        Seconds(20);
        Assert.Equal(4, LevelManager.bubbleCount);

        // Under a high cap, a bubble clones three times at most.
        lvl.maxBubbles = 100;
        var old = Object.FindObjectsOfType<CloneBubble>();
        Assert.True(Until(() => Object.FindObjectsOfType<CloneBubble>().Length > old.Length, 11));
        var bubbler = Object.FindObjectsOfType<CloneBubble>().Except(old).First();
        int clones = 0;
        // Every other new clone bubble is hidden as soon as it appears, so within 2250 frames only
        // the tracked bubble can clone. Clones that are not in the old set are counted.
        for (int i = 0; i < 2250; i++)
        {
            Frames(1);
            foreach (var other in Object.FindObjectsOfType<CloneBubble>().Where(b => b != bubbler))
            {
                other.gameObject.SetActive(false);
                clones += old.Contains(other) ? 0 : 1;
            }
        }
        Assert.Equal(3, clones);
    }

    [Fact]
    public void AnEnemyFallsInLandsAndActs()
    {
        var lvl = Quiet(3);
        // One frame with the Minion added spawns exactly one hunter.
        lvl.timedMinions.Add(new LevelManager.Minion { redHunter = true, amount = 1 });
        Frames(1);
        lvl.timedMinions.Clear();
        var hunter = Object.FindObjectOfType<HunterAI>();
        var fall = hunter.GetComponentInChildren<FallDownEffect>();
        // A falling hunter starts above a height of 17 with gravity on and no steering. Its fall
        // effect starts within a second.
        Assert.True(hunter.falling && hunter.body.useGravity);
        Assert.True(hunter.transform.position.y > 17);
        Assert.Equal(Vector3.zero, hunter.forceAxis);
        Assert.False(fall.particleSys.isPlaying);
        Seconds(1);
        Assert.True(fall.particleSys.isPlaying);

        Assert.True(Until(() => !hunter.falling, 2));
        Frames(1);
        // After landing it sits at a height of 0.5 with gravity off, its fall effect hidden and
        // steering active.
        Assert.Equal(0.5f, hunter.transform.position.y);
        Assert.False(hunter.body.useGravity || fall.gameObject.activeSelf);
        Assert.NotEqual(Vector3.zero, hunter.forceAxis);

        // A bonus drops in with the same pooled effect and is picked up; the next ball still falls.
        lvl.maxBonus = 1;
        lvl.bonusSpawnTime = 0;
        Frames(1);
        lvl.maxBonus = 0;
        var bonus = Object.FindObjectOfType<BonusBehaviour>();
        Assert.True(Until(() => !bonus.falling, 3));
        bonus.DestroyNpc(false, false);
        Frames(1);
        lvl.timedMinions.Add(new LevelManager.Minion { redHunter = true, amount = 1 });
        Frames(1);
        lvl.timedMinions.Clear();
        var next = Object.FindObjectsOfType<HunterAI>().Single(h => h != hunter);
        Assert.True(next.falling && next.transform.position.y > 17);
    }

    [Fact]
    public void PooledEffectsHideInTimeAndAreHandedOutAgain()
    {
        Quiet(3);
        var hit = ObjectPooler.AskQueue(ObjectPooler.glowQueue, Vector3.zero);
        // While the game is paused the glow effect stays visible for 2 seconds. It hides about 1
        // second after resuming, and the pool hands out the same object again.
        LevelManager.PauseGame();
        Seconds(2);
        Assert.True(hit.activeSelf);
        LevelManager.ResumeGame();
        Seconds(1.1f);
        Assert.False(hit.activeSelf);
        Assert.Same(hit, ObjectPooler.AskQueue(ObjectPooler.glowQueue, Vector3.one));
        Assert.True(hit.activeSelf);

        // The limited wisp queue holds 20, so 21 requests yield 20 distinct wisps, and the 21st
        // reuses the first.
        var wisps = Enumerable.Range(0, 21).Select(i => ObjectPooler.AskLimitedQueue(ObjectPooler.wispQueue, Vector3.zero)).ToArray();
        Assert.Equal(20, wisps.Distinct().Count());
        Assert.Same(wisps[0], wisps[20]);
    }
}
