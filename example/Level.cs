// The host's level scenes (build index 1..30): camera, hunter team, canvas, LevelManager with its
// prefabs and waves, the arena, a hazard in some levels and the lessons of levels 1 and 2.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds one level scene from its build index, and every branch below keys off that index. The
    /// steps run in a fixed order. The icon prefab exists before any Enemy or Bonus call takes its
    /// transform. The prefabs are set on LevelManager before SetupEnemies reads them back. The
    /// minion-level bubbles are instantiated from bubblePrefab only after SetupEnemies has
    /// configured it.
    /// </summary>
    static void Level(int index)
    {
        Loader();
        // This single ArenaRadius object at (0, 0, 20) is handed both to CamMovement and to
        // LevelManager.creationRadiusObject, so moving it affects both.
        var arenaRadius = Obj("ArenaRadius");
        arenaRadius.transform.position = new Vector3(0, 0, 20);

        var cam = Obj("Main Camera");
        cam.transform.position = new Vector3(0, 10, 0);
        // Placed 10 units up and pitched 90 degrees about x, the camera looks straight down on the
        // floor that Arena lays at the origin.
        cam.transform.rotation = Quaternion.Euler(90, 0, 0);
        cam.AddComponent<Camera>();
        var follow = cam.AddComponent<CamMovement>();
        follow.arenaRadius = arenaRadius;
        follow.camSlipUpSpeed = 0.05f;
        follow.camMinSize = 6;
        follow.camMaxSize = 30;
        follow.camSlipNearSpeed = 0.1f;
        follow.camNearLengthFactor = 1;
        follow.shakeDuration = 0.5f;

        Obj("HunterTeam").AddComponent<HunterTeamWork>();
        var canvas = LevelCanvas();
        // One icon prefab serves every enemy and bonus. Enemy and Bonus cast its transform to
        // RectTransform, so that cast throws unless the object built here carries one.
        var icon = Engine.Prefab(UI("TargetIcon", null));
        icon.AddComponent<Image>();

        var lvl = Obj("LevelManager").AddComponent<LevelManager>();
        lvl.level = "LEVEL " + index;
        lvl.sceneIndex = index;
        // Level 1's gift pays for SpeedUp, which level 2's lesson needs.
        lvl.levelEndGiftCoin = index == 1 ? 100 : 10 * index;
        lvl.coinToPerk = 10;
        lvl.perkAmount = 3;
        lvl.aidFactor1 = 60;
        lvl.aidFactor2 = 30;
        lvl.aidFactor3 = 10;
        lvl.creationRadiusObject = arenaRadius;
        var area = Obj("CreationArea", null, 2);
        // The creation area is one 30 by 30 box, smaller than the 42 unit floor built later in
        // Arena.
        lvl.creationAreaBoxes = new[] { Box(area, new Vector3(30, 1, 30), true) };
        lvl.playerPrefab = PlayerPrefab();
        // After the icon, Enemy takes power (also used as maxSpeed), mass, damage, coinGain and
        // score. The bubble, for example, gets speed 4, mass 0.02, no damage, 1 coin and 100
        // points.
        lvl.bubblePrefab = Enemy<BubbleAI>("Bubble", 11, 1, Color.yellow, icon.transform, 4, 0.02f, 0, 1, 100);
        lvl.redHntrPrefab = Enemy<HunterAI>("RedHunter", 12, 1, Color.red, icon.transform, 6, 0.03f, 0.01f, 2, 200);
        lvl.spkHntrPrefab = Enemy<HunterAI>("SpikedHunter", 12, 1, Color.white, icon.transform, 6, 0.03f, 0.01f, 3, 300);
        lvl.shtrPrefab = Enemy<ShooterAI>("Shooter", 14, 1, Color.green, icon.transform, 3, 0.03f, 0.05f, 3, 300);
        lvl.bomberPrefab = Enemy<BomberBall>("Bomber", 14, 1.2f, Color.cyan, icon.transform, 3, 0.04f, 0.2f, 4, 400);
        lvl.hydraPrefab = Enemy<HunterAI>("Hydra", 12, 1.5f, Color.green, icon.transform, 5, 0.04f, 0.01f, 4, 400);
        // SetupEnemies reads these prefabs back with GetComponent, so it must follow the six
        // assignments above.
        SetupEnemies(lvl);
        lvl.bonuss = Bonuses(icon.transform);
        // Bonus sets bonus to true on the crate. The next two lines then mark it as an aid and
        // clear bonus, so they must come after this call.
        lvl.aidCrate = Bonus<UNAidBonusBehScript>("AidCrate", icon.transform).gameObject;
        lvl.aidCrate.GetComponent<NpcAI>()._aid = true;
        lvl.aidCrate.GetComponent<NpcAI>().bonus = false;
        // The blink is added to the crate's mesh rather than its root, scaling by 1.3.
        var blink = lvl.aidCrate.GetComponent<NpcAI>().npcMesh.AddComponent<BlinkEffect>();
        blink.blinkScaleFactor = 1.3f;
        blink.blinkSpeed = 0.1f;

        lvl.initialWisp = 5;
        lvl.maxBubbles = 4;
        lvl.maxBonus = 2;
        lvl.bubbleSpawnTime = 4;
        lvl.redHntrSpawnTime = 6;
        lvl.spikeHunterSpawnTime = 8;
        lvl.shooterSpawnTime = 10;
        lvl.bomberSpwanTime = 12;
        lvl.hydraSpawnTime = 15;
        lvl.bonusSpawnTime = 12;
        // Levels 1 and 2 are tutorials. Multiples of 5 start at 5, so the first two branches never
        // overlap, and every other level (3, 4, 6 up to 29) is a minion level.
        if (index <= 2)
        {
            lvl.tutorialLevel = true;
            lvl.maxRedHunters = 1;
            // Two red hunters come at 0 kills and two more at 2 kills, with maxRedHunters set to
            // 1.
            lvl.minions = new List<LevelManager.Minion> { Wave(0, 2, m => m.redHunter = true), Wave(2, 2, m => m.redHunter = true) };
            LevelTutorial(index, canvas);
        }
        else if (index % 5 == 0)
        {
            // Timed levels; the last one is a survival level that hardens as it goes.
            lvl.timedLevel = true;
            // survivalLevel is true only when the index equals LevelCount. The other multiples of
            // 5 get npcLevel 0 and a levelTimer of 60, while the last level gets npcLevel 1 and
            // 90.
            lvl.survivalLevel = index == LevelCount;
            lvl.npcLevel = lvl.survivalLevel ? 1 : 0;
            lvl.levelTimer = lvl.survivalLevel ? 90 : 60;
            lvl.maxRedHunters = 3;
            lvl.maxShooters = 1;
            lvl.maxSpikeHunters = 2;
            lvl.maxBombers = 1;
            lvl.maxHydra = 1;
            // Timed levels have one wave: two red hunters at 0 kills, each with timer 20 and scale
            // 1.
            lvl.timedMinions = new List<LevelManager.Minion> { Wave(0, 2, m => { m.redHunter = true; m.timer = 20; m.scale = 1; }) };
        }
        else
        {
            lvl.minionLevel = true;
            // Each closure captures index, so wave types depend on the level. At 3 kills, levels
            // below 7 get a red hunter and 7 on a spiked one. At 4 kills, bombers replace red
            // hunters from level 10, and since 10 is timed, 11 is the first minion level with
            // them. The wave at 5 kills sets redHunter only below level 13.
            lvl.minions = new List<LevelManager.Minion>
            {
                Wave(0, 2, m => { m.redHunter = true; m.hunterTeam = true; }),
                Wave(2, 1, m => m.shooter = true),
                Wave(3, 1, m => { m.spikedHunter = index >= 7; m.redHunter = index < 7; }),
                Wave(4, 1, m => { m.bomber = index >= 10; m.redHunter = index < 10; }),
                Wave(5, 1, m => m.redHunter = index < 13),
            };
            // This method fills allBubbles only for minion levels.
            lvl.allBubbles = new List<NpcAI>();
            for (int i = 0; i < 2; i++)
            {
                // With i = 0 and 1, the two bubbles land at x = -6 and x = 6, 6 units along z.
                // Each gets a CloneBubble pointing back at this LevelManager and is listed in
                // allBubbles.
                var bubble = Object.Instantiate(lvl.bubblePrefab, new Vector3(i * 12 - 6, 0.5f, 6), Quaternion.identity).GetComponent<NpcAI>();
                bubble.gameObject.AddComponent<CloneBubble>().lvl = lvl;
                lvl.allBubbles.Add(bubble);
            }
        }
        Arena();
        // Hazard takes the index to choose which obstacle, if any, to add.
        Hazard(index);
    }

    /// <summary>
    /// Builds one minion entry. killCount is stored as killCountToSummon and amount as amount. The
    /// kind callback then sets the type flags and any other field, such as timer and scale in timed
    /// levels.
    /// </summary>
    static LevelManager.Minion Wave(float killCount, int amount, System.Action<LevelManager.Minion> kind)
    {
        var minion = new LevelManager.Minion { killCountToSummon = killCount, amount = amount };
        kind(minion);
        return minion;
    }

    static GameObject PlayerPrefab()
    {
        // Builds the player prefab: a body, a 0.5 sphere, a white mesh, a trail and an auto-aim
        // child, followed by its tuning values.
        var go = Prefab("Player", 9);
        var player = go.AddComponent<PlayerControl>();
        player.body = Body(go, 1);
        Sphere(go, 0.5f, false);
        player.playerMesh = Mesh("PlayerMesh", go.transform, Color.white, 9).transform;
        player.overspeedTrail = Obj("OverspeedTrail", go.transform).AddComponent<TrailRenderer>();
        // The trail and, below, the aim line are both created switched off.
        player.overspeedTrail.emitting = false;
        var aim = Trigger("AutoAim", go.transform, 6).AddComponent<AutoAim>();
        aim.lr = aim.gameObject.AddComponent<LineRenderer>();
        aim.lr.enabled = false;
        aim.autoAimAngle = 15;
        player.rotateFactor = 3;
        player.maxPlayerSpeed = 10;
        player.maxScale = 3;
        player.minScale = 0.2f;
        player.power = 20;
        player.damage = 0.05f;
        player.ramAngle = 60;
        player.shieldQuality = 0.5f;
        player.shieldRegen = 0.05f;
        player.blastAmount = 5;
        player.criticalFactor = 2;
        return go;
    }

    /// <summary>
    /// Wraps Npc&lt;T&gt; with the values every enemy shares. power doubles as maxSpeed, resistance
    /// starts at 0.1 (SetupEnemies drops it to 0 for the bubble), and each enemy gets a
    /// TargetIndicator with the shared icon.
    /// </summary>
    static GameObject Enemy<T>(string name, int layer, float scale, Color color, Transform icon, float power, float mass, float damage, float coinGain, int score) where T : NpcAI
    {
        var npc = Npc<T>(name, layer, scale, color);
        npc.power = npc.maxSpeed = power;
        npc.mass = mass;
        npc.damage = damage;
        npc.coinGain = coinGain;
        npc.score = score;
        npc.resistance = 0.1f;
        npc.gameObject.AddComponent<TargetIndicator>().iconPrefab = (RectTransform)icon;
        return npc.gameObject;
    }

    static void SetupEnemies(LevelManager lvl)
    {
        // Gives each prefab its role through NpcAI flags. The shooter, bomber and hydra also get
        // their own launcher, bomb rate or split component.
        var bubble = lvl.bubblePrefab.GetComponent<NpcAI>();
        bubble.bubble = bubble.escape = bubble.wander = true;
        bubble.resistance = 0;
        var red = lvl.redHntrPrefab.GetComponent<NpcAI>();
        red.redHunter = red.attack = true;
        var spiked = lvl.spkHntrPrefab.GetComponent<NpcAI>();
        spiked.spikeHunter = spiked.spiked = spiked.attack = true;
        spiked.spikeDamage = 0.005f;

        var shooter = lvl.shtrPrefab.GetComponent<ShooterAI>();
        shooter.shooter = shooter.wander = shooter.attack = true;
        shooter.wanderingTime = 3;
        shooter.shootRate = 2;
        var launcher = Obj("Launcher", shooter.transform).AddComponent<ShooterBallLauncher>();
        launcher.shtr = shooter;
        launcher.shotLauncher = launcher.gameObject.AddComponent<ParticleSystem>();
        launcher.shotLauncher.playOnAwake = false;
        // main and emission are ParticleSystem module structs whose setters write through to the
        // system, which is why assigning into these local copies takes effect.
        var shot = launcher.shotLauncher.main;
        shot.startLifetime = 3;
        var rate = launcher.shotLauncher.emission;
        // A rateOverTime of 0 stops the system from emitting on its own, and playOnAwake false
        // keeps it from starting with the prefab.
        rate.rateOverTime = 0;
        launcher.bulletSpeed = 12;
        launcher.audioSource = Sound(launcher.gameObject);
        shooter.launcher = launcher;

        var bomber = lvl.bomberPrefab.GetComponent<BomberBall>();
        bomber.bomber = bomber.wander = bomber.attack = true;
        bomber.wanderingTime = 3;
        bomber.bombRate = 4;

        var hydra = lvl.hydraPrefab.GetComponent<NpcAI>();
        hydra.hydra = hydra.attack = true;
        // A gap of 0.2 under the scale, which every head keeps as it splits 0.4 smaller.
        hydra.minScale = 1.3f;
        // HydraBall is given the hydra's NpcAI and its own audio source.
        var split = hydra.gameObject.AddComponent<HydraBall>();
        split.npc = hydra;
        split.audioSrc = Sound(hydra.gameObject);
    }

    static List<GameObject> Bonuses(Transform icon)
    {
        // Builds the six bonus prefabs and returns them in a fixed order: health, invisibility,
        // invulnerability, magnet, scale, speed.
        var health = Bonus<HealthBonus>("HealthBonus", icon);
        health.healthIncrease = 0.3f;
        var invisibility = Bonus<InvisibilityBonus>("InvisibilityBonus", icon);
        // The invisibility material is created here with only a name.
        invisibility.mat = new Material { name = "Translucent" };
        var invulnerability = Bonus<InvulnerablityBonus>("InvulnerabilityBonus", icon);
        invulnerability.bonusParticleEffect = Engine.Prefab(Particles("InvulnerabilityEffect", null).gameObject);
        var magnet = Bonus<MagnetBonus>("MagnetBonus", icon);
        // The magnet's effect is a prefab carrying a sphere of 8 and a MagnetForce.
        magnet.bonusParticleEffect = Prefab("MagnetEffect", 2);
        Sphere(magnet.bonusParticleEffect, 8, true);
        magnet.bonusParticleEffect.AddComponent<MagnetForce>();
        var scale = Bonus<ScaleBonus>("ScaleBonus", icon);
        scale.scaleIncrease = 1.5f;
        var speed = Bonus<SpeedBonus>("SpeedBonus", icon);
        speed.powerInc = 1.5f;
        speed.maxSpeedIncrease = 5;
        return new List<GameObject> { health.gameObject, invisibility.gameObject, invulnerability.gameObject, magnet.gameObject, scale.gameObject, speed.gameObject };
    }

    static T Bonus<T>(string name, Transform icon) where T : BonusBehaviour
    {
        // Every bonus shares layer 13, scale 0.8, power and maxSpeed 2, mass 0.01, minScale 0.1,
        // duration 10, and a logo prefab named after it, for example HealthBonusLogo.
        var bonus = Npc<T>(name, 13, 0.8f, Color.white);
        bonus.bonus = bonus.wander = true;
        bonus.power = bonus.maxSpeed = 2;
        bonus.mass = 0.01f;
        bonus.minScale = 0.1f;
        bonus.duration = 10;
        bonus.bonusLogo = Engine.Prefab(UI(name + "Logo", null));
        var indicator = bonus.gameObject.AddComponent<TargetIndicator>();
        indicator.iconPrefab = (RectTransform)icon;
        // Only bonus indicators set this flag; Enemy leaves it as it is.
        indicator.bonus = true;
        return bonus;
    }

    // A square arena of 42 units: walls on layer 8 with a gap in the south one, dead zones beyond.
    static void Arena()
    {
        // The floor is scaled to 42 by 42 about the origin, so its edges lie at ±21, where the
        // walls stand.
        var floor = Mesh("Floor", null, Color.white);
        floor.transform.localScale = new Vector3(42, 0.1f, 42);
        floor.gameObject.AddComponent<PlatformMovement>();
        // The north, east and west walls are 44 long so they close the corners. The two south
        // pieces, 19 long at x = ±12.5, each span 3 to 22 from the centre, leaving the gap between
        // x = -3 and 3.
        Wall(new Vector3(0, 1, 21), new Vector3(44, 2, 1));
        Wall(new Vector3(21, 1, 0), new Vector3(1, 2, 44));
        Wall(new Vector3(-21, 1, 0), new Vector3(1, 2, 44));
        Wall(new Vector3(-12.5f, 1, -21), new Vector3(19, 2, 1));
        Wall(new Vector3(12.5f, 1, -21), new Vector3(19, 2, 1));
        for (int i = 0; i < 4; i++)
        {
            // Rotating forward by steps of 90 degrees about up gives north, east, south and west
            // in turn, so even i are the north and south strips and odd i the east and west ones.
            var direction = Quaternion.AngleAxis(90 * i, Vector3.up) * Vector3.forward;
            var zone = Obj("DeadZone", null, 2);
            // At 28 units out with a depth of 12, each dead zone covers 22 to 34, just past the
            // walls. At 70 long, it also reaches beyond the corners.
            zone.transform.position = direction * 28;
            Box(zone, i % 2 == 0 ? new Vector3(70, 4, 12) : new Vector3(12, 4, 70), true);
            zone.AddComponent<DeadZone>();
            var corner = Obj("DontGetCornered", null, 2);
            // At 18.5 units out with a depth of 4, each DontGetCornered box covers 16.5 to 20.5, a
            // strip along the inner face of its wall.
            corner.transform.position = direction * 18.5f;
            Box(corner, i % 2 == 0 ? new Vector3(42, 2, 4) : new Vector3(4, 2, 42), true);
            corner.AddComponent<DontGetCornered>();
        }
    }

    static void Wall(Vector3 position, Vector3 size)
    {
        var wall = Obj("Wall", null, 8);
        wall.transform.position = position;
        Box(wall, size, false);
    }

    static void Hazard(int index)
    {
        // Picks at most one hazard by the last digit of the index. 4 gives a cyclone (levels 4,
        // 14, 24), 6 a jump cube, 8 a jump wall and 9 sewer caps. 1 gives cars only above 10, so
        // levels 11 and 21 get them but level 1 does not. Other digits get nothing.
        switch (index % 10)
        {
            case 4:
                var cyclone = Obj("Cyclone").AddComponent<Cyclone>();
                // The rigidbody is kinematic, so forces and collisions do not move the cyclone.
                cyclone.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                cyclone.cyclone = Trigger("Whirl", cyclone.transform, 3);
                cyclone.minSpeed = 0.05f;
                cyclone.maxSpeed = 0.1f;
                cyclone.minTime = 3;
                cyclone.maxTime = 8;
                cyclone.draftTime = 0.5f;
                cyclone.power = 30;
                break;
            case 6:
                var cube = Obj("JumpCube", null, 2);
                cube.transform.position = new Vector3(8, 0.5f, 8);
                Box(cube, new Vector3(2, 1, 2), true);
                cube.AddComponent<JumpCube>().power = 2;
                // This GetComponent finds the JumpCube added on the line before.
                cube.GetComponent<JumpCube>().draftTime = 0.3f;
                break;
            case 8:
                var wall = Obj("JumpWall", null, 2);
                wall.transform.position = new Vector3(0, 0.5f, -12);
                Box(wall, new Vector3(6, 1, 1), true);
                wall.AddComponent<JumpWall>().power = 300;
                wall.GetComponent<JumpWall>().draftTime = 0.3f;
                break;
            case 9:
                var sewer = Trigger("SewerCaps", null, 0.8f);
                sewer.transform.position = new Vector3(-8, 0, 8);
                sewer.AddComponent<SewerCaps>();
                break;
            case 1 when index > 10:
                var cars = Obj("ArenaCityCars").AddComponent<ArenaCityCars>();
                cars.gameObject.AddComponent<Rigidbody>().isKinematic = true;
                cars.cars = new GameObject[2];
                for (int i = 0; i < 2; i++)
                {
                    var car = Obj("Car" + i, cars.transform, 0, false);
                    // The cars start at x = -10 and 10, 40 units south: beyond the south wall and
                    // beyond the dead zone, which ends at 34.
                    car.transform.position = new Vector3(i * 20 - 10, 0.5f, -40);
                    Box(car, new Vector3(2, 1, 4), false);
                    Sound(car, 2);
                    cars.cars[i] = car;
                }
                cars.minTime = 2;
                cars.maxTime = 5;
                cars.minSpeed = 0.3f;
                cars.maxSpeed = 0.5f;
                break;
        }
    }

    // Level 1 teaches the touch pad, level 2 the speed-up; each lesson list ends in minion play.
    static void LevelTutorial(int index, CanvasScript canvas)
    {
        var tutorial = Obj("Tutorial").AddComponent<Tutorial>();
        // tutorialIndex starts at 1 on level 1 and at 5 on level 2.
        tutorial.tutorialIndex = index == 1 ? 1 : 5;
        tutorial.expressions = UI("Expressions", null);
        var lesson = UI("Lesson", tutorial.expressions.transform, false);
        Text("Text", lesson.transform, index == 1 ? "RAM THE BALLS TO GROW" : "COLLECT WISPS FOR AID CRATES");
        Btn("Next", lesson.transform, tutorial.NextLesson);
        var hint = UI(index == 1 ? "ExpressionTouchpad" : "ExpressionTurbo", tutorial.expressions.transform, false).AddComponent<TutorialMessage>();
        hint.mainTutorial = tutorial;
        hint.blinkObject = Img("Arrow", hint.transform).gameObject;
        hint.blinkScaleFactor = 1.5f;
        hint.blinkSpeed = 0.2f;
        var last = UI("LastLesson", tutorial.expressions.transform, false);
        Text("Text", last.transform, "DESTROY THEM ALL");
        Btn("Close", last.transform, () => tutorial.Close(last));
        // The panels are listed as lesson, hint, last. Next calls NextLesson, and Close passes the
        // last panel to Close.
        tutorial.tutorialPanels = new[] { lesson.transform, hint.transform, last.transform };
    }
}
