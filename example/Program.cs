// The start: `dotnet run --project example -- [level] [seconds] [x,z]` plays the game as a player
// would: the main menu, the level's button, Start, the touch pad held in a direction, then Main
// Menu on the end panel.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        int level = args.Length > 0 ? int.Parse(args[0]) : 1;
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 60;
        Scenes.Register();
        Engine.Reset();
        Engine.LoadScene(0);
        Engine.Step(5);

        // A locked level leaves the menu on the newest unlocked one.
        var menu = UnityEngine.Object.FindObjectOfType<MainCanvas>();
        bool unlocked = level >= 1 && level <= Scenes.LevelCount && GameMaster.levelLockStates[level];
        Press(menu.levels[(unlocked ? level : GameMaster.selectedSceneIndex) - 1]);
        // A level above 2 with no element loaded shows the weapon warning at the first press.
        for (int i = 0; i < 2 && SceneManager() == 0; i++)
        {
            Press(menu.startButton);
            Engine.Step(3);
        }
        Engine.Step(2);
        if (args.Length > 2)
        {
            var direction = args[2].Split(',');
            var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var drag = new Vector2(float.Parse(direction[0], CultureInfo.InvariantCulture), float.Parse(direction[1], CultureInfo.InvariantCulture));
            LevelManager.touchPad.OnPointerDown(new PointerEventData { position = center });
            LevelManager.touchPad.OnDrag(new PointerEventData { position = center + drag * 100 });
        }

        int lastSecond = -1;
        for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end && !LevelManager.win && !LevelManager.gameOver;)
        {
            Engine.Step();
            // A player reads each lesson and goes on; an opened aid panel gives its first choice.
            Press(GameObject.Find("Next"));
            if (LevelManager.canvas.unAidPanel.activeInHierarchy)
            {
                Press(LevelManager.canvas.aidList[0].gameObject);
                LevelManager.canvas.unAidPanel.GetComponent<UNAidPanel>().GiveAids();
            }
            if ((int)Time.timeSinceLevelLoad != lastSecond)
            {
                lastSecond = (int)Time.timeSinceLevelLoad;
                Console.WriteLine($"level {LevelManager.lvl.sceneIndex}  time {lastSecond}s  HP {LevelManager.playerHP:F2}  score {LevelManager.score}  coins {LevelManager.coin:F1}  enemies {LevelManager.npcCount + LevelManager.bubbleCount}  kills {LevelManager.killCount + LevelManager.bubbleKillCount}");
            }
        }
        if (!LevelManager.win && !LevelManager.gameOver)
        {
            Press(LevelManager.canvas.pauseButton);
            Press(LevelManager.canvas.pauseMenu.transform.Find("Quit").gameObject);
        }
        Engine.Step();
        Console.WriteLine(LevelManager.win ? "WIN" : "GAME OVER");

        Press(LevelManager.canvas.gameEndPanel.transform.Find("MainMenu").gameObject);
        Engine.Step(3);
        GameMaster.Load();
        GameMaster.SetNextSceneIndex();
        Console.WriteLine($"saved: coins {GameMaster.coin}  highest unlocked level {GameMaster.nextSceneIndex}");
        return 0;
    }

    static int SceneManager() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    static void Press(GameObject button)
    {
        if (button != null)
        {
            button.GetComponent<Button>().onClick.Invoke();
        }
    }
}
