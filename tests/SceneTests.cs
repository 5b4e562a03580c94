/*
 * Plays levels and the menu scene through the Game base and checks behaviour inside the scene. It
 * covers tutorial lessons that pause and resume play, the win path back to the menu, icons for
 * off-screen targets, the menu message and mouse look, background drift, small animated parts and
 * the digit validator. Level(n) and Quiet(n) provide a running level, Spawn adds NPCs, and Frames
 * or Seconds step time. Outcomes are read from the static GameMaster and LevelManager fields.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SceneTests : Game
{
    /// <summary>
    /// Lesson panel i of the scene's Tutorial component.
    /// </summary>
    static GameObject Panel(int i) => Object.FindObjectOfType<Tutorial>().tutorialPanels[i].gameObject;

    [Fact]
    public void AnUncheckedTutorialLevelPausesAndShowsItsLessonsInOrder()
    {
        // Level 1 with its tutorial unchecked starts paused on a message and shows lesson 0
        // instead of the mission panel.
        var lvl = Level(1);
        Frames(1);
        Assert.True(LevelManager.isPaused && LevelManager.isPausedOnMessage);
        Assert.True(Panel(0).activeSelf);
        Assert.False(LevelManager.canvas.missionPanel.activeSelf);

        Press(Panel(0).transform.Find("Next"));
        Assert.True(Panel(1).activeSelf);
        Assert.True(LevelManager.isPaused);
        // A touch on the pad closes lesson 1 and unpauses play; lesson 2 must appear between 4.9
        // and 5.1 seconds later.
        LevelManager.touchPad.OnPointerDown(new PointerEventData { position = new Vector2(500, 500) });
        Frames(1);
        Assert.False(Panel(1).activeSelf || LevelManager.isPaused);

        Seconds(4.9f);
        Assert.False(Panel(2).activeSelf);
        Seconds(0.2f);
        Assert.True(Panel(2).activeSelf);
        // Reaching lesson 2 marks tutorial 1 checked, in a minion level with no red hunters
        // allowed.
        Assert.True(lvl.minionLevel && GameMaster.tutorialsChecked[1]);
        Assert.Equal(0, lvl.maxRedHunters);
        Press(Panel(2).transform.Find("Close"));
        Assert.False(Panel(2).activeSelf);
    }

    [Fact]
    public void TheTurboHintClosesWhenThePlayerSpeedsUp()
    {
        Menu();
        // SpeedUp is set before level 2 loads; there, a press on the speed-up button closes lesson
        // 1 and resumes play.
        GameMaster.SpeedUp = true;
        Level(2);
        Frames(1);
        Press(Panel(0).transform.Find("Next"));
        Assert.True(Panel(1).activeSelf);
        LevelManager.canvas.speedUpButton.GetComponent<SpeedUpButton>().OnPointerDown(new PointerEventData());
        Frames(1);
        Assert.False(Panel(1).activeSelf || LevelManager.isPaused);
    }

    [Fact]
    public void WinningACheckedFirstLevelOpensTheMainMenuLesson()
    {
        Menu();
        // With tutorial 1 already checked, level 1 runs unpaused, and clearing the minions and
        // destroying every hunter wins it.
        GameMaster.tutorialsChecked[1] = true;
        var lvl = Level(1);
        Frames(2);
        Assert.False(LevelManager.isPaused);
        Assert.True(lvl.minionLevel);
        Assert.Equal(0, lvl.maxRedHunters);

        lvl.minions.Clear();
        foreach (var hunter in Object.FindObjectsOfType<HunterAI>())
        {
            hunter.DestroyNpc(false, true);
        }
        Frames(2);
        Assert.True(LevelManager.win);
        // Back in the menu after the win, the main tutorial opens at its first panel.
        Press(LevelManager.canvas.gameEndPanel.transform.Find("MainMenu"));
        Frames(3);
        var menu = Object.FindObjectOfType<MainCanvas>();
        Assert.True(menu.tutorialPanel.activeSelf && menu.tutorialPanels[0].activeSelf);

        // The first win pays for SpeedUp, which level 2's lesson needs.
        Press(menu.buttonImg1);
        Frames(1);
        var speedUp = menu.skillMenu.transform.Find("SpeedUp").GetComponent<BuyEquipment>();
        Press(speedUp);
        Press(speedUp);
        Assert.True(speedUp.bought && GameMaster.SpeedUp);
    }

    /// <summary>
    /// The icon that a target's TargetIndicator moves about the screen.
    /// </summary>
    static RectTransform Icon(NpcAI target) => target.GetComponent<TargetIndicator>().m_icon;

    [Fact]
    public void OffScreenTargetsGetIconsAtTheScreenEdge()
    {
        var lvl = Quiet(3);
        // A hunter 15 units to the right is off screen, so its icon shows at x = Screen.width - 50
        // and points right.
        var far = Spawn(lvl.redHntrPrefab, new Vector3(15, 0, 0));
        Frames(1);
        Assert.True(Icon(far).gameObject.activeSelf);
        Assert.Equal(Screen.width - 50, Icon(far).position.x, 1);
        Assert.Equal(0, Vector3.Angle(Vector3.right, Icon(far).up), 0);

        var near = Spawn(lvl.redHntrPrefab, new Vector3(2, 0, 0));
        // With the bonus list cut to its first entry, a spawn time of 0 and a cap of 1, one bonus
        // spawns on the next frame; the cap then goes back to 0.
        LevelManager.lvl.bonuss = new System.Collections.Generic.List<GameObject> { LevelManager.lvl.bonuss[0] };
        lvl.maxBonus = 1;
        lvl.bonusSpawnTime = 0;
        Frames(1);
        lvl.maxBonus = 0;
        var bonus = Object.FindObjectOfType<BonusBehaviour>();
        Frames(1);
        // While the bonus's icon shows, both hunter icons are hidden.
        Assert.False(Icon(far).gameObject.activeSelf || Icon(near).gameObject.activeSelf);
        Assert.True(Icon(bonus).gameObject.activeSelf);

        var icon = Icon(bonus);
        // Destroying the bonus destroys its icon object, which then compares as false, and the far
        // hunter's icon shows again.
        bonus.DestroyNpc(false, false);
        near.DestroyNpc(false, false);
        Frames(1);
        Assert.False(icon);
        Assert.False(Icon(near).gameObject.activeSelf);
        Assert.True(Icon(far).gameObject.activeSelf);
    }

    [Fact]
    public void TheMenuMessageShowsLinksAndHandsTheMouseLookBack()
    {
        Menu();
        var message = Object.FindObjectOfType<UIMessage>();
        // The menu message is open at start and its logo opens an https link; while the message
        // shows, mouse input leaves the camera facing forward.
        Assert.True(message.MessageGO.activeSelf);
        Press(message.MessageGO.transform.Find("Logo"));
        Assert.StartsWith("https://", Application.openedURL);
        var look = Camera.main.GetComponent<FreeCamMouseLook>();
        Input.SetAxis("Mouse X", 5);
        Frames(1);
        Assert.Equal(Vector3.forward, Camera.main.transform.forward);

        // Closing the message turns the mouse look on, after which a Mouse X of 5 turns the camera
        // by 10 degrees in one frame.
        Press(message.MessageGO.transform.Find("Close"));
        Assert.False(message.MessageGO.activeSelf);
        Assert.True(look.active);
        Frames(1);
        Assert.Equal(10, Vector3.Angle(Vector3.forward, Camera.main.transform.forward), 3);
    }

    [Fact]
    public void TheMenuBackgroundDriftsAndSortsItsBalls()
    {
        var menu = Menu();
        var move = Object.FindObjectOfType<CloudMove>();
        // The balls get sorting orders 1, 2 and 3 in list order.
        Assert.Equal(new[] { 1, 2, 3 }, move.balls.Select(b => b.ballMesh.GetComponent<MeshRenderer>().sortingOrder));
        var ball = move.balls[0];
        var cloud = move.cloudObjs[0];
        var (y, x) = (ball.ballTransform.localPosition.y, cloud.cloudTransform.localPosition.x);
        Frames(1);
        // Each frame a ball moves down by its speed and a cloud moves right by its speed.
        Assert.Equal(y - move.balls[0].speed, ball.ballTransform.localPosition.y, 4);
        Assert.Equal(x + move.cloudObjs[0].speed, cloud.cloudTransform.localPosition.x, 4);

        // A cloud placed past posXCloudMax wraps to -posXCloudMax on the next frame.
        cloud.cloudTransform.localPosition = new Vector3(move.posXCloudMax + 1, 0, 0);
        ball.ballTransform.localPosition = new Vector3(0, move.posYBallMax - 1, 0);
        Frames(1);
        Assert.Equal(-move.posXCloudMax, cloud.cloudTransform.localPosition.x);
        Assert.Equal(move.posYCloudMax + 2, ball.ballTransform.localPosition.y);
    }

    [Fact]
    public void SmallPartsSpinPulseAndTilt()
    {
        var lvl = Quiet(3);
        // After one second, a wisp taken from the pool has its mesh facing along world x.
        var wisp = ObjectPooler.AskLimitedQueue(ObjectPooler.wispQueue, new Vector3(5, 0.25f, 5));
        Seconds(1);
        Assert.Equal(0, Vector3.Angle(Vector3.right, wisp.transform.Find("WispMesh").forward), 0);

        var crate = Object.Instantiate(lvl.aidCrate, new Vector3(-5, 0.4f, 5), Quaternion.identity).GetComponent<NpcAI>().npcMesh.transform;
        // largest keeps the biggest crate scale seen, capped at 2. Over 100 frames the pulse must
        // peak within 5% of 1.3 and be shrinking again by the last frame.
        float largest = 0, last = 0;
        for (int frame = 0; frame < 100; frame++)
        {
            Frames(1);
            largest = Mathf.Clamp(crate.localScale.x, largest, 2);
            last = crate.localScale.x;
        }
        Assert.InRange(largest, 1.3f * 0.95f, 1.3f);
        Assert.True(last < largest);

        var floor = GameObject.Find("Floor").transform;
        // After 20 frames the floor's forward axis lines up with the accelerometer vector rotated
        // 90 degrees about x.
        Input.acceleration = new Vector3(0, -1, -0.5f);
        Frames(20);
        Assert.Equal(0, Vector3.Angle(floor.forward, Quaternion.Euler(90, 0, 0) * Input.acceleration), 0);
    }

    [Fact]
    public void TheDigitValidatorLetsOnlyDigitsIn()
    {
        var validator = new TMPro.TMP_DigitValidator();
        string text = "";
        int pos = 0;
        // A digit is accepted and moves the caret to 1; '-' and '.' return the zero char and leave
        // the caret where it is.
        Assert.Equal('7', validator.Validate(ref text, ref pos, '7'));
        Assert.Equal(1, pos);
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '-'));
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '.'));
        Assert.Equal(1, pos);
    }
}
