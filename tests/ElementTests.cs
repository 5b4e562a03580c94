/*
 * Checks the elemental powers bought through GameMaster: spark charge, lightning chain, cold nova
 * and blast, fire trail and blast, magic orbs, spikes and the shield. Each fact builds a quiet
 * level with the element owned, places enemies by hand and measures damage as a drop in
 * localScale. Most of these drops are written as 1 − d × 0.9 for the element's damage d. Gained
 * blast charge is read from PlayerControl, and a blast is fired by holding LeftShift for one frame
 * once the charge is set to 5. Timed effects are checked at waits just before and just after their
 * expected end.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ElementTests : Game
{
    // A quiet level with the element bought and loaded as the store leaves it.
    static LevelManager With(string element)
    {
        Menu();
        GameMaster.tutorialsChecked[2] = true;
        // GetProperty returns null for a name with no matching property, so a misspelt element
        // throws here. SetValue with a null target requires the property to be static.
        typeof(GameMaster).GetProperty(element).SetValue(null, true);
        return Quiet(3);
    }

    static void Blast()
    {
        // The key is held for exactly one frame, so one blast is triggered per call.
        Input.SetKey(KeyCode.LeftShift, true);
        Frames(1);
        Input.SetKey(KeyCode.LeftShift, false);
    }

    [Fact]
    public void AnEnemyInTheSparkAuraIsChargedUntilItIsHitAndDrainsOutside()
    {
        Menu();
        GameMaster.tutorialsChecked[2] = GameMaster.Electric = true;
        // ElectroDamageUpgrade raises the drain from the aura.
        GameMaster.ElectroDamageUpgrade = 0.05f;
        var lvl = Quiet(3);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(3, 0, 0));
        Frames(1);
        var charge = hunter.GetComponent<ElectroCharge>();
        Assert.True(charge.triggered);
        Seconds(2.1f);
        // After 2.1 seconds in the aura the enemy's charge reads 40 and the player has gained 2
        // blast charge. Three seconds later the enemy has shrunk to 1 − 0.15 × 0.9 = 0.865.
        Assert.Equal(40, charge.temp);
        Assert.Equal(2, LevelManager.plyrCntrl.blastCharge, 0);
        Seconds(3);
        Assert.Equal(1 - 0.15f * 0.9f, hunter.transform.localScale.x, 4);

        // At 12 units the enemy is outside the aura, and its charge drains to 0 within a second.
        hunter.transform.position = new Vector3(12, 0.5f, 0);
        Seconds(1);
        Assert.False(charge.triggered);
        Assert.Equal(0, charge.temp);
    }

    [Fact]
    public void TheLightningBlastChainsFromEnemyToEnemy()
    {
        var lvl = With("Electric");
        // The bubbles are 3.5 units apart along +z, so the blast must jump from one enemy to the
        // next to reach the far ones.
        var bubbles = new[] { 6, 9.5f, 13 }.Select(x => Spawn(lvl.bubblePrefab, new Vector3(0, 0, x))).ToArray();
        var blast = LevelManager.player.GetComponentInChildren<LightningBlast>();
        float before = bubbles.Sum(b => b.transform.localScale.x);
        LevelManager.plyrCntrl.blastCharge = 5;
        Blast();
        Assert.Equal(0, LevelManager.plyrCntrl.blastCharge);
        Assert.True(blast.coll.enabled);
        Seconds(2.5f);

        // A total loss of 0.6 means each of the three bubbles lost 0.2, so the chain reached all
        // of them. Firing costs all 5 charge.
        Assert.Equal(3 * 0.2f, before - bubbles.Sum(b => b.transform.localScale.x), 3);
        Assert.False(blast.coll.enabled);
        // After the chain the collider is off and the blast object is back at the player.
        Assert.Equal(LevelManager.player.transform.position, blast.transform.position);
    }

    [Fact]
    public void TheColdNovaSlowsDamagesAndFreezesThenThaws()
    {
        var lvl = With("Cold");
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(4, 0, 0));
        float speed = hunter.maxSpeed, power = hunter.power;
        // The hunter is 4 units away, and the nova radius reaches between 3.4 and 6 while it
        // freezes.
        Assert.True(Until(() => hunter.frozen, 4));
        var nova = LevelManager.player.GetComponentInChildren<ColdNova>();
        Assert.InRange(nova.novaTrigger.radius, 3.4f, 6);
        // Frozen enemies keep 0.7 of their speed and power and shrink by 0.05 × 0.9 = 0.045. Each
        // nova hit gives the player 1 blast charge.
        Assert.Equal(speed * 0.7f, hunter.maxSpeed, 4);
        Assert.Equal(power * 0.7f, hunter.power, 4);
        Assert.Equal(1 - 0.05f * 0.9f, hunter.transform.localScale.x, 4);
        Assert.Equal(1, LevelManager.plyrCntrl.blastCharge);
        Seconds(1);
        // One second later the nova has shrunk back to radius 0, and 1.2 seconds after that the
        // hunter thaws and regains its full speed.
        Assert.Equal(0, nova.novaTrigger.radius);

        Seconds(1.2f);
        Assert.False(hunter.frozen);
        Assert.Equal(speed, hunter.maxSpeed);
    }

    [Fact]
    public void TheColdBlastRingReachesFartherEnemies()
    {
        var lvl = With("Cold");
        // At 10 units the hunter is beyond the nova's reach of up to 6, so only the expanding
        // blast ring can hit it.
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(10, 0, 0));
        var blast = LevelManager.player.GetComponentInChildren<ColdBlast>();
        LevelManager.plyrCntrl.blastCharge = 5;
        Blast();
        Seconds(0.5f);
        // The radius is compared at integer precision, near 6.5 at 0.5 seconds. The ring reaches
        // the hunter by 0.9 seconds and is gone at 1.1 seconds.
        Assert.Equal(6.5f, blast.blastTrigger.radius, 0);
        Seconds(0.4f);
        Assert.True(hunter.frozen);
        Assert.Equal(1 - 0.2f * 0.9f, hunter.transform.localScale.x, 4);
        Seconds(0.2f);
        Assert.Equal(0, blast.blastTrigger.radius);
    }

    // The player rolls along +x; the enemy is then put on the trail it left.
    static NpcAI OnTheTrail(LevelManager lvl)
    {
        // The hunter is parked away from the path and then dropped at x = 2 after a second of
        // rolling, where the player has already passed.
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(-10, 0, 10));
        LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
        Seconds(1);
        hunter.transform.position = new Vector3(2, 0.5f, 0);
        Frames(2);
        return hunter;
    }

    [Fact]
    public void TheFireTrailSetsEnemiesBurningAndTheyBurnTheOthersTheyTouch()
    {
        var lvl = With("Fire");
        var other = Spawn(lvl.redHntrPrefab, new Vector3(8, 0, -8));
        var hunter = OnTheTrail(lvl);
        var burning = hunter.GetComponentInChildren<Burning>();
        Assert.NotNull(burning);
        Assert.Equal(1, LevelManager.plyrCntrl.blastCharge);
        // The first trail tick takes 0.02 × 0.9 = 0.018, and a second tick 1.1 seconds later
        // brings the total to 0.036.
        Assert.Equal(1 - 0.02f * 0.9f, hunter.transform.localScale.x, 4);
        Seconds(1.1f);
        Assert.Equal(1 - 2 * 0.02f * 0.9f, hunter.transform.localScale.x, 4);

        // Putting the other enemy 1.05 units away lets the two touch, so the fire spreads to it.
        other.transform.position = hunter.transform.position + new Vector3(0, 0, 1.05f);
        Frames(2);
        Assert.NotNull(other.GetComponentInChildren<Burning>());
        other.transform.position = new Vector3(-10, 0.5f, -10);
        // After the other enemy is moved away, the first enemy's burning effect turns itself off
        // within 3.5 seconds.
        Assert.True(Until(() => !burning.gameObject.activeSelf, 3.5f));
    }

    [Fact]
    public void TheFireBlastHitsEveryEnemyInRangeOnceAndLavaScalesIt()
    {
        var lvl = With("Fire");
        var near = Spawn(lvl.redHntrPrefab, new Vector3(4, 0, 0));
        var far = Spawn(lvl.redHntrPrefab, new Vector3(-9, 0, 0));
        var small = Spawn(lvl.bubblePrefab, new Vector3(0, 0, -4));
        small.transform.localScale = Vector3.one * 0.5f;
        // Lava multiplies the fire blast by 1.5, so the near hunter loses 0.2 × 1.5 × 0.9 = 0.27.
        Give("Lava");
        LevelManager.plyrCntrl.blastCharge = 5;
        Blast();
        Frames(3);

        // A kill by an element leaves a wisp instead of the 25 points.
        Assert.False(small.gameObject.activeSelf);
        Assert.Single(Object.FindObjectsOfType<Wisp>());
        // The score rises only by the bubble's own score.
        Assert.Equal(small.score, LevelManager.score);

        Assert.Equal(1 - 0.2f * 1.5f * 0.9f, near.transform.localScale.x, 4);
        Assert.True(near.body.velocity.x > 0);
        // The hunter at 9 units is out of range and keeps its full scale, and the blast trigger is
        // off again within 3 frames.
        Assert.Equal(1, far.transform.localScale.x);
        Assert.False(LevelManager.player.GetComponentInChildren<FireBlast>().blastTrigger.enabled);
    }

    [Fact]
    public void SpreadingFireSwapsTheBurningEffect()
    {
        var lvl = With("Fire");
        Give("SpreadingFire");
        Frames(1);
        var hunter = OnTheTrail(lvl);
        // With SpreadingFire the burn damage is 0.03, against the 0.02 per tick seen on the plain
        // trail.
        Assert.Equal(0.03f, hunter.GetComponentInChildren<Burning>().damage);
    }

    [Fact]
    public void MagicOrbsCircleThePlayerHitEnemiesAndTheBlastSpiralsOut()
    {
        var lvl = With("MagicOrbs");
        var orbs = LevelManager.player.GetComponentsInChildren<MagicOrbTrigger>();
        Assert.Equal(3, orbs.Length);
        // The three orbs circle at a radius of 6, so a hunter placed 6 units away on +z is in
        // their path.
        Assert.All(orbs, o => Assert.Equal(6, (o.transform.position - LevelManager.player.transform.position).magnitude, 3));

        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(0, 0, 6));
        Assert.True(Until(() => hunter.transform.localScale.x < 1, 2));
        // An orb hit takes 0.1 × 0.5 × 0.9 = 0.045 and gives 1 blast charge.
        Assert.Equal(1 - 0.1f * 0.5f * 0.9f, hunter.transform.localScale.x, 4);
        Assert.Equal(1, LevelManager.plyrCntrl.blastCharge);

        LevelManager.plyrCntrl.blastCharge = 5;
        Blast();
        // The blast adds one orb beyond the three circling ones, found by excluding the orbs seen
        // before.
        var blastOrb = Object.FindObjectsOfType<MagicOrbTrigger>().Except(orbs).Single();
        Assert.Equal(1, blastOrb.transform.localScale.x);
        float Out() => (blastOrb.transform.position - LevelManager.player.transform.position).magnitude;
        Seconds(1);
        float first = Out();
        Seconds(1.5f);
        // The blast orb's distance from the player grows by more than 0.5 between 1 and 2.5
        // seconds, and the orb is destroyed by 3.1 seconds.
        Assert.True(Out() > first + 0.5f);
        Seconds(0.6f);
        Assert.False(blastOrb);
    }

    [Fact]
    public void SpikesHurtWhatThePlayerBrushesOnceAWindowAndTheSawCutsEvenBombs()
    {
        var lvl = With("Spikes");
        Assert.True(PlayerControl.spiked);
        // The hunter sits 0.95 off the player's +z path, so rolling along +z only brushes it with
        // the spikes.
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(0.95f, 0, 2));
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, 5);
        Seconds(0.4f);
        Assert.Equal(1, LevelManager.plyrCntrl.blastCharge);
        // One brush takes 0.01 × 0.9 = 0.009 and gives 1 blast charge.
        Assert.Equal(1 - 0.01f * 0.9f, hunter.transform.localScale.x, 4);

        // A second brush within half a second does nothing.
        LevelManager.player.transform.position = new Vector3(0, 0.5f, 0);
        hunter.transform.position = new Vector3(0.95f, 0.5f, 2);
        Seconds(0.4f);
        Assert.Equal(1, LevelManager.plyrCntrl.blastCharge);
        Assert.Equal(1 - 0.01f * 0.9f, hunter.transform.localScale.x, 4);

        // The bomb is placed 1.2 units behind the player with chasing turned off and the player
        // stopped, so only the saw can reach it.
        var bomb = ObjectPooler.AskQueue(ObjectPooler.bombQueue, LevelManager.player.transform.position + new Vector3(0, 0, -1.2f)).GetComponent<BomberBomb>();
        bomb.attack = false;
        LevelManager.plyrCntrl.body.velocity = Vector3.zero;
        LevelManager.plyrCntrl.blastCharge = 5;
        Blast();
        Assert.True(Spikes.saw.activeSelf);
        Frames(2);
        // Within 2 frames the saw has cut the bomb below half its scale, and the saw is gone again
        // after 3 seconds.
        Assert.True(bomb.transform.localScale.x < 0.5f);
        Seconds(3);
        Assert.False(Spikes.saw.activeSelf);
    }

    [Fact]
    public void TheShieldTakesHitsFirstRegeneratesAndShowsInItsBar()
    {
        Menu();
        GameMaster.Shield = true;
        Quiet(3);
        var player = LevelManager.plyrCntrl;
        // A bar counts as shown when its alpha is above 0.
        int Visible() => LevelManager.canvas.shieldBars.Count(b => b.color.a > 0);
        int Health() => LevelManager.canvas.healthBars.Count(b => b.color.a > 0);
        Frames(1);
        Assert.Equal(0.4f, PlayerControl.shieldHP, 4);
        // A full shield of 0.4 shows 16 bars.
        Assert.Equal(16, Visible());

        // A 0.3 hit is taken fully by the shield and leaves the scale at 1.
        player.DislargePlayer(0.3f, Vector3.right);
        Assert.Equal(1, LevelManager.player.transform.localScale.x);
        Frames(1);
        Assert.Equal(3, Visible());
        // Only 0.1 of shield is left, so the rest of this 0.2 hit reaches the ball and leaves a
        // scale of 0.901 to 3 decimals.
        player.DislargePlayer(0.2f, Vector3.right);
        Assert.Equal(0, PlayerControl.shieldHP);
        Assert.Equal(0.901f, LevelManager.player.transform.localScale.x, 3);
        Frames(2);
        Assert.Equal(14, Health());
        Seconds(2);
        // The shield regrows to 0.1 within 2 seconds.
        Assert.Equal(0.1f, PlayerControl.shieldHP, 2);

        // Under one health bar, the shield still shows.
        LevelManager.player.transform.localScale = Vector3.one * 0.23f;
        Frames(2);
        Assert.Equal(0, Health());
        Assert.True(Visible() > 0);
    }
}
