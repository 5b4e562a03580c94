// The host's part: what the engine's scene files and prefabs hold in a real build, made in code.
// Art, sound and UI graphics are blank placeholders (plain materials, sprites and clips with a
// length). Build index 0 is the main menu, 1..30 the levels.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    public const int LevelCount = 30;

    public static void Register()
    {
        // Each slot holds a builder to run on load, not a built scene; slot 0 is the menu.
        Engine.scenes[0] = Menu;
        for (int i = 1; i <= LevelCount; i++)
        {
            // A per-iteration copy is needed because the for variable i is one variable shared by
            // all the lambdas. Capturing it would give every level 31, its value after the loop.
            int index = i;
            Engine.scenes[i] = () => Level(index);
        }
    }

    static GameObject Obj(string name, Transform parent = null, int layer = 0, bool active = true)
    {
        var go = new GameObject(name) { layer = layer };
        // worldPositionStays false keeps the local position, rotation and scale, so a new object
        // sits at its parent's origin; a null parent leaves it at the root.
        go.transform.SetParent(parent, false);
        // Objects can start inactive, as the BlastLesson panel does.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A root object with no parent, handed to Engine.Prefab; the layer defaults to 0.
    /// </summary>
    static GameObject Prefab(string name, int layer = 0) => Engine.Prefab(Obj(name, null, layer));

    static GameObject UI(string name, Transform parent, bool active = true)
    {
        var go = Obj(name, parent, 0, active);
        go.AddComponent<RectTransform>();
        return go;
    }

    static Image Img(string name, Transform parent, bool active = true) => UI(name, parent, active).AddComponent<Image>();

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        var t = UI(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick, bool active = true)
    {
        var go = UI(name, parent, active);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    static Toggle Tgl(string name, Transform parent, UnityAction<bool> onChange)
    {
        var toggle = UI(name, parent).AddComponent<Toggle>();
        // isOn is set before the listener is added, so this first assignment does not call
        // onChange.
        toggle.isOn = true;
        toggle.onValueChanged.AddListener(onChange);
        return toggle;
    }

    static Slider Sld(string name, Transform parent, UnityAction<float> onChange)
    {
        var slider = UI(name, parent).AddComponent<Slider>();
        slider.onValueChanged.AddListener(onChange);
        return slider;
    }

    /// <summary>
    /// Mono at 44100 Hz, so the sample count is seconds × 44100 cut to an int: 0.3 s gives 13230.
    /// </summary>
    static AudioClip Clip(string name, float seconds = 0.3f) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static AudioSource Sound(GameObject go, float seconds = 0.5f)
    {
        var source = go.AddComponent<AudioSource>();
        // The clip is named after the object it plays on.
        source.clip = Clip(go.name, seconds);
        return source;
    }

    static ParticleSystem Particles(string name, Transform parent, bool loop = true, float duration = 1, float rate = 0, float speed = 0, float lifetime = 1)
    {
        var ps = Obj(name, parent).AddComponent<ParticleSystem>();
        // Every particle system built here starts without playOnAwake; callers set it afterward
        // where needed, as the enemy charge does.
        ps.playOnAwake = false;
        var main = ps.main;
        main.loop = loop;
        main.duration = duration;
        main.startSpeed = speed;
        main.startLifetime = lifetime;
        var emission = ps.emission;
        emission.rateOverTime = rate;
        return ps;
    }

    static MeshRenderer Mesh(string name, Transform parent, Color color, int layer = 0)
    {
        var mesh = Obj(name, parent, layer).AddComponent<MeshRenderer>();
        // Each call makes a new material, so no two meshes share a colour object.
        mesh.sharedMaterial = new Material { name = name, color = color };
        return mesh;
    }

    static SphereCollider Sphere(GameObject go, float radius, bool trigger)
    {
        var col = go.AddComponent<SphereCollider>();
        col.radius = radius;
        col.isTrigger = trigger;
        return col;
    }

    static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        var col = go.AddComponent<BoxCollider>();
        col.size = size;
        col.isTrigger = trigger;
        return col;
    }

    // Balls roll on the floor plane: no gravity, y kept.
    static Rigidbody Body(GameObject go, float mass)
    {
        var body = go.AddComponent<Rigidbody>();
        body.mass = mass;
        body.useGravity = false;
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        return body;
    }

    // A trigger helper on layer 2, so rays pass through it as through the engine's Ignore Raycast.
    static GameObject Trigger(string name, Transform parent, float radius, bool enabled = true)
    {
        var go = Obj(name, parent, 2);
        Sphere(go, radius, true).enabled = enabled;
        return go;
    }

    /// <summary>
    /// Each call builds all three prefabs afresh; GameMaster's Awake keeps only the first instance.
    /// </summary>
    static Loader Loader()
    {
        var loader = Obj("Loader").AddComponent<Loader>();
        loader.gameMaster = GameMasterPrefab();
        loader.soundManager = SoundManagerPrefab();
        loader.objectPooler = ObjectPoolerPrefab();
        return loader;
    }
}
