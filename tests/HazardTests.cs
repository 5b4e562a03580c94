/*
 * Each test drives one arena hazard against the player or an enemy placed by Spawn, starting from
 * Quiet so no wave or win gets in the way. The level index chooses the hazard: 4 cyclone, 3 dead
 * zone, 6 jump cube, 8 jump wall, 9 sewer and 11 cars.
 */
using UnityEngine;
using Xunit;

public class HazardTests : Game
{
    [Fact]
    public void TheCycloneWaitsCrossesAndSwirlsWhatItHoldsThenFlingsIt()
    {
        var lvl = Quiet(4);
        var cyclone = Object.FindObjectOfType<Cyclone>();
        // A turned whirl still heads for the centre.
        cyclone.transform.rotation = Quaternion.Euler(0, 180, 0);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(12, 0, -12));
        // Waits up to 9 s for the inner whirl object to show, then its distance from the origin
        // must shrink within 5 frames.
        Assert.True(Until(() => cyclone.cyclone.activeSelf, 9));
        var start = cyclone.transform.position.magnitude;
        Frames(5);
        Assert.True(cyclone.transform.position.magnitude < start);

        var offset = new Vector3(2, 0, 0);
        // The hunter sits 2 units off the whirl's centre along x. A swirl pushes at right angles
        // to that offset, so the velocity must lie 80 to 100 degrees from it.
        hunter.transform.position = cyclone.transform.position + offset + new Vector3(0, 0.5f, 0);
        Frames(3);
        Assert.True(PlayerControl.overSpeed);
        Assert.InRange(Vector3.Angle(offset, hunter.body.velocity), 80, 100);

        hunter.body.velocity = Vector3.zero;
        // Taken out of the whirl and at rest, the hunter must still be moving faster than 1 after
        // 3 frames: that is the fling.
        hunter.transform.position = new Vector3(-15, 0.5f, 15);
        Frames(3);
        Assert.True(hunter.body.velocity.magnitude > 1);
    }

    [Fact]
    public void ADeadZoneDestroysAnEnemyForScore()
    {
        var lvl = Quiet(3);
        // At z -23 the hunter is inside the dead zone. It must be gone within 2 frames and score
        // its own score plus 25, without ending the game.
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(0, 0, -23));
        Frames(2);
        Assert.False(hunter.gameObject.activeSelf);
        Assert.Equal(hunter.score + 25, LevelManager.score);
        Assert.False(LevelManager.gameOver);
    }

    [Fact]
    public void TheJumpCubeThrowsThePlayerAlongItsAxis()
    {
        Quiet(6);
        // A turned cube throws along its own axes the same way.
        foreach (var turn in new[] { 0, 90 })
        {
            Object.FindObjectOfType<JumpCube>().transform.rotation = Quaternion.Euler(0, turn, 0);
            // Each pass restarts the player at x 5.5, rolling +x at 5. After 30 frames it must be
            // thrown back past -5 on x, with z still 8 to three decimals.
            LevelManager.player.transform.position = new Vector3(5.5f, 0.5f, 8);
            LevelManager.plyrCntrl.body.velocity = new Vector3(5, 0, 0);
            Frames(30);
            Assert.True(LevelManager.plyrCntrl.body.velocity.x < -5);
            Assert.True(LevelManager.player.transform.position.x < 5.5f);
            Assert.Equal(8, LevelManager.player.transform.position.z, 3);
        }
    }

    [Fact]
    public void TheJumpWallBouncesThePlayerAndEnemiesOffAlongTheirReflection()
    {
        var lvl = Quiet(8);
        LevelManager.player.transform.position = new Vector3(0, 0.5f, -9);
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, -5);
        Frames(40);
        Assert.True(LevelManager.plyrCntrl.body.velocity.z > 5);

        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(3, 0, -9));
        hunter.body.velocity = new Vector3(0, 0, -4);
        Frames(40);
        Assert.True(hunter.body.velocity.z > 0);
    }

    [Fact]
    public void TheSewerStopsAndShrinksWhatFallsInAndTakesItsScoreBack()
    {
        var lvl = Quiet(9);
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(-8, 0, 8));
        Frames(2);
        // At (-8, 8) the hunter is in the sewer. It stops, loses all power, shrinks and vanishes
        // within 2 s, leaving the total at minus its score, with wisps left behind.
        Assert.Equal(Vector3.zero, hunter.body.velocity);
        Assert.Equal(0, hunter.power);
        Assert.True(hunter.transform.localScale.x < 1);
        Assert.True(Until(() => !hunter.gameObject.activeSelf, 2));
        Assert.Equal(-hunter.score, LevelManager.score);
        Assert.NotEmpty(Object.FindObjectsOfType<Wisp>());

        // The player starts 1 unit short of the same spot and rolls +z into it, so it must lose
        // its power and end the game.
        LevelManager.player.transform.position = new Vector3(-8, 0.5f, 7);
        LevelManager.plyrCntrl.body.velocity = new Vector3(0, 0, 2);
        Frames(10);
        Assert.Equal(0, LevelManager.plyrCntrl.power);
        Assert.True(Until(() => LevelManager.gameOver, 2));
    }

    [Fact]
    public void ACarDrivesThroughKillingEnemiesAndEndingTheGameForThePlayer()
    {
        var lvl = Quiet(11);
        var cars = Object.FindObjectOfType<ArenaCityCars>();
        // Cars turned to face the other way drive along their own forward.
        foreach (var turned in cars.cars)
        {
            turned.transform.position += new Vector3(0, 0, 80);
            turned.transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        var hunter = Spawn(lvl.redHntrPrefab, new Vector3(0, 0, 10));
        Assert.True(Until(() => cars.drive, 6));
        var car = System.Array.Find(cars.cars, c => c.activeSelf);
        Assert.Single(cars.cars, c => c.activeSelf);
        // Exactly one car is driving. Hunter and player are lined up on its x, the hunter at z 10
        // and the player at z 0. The hunter must go first, then the game ends with the player
        // switched off.
        hunter.transform.position = new Vector3(car.transform.position.x, 0.5f, 10);
        LevelManager.player.transform.position = new Vector3(car.transform.position.x, 0.5f, 0);
        Assert.True(Until(() => !hunter.gameObject.activeSelf, 4));
        Assert.True(Until(() => LevelManager.gameOver, 1));
        Assert.False(LevelManager.player.activeSelf);
    }
}
