// Test helper: every test starts a new run of the game (clean world, fresh statics, its own save
// folder) through the host's scene builders, and fails on any script exception.
using System;
using System.IO;
using System.Linq;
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

    // Steps frames until the condition holds or the seconds run out; tells whether it held.
    protected static bool Until(Func<bool> condition, float seconds)
    {
        for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end; Frames(1))
        {
            if (condition())
            {
                return true;
            }
        }
        return condition();
    }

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

    // A level with no waves, spawns or opening wisps, that neither wins nor ends by itself.
    protected static LevelManager Quiet(int index)
    {
        var lvl = Level(index);
        lvl.minions.Clear();
        lvl.timedMinions.Clear();
        lvl.minionLevel = lvl.timedLevel = false;
        lvl.maxBubbles = lvl.maxBonus = lvl.maxRedHunters = lvl.maxShooters = lvl.maxSpikeHunters = lvl.maxBombers = lvl.maxHydra = 0;
        lvl.initialWisp = 0;
        lvl.allBubbles.ForEach(b => UnityEngine.Object.Destroy(b.gameObject));
        lvl.allBubbles.Clear();
        Frames(1);
        return lvl;
    }

    // Lets the level spawn one enemy as a wave does; once it has landed, puts it at a place,
    // standing still.
    protected static NpcAI Spawn(GameObject prefab, Vector3 place)
    {
        var lvl = LevelManager.lvl;
        var before = UnityEngine.Object.FindObjectsOfType<NpcAI>();
        var wave = new LevelManager.Minion { amount = 1 };
        wave.bubble = prefab == lvl.bubblePrefab;
        wave.redHunter = prefab == lvl.redHntrPrefab;
        wave.shooter = prefab == lvl.shtrPrefab;
        wave.bomber = prefab == lvl.bomberPrefab;
        wave.spikedHunter = prefab == lvl.spkHntrPrefab;
        lvl.timedMinions.Add(wave);
        Frames(1);
        lvl.timedMinions.Remove(wave);
        var npc = UnityEngine.Object.FindObjectsOfType<NpcAI>().Except(before).Single();
        Frames(120);
        npc.wander = npc.escape = npc.attack = false;
        Frames(1);
        npc.transform.position = new Vector3(place.x, npc.transform.position.y, place.z);
        npc.body.velocity = Vector3.zero;
        return npc;
    }

    // The aid as GiveAids puts it on the player.
    protected static GameObject Give(string aid) => UnityEngine.Object.Instantiate(GameMaster.instance.perks.Single(p => p.name == aid), LevelManager.player.transform);

    // A finger pressed on the touch pad and dragged 100 units along the direction.
    protected static void Drag(Vector2 direction)
    {
        var center = new Vector2(500, 500);
        LevelManager.touchPad.OnPointerDown(new UnityEngine.EventSystems.PointerEventData { position = center });
        LevelManager.touchPad.OnDrag(new UnityEngine.EventSystems.PointerEventData { position = center + direction * 100 });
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
