// Test helper: every test starts a new run of the game (clean world, fresh statics, its own save
// folder) through the host's scene builders, and fails on any script exception.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Game : IDisposable
{
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "arena-tests", Guid.NewGuid().ToString());

    protected Game()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
        NewRun();
    }

    protected static void NewRun()
    {
        Scenes.Register();
        Engine.Reset(typeof(GameMaster).Assembly);
        UnityEngine.Random.InitState(1);
    }

    protected static void Frames(int count = 1) => Engine.Step(count);

    protected static void Seconds(float seconds) => Engine.Step((int)Math.Round(seconds / Engine.FrameTime));

    protected static MainCanvas Menu()
    {
        Engine.LoadScene(0);
        Frames(2);
        return UnityEngine.Object.FindObjectOfType<MainCanvas>();
    }

    protected static LevelManager Level(int index)
    {
        Engine.LoadScene(index);
        return LevelManager.lvl;
    }

    protected static void Press(GameObject button) => button.GetComponent<Button>().onClick.Invoke();

    protected static void Press(Component button) => Press(button.gameObject);

    public virtual void Dispose()
    {
        Assert.Empty(Engine.errors);
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }
}
