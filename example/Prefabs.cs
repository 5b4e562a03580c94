// The host's prefabs that every scene's Loader hands on: GameMaster (aids, tutorials, element
// parts), SoundManager and ObjectPooler (pooled effects, hit text, wisp, bomb).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static partial class Scenes
{
    static GameObject GameMasterPrefab()
    {
        // The GameMaster prefab holds twenty aid prefabs, the element tutorial, and one prefab per
        // element effect, each stored in a gm field.
        var gm = Prefab("GameMaster").AddComponent<GameMaster>();
        // Built once and shared: IceTouch, ColdNova and ColdBlast all reference this same Frozen
        // prefab, so a change here reaches all three.
        var frozen = FrozenPrefab();
        // The index argument runs 1 to 20 in list order and levels run 1 to 3. The ancestor is 0
        // except for Vampire, which names 12 (Lifesteal's index), and Phantom, which names 11
        // (Evasion's index). Each first argument is the prefab name, matching one of GameMaster's
        // bool properties; the BoronLayer aid is named BoronShell to match GameMaster.BoronShell.
        gm.perks = new List<GameObject>
        {
            Perk<EngineFuelPump>("EngineFuelPump", "ENGINE FUEL PUMP", 1, 1, 0, a => a.addition = 5),
            Perk<AutoAimLaser>("AutoAimLaser", "AUTO AIM LASER", 1, 2, 0, a => a.aimAngleAddition = 15),
            Perk<BattleRam>("BattleRam", "BATTLE RAM", 1, 3, 0, a => a.addition = 0.02f),
            Perk<Mitosis>("Mitosis", "MITOSIS", 2, 4, 0, a => { }),
            Perk<BoronLayer>("BoronShell", "BORON SHELL", 1, 5, 0, a => a.addition = 0.1f),
            Perk<IceTouch>("IceTouch", "ICE TOUCH", 2, 6, 0, a =>
            {
                // Each lambda runs inside Perk after the shared fields are set; this one captures
                // the frozen local from above.
                a.frozen = frozen;
                a.slowEffect = 0.3f;
                a.damage = 0.05f;
                a.effectTime = 3;
                // A 0.6 trigger on the aid object itself; ShockPunch and BurningPrefab use the
                // same radius.
                Sphere(a.gameObject, 0.6f, true);
            }),
            Perk<ShockPunch>("ShockPunch", "SHOCK PUNCH", 2, 7, 0, a =>
            {
                a.shockPower = 200;
                a.damage = 0.1f;
                Sphere(a.gameObject, 0.6f, true);
            }),
            Perk<SpreadingFire>("SpreadingFire", "SPREADING FIRE", 2, 8, 0, a => a.burningSpreadingFire = BurningPrefab("SpreadingBurning", 0.03f, 5)),
            Perk<ShieldGenerator>("ShieldGenerator", "SHIELD GENERATOR", 1, 9, 0, a => a.addition = 0.05f),
            Perk<CleanPage>("CleanPage", "CLEAN PAGE", 3, 10, 0, a => { }),
            Perk<Evasion>("Evasion", "EVASION", 1, 11, 0, a => a.addition = 0.1f),
            Perk<Lifesteal>("Lifesteal", "LIFESTEAL", 2, 12, 0, a =>
            {
                a.addition = 0.1f;
                a.lifestealChance = 0.3f;
            }),
            Perk<CriticalDamage>("CriticalDamage", "CRITICAL DAMAGE", 2, 13, 0, a =>
            {
                a.criticalChance = 0.2f;
                a.criticalFactor = 2;
            }),
            Perk<BonusBoy>("BonusBoy", "BONUS BOY", 1, 14, 0, a => a.alteration = 0.5f),
            Perk<MasterOfWisps>("MasterOfWisps", "MASTER OF WISPS", 2, 15, 0, a => a.alterationFactor = 2),
            Perk<Lava>("Lava", "LAVA", 3, 16, 0, a => a.alteration = 1.5f),
            Perk<GreaseOil>("GreaseOil", "GREASE OIL", 2, 17, 0, a => a.alteration = 20),
            Perk<Vampire>("Vampire", "VAMPIRE", 3, 18, 12, a =>
            {
                a.lifestealChance = 0.5f;
                a.lifestealAmount = 0.3f;
            }),
            Perk<BonusBoss>("BonusBoss", "BONUS BOSS", 3, 19, 0, a => a.alteration = 1),
            Perk<Phantom>("Phantom", "PHANTOM", 3, 20, 11, a => a.addition = 0.15f),
        };
        // Three slots, of which only slot 2 is filled here; slots 0 and 1 stay null. Slot 2
        // matches the tutorialIndex the element tutorial sets.
        gm.tutorials = new GameObject[3];
        gm.tutorials[2] = ElementTutorialPrefab();

        // A looping charge emitting 10 particles per second, start speed 0 and lifetime 1, made a
        // prefab of its own rather than a child.
        gm.p_electroCharge = Engine.Prefab(Particles("ElectroCharge", null, true, 1, 10).gameObject);
        // Layer 2, like the other helper prefabs here, which Scenes ties to rays passing through.
        var sparks = Prefab("ElectroSparks", 2).AddComponent<ElectroSparks>();
        Sphere(sparks.gameObject, 5, true);
        // Rate 0 means the sparks emit nothing over time on their own; each particle starts at
        // speed 10 and lives 0.5 s.
        sparks.sparkLauncher = Particles("Sparks", sparks.transform, true, 1, 0, 10, 0.5f);
        var charge = Engine.Prefab(Particles("EnemyCharge", null).gameObject);
        // Particles leaves playOnAwake off; it is turned on here so this effect starts when an
        // instance wakes.
        charge.GetComponent<ParticleSystem>().playOnAwake = true;
        // Each Sound call adds a separate AudioSource with its own clip, so the charge carries two
        // sources.
        Sound(charge);
        Sound(charge);
        sparks.electroCharge = charge;
        sparks.chargeTime = 5;
        sparks.damage = 0.1f;
        gm.p_electroSpark = sparks.gameObject;

        var lightning = Prefab("LightningBlast", 2).AddComponent<LightningBlast>();
        // A 6-unit trigger created disabled, so it touches nothing until something enables it.
        lightning.coll = Sphere(lightning.gameObject, 6, true);
        lightning.coll.enabled = false;
        // A looping lightning effect: 20 particles per second, speed 10, lifetime 0.3 s.
        lightning.lightningLauncher = Particles("Lightning", lightning.transform, true, 1, 20, 10, 0.3f);
        lightning.blastShineEff = Particles("Shine", lightning.transform);
        lightning.audioSrc = Sound(lightning.gameObject);
        lightning.clips = new[] { Clip("Zap1"), Clip("Zap2"), Clip("Zap3"), Clip("Zap4"), Clip("Zap5") };
        lightning.jumpAmount = 3;
        lightning.damage = 0.2f;
        lightning.chargeAtAmount = 5;
        lightning.factor = 2;
        gm.p_lightningBlast = lightning.gameObject;

        gm.p_frozen = Engine.Prefab(Particles("Frost", null).gameObject);
        var nova = Prefab("ColdNova", 2).AddComponent<ColdNova>();
        // Starts at radius 0 and enabled, while ColdBlast's trigger below also starts at 0 but
        // disabled.
        nova.novaTrigger = Sphere(nova.gameObject, 0, true);
        nova.frozen = frozen;
        nova.slowEffect = 0.3f;
        nova.damage = 0.05f;
        nova.effectTime = 2;
        nova.maxRadius = 1;
        nova.novaRate = 3;
        // Ring and ice ground are one-shot children (loop false).
        nova.novaRing = Particles("NovaRing", nova.transform, false);
        nova.iceGround = Particles("IceGround", nova.transform, false);
        nova.novaAudio = Sound(nova.gameObject);
        gm.p_coldNova = nova.gameObject;

        var coldBlast = Prefab("ColdBlast", 2).AddComponent<ColdBlast>();
        coldBlast.blastTrigger = Sphere(coldBlast.gameObject, 0, true);
        coldBlast.blastTrigger.enabled = false;
        coldBlast.chargeAtAmount = 5;
        coldBlast.maxRadius = 1;
        coldBlast.slowEffect = 0.5f;
        coldBlast.damage = 0.2f;
        coldBlast.effectTime = 3;
        coldBlast.blastRing = Particles("BlastRing", coldBlast.transform, false);
        coldBlast.iceGroundBlast = Particles("IceGroundBlast", coldBlast.transform, false);
        // LightningBlast, FireBlast and MagicOrbs also get a Shine child, each its own object.
        coldBlast.blastShineEff = Particles("Shine", coldBlast.transform);
        coldBlast.frozen = frozen;
        coldBlast.audioSource = Sound(coldBlast.gameObject);
        gm.p_coldBlast = coldBlast.gameObject;

        // Burn's ParticleSystem is added directly, not through Particles, so only speed, lifetime
        // and rate are set: particles stay where they spawn (speed 0) for 1.5 s, at 20 per second.
        var burn = Prefab("FireTrail", 2).AddComponent<Burn>();
        // Each BurningPrefab call makes a separate prefab: this one deals 0.02 over 3 s,
        // SpreadingFire's deals 0.03 over 5 s.
        burn.burningEffect = BurningPrefab("Burning", 0.02f, 3);
        burn.prtcleSys = burn.gameObject.AddComponent<ParticleSystem>();
        // main and emission are struct handles whose setters write through to the particle system,
        // so they need no reassignment.
        var trail = burn.prtcleSys.main;
        trail.startSpeed = 0;
        trail.startLifetime = 1.5f;
        var emission = burn.prtcleSys.emission;
        emission.rateOverTime = 20;
        gm.p_fire = burn.gameObject;

        var fireBlast = Prefab("FireBlast", 2).AddComponent<FireBlast>();
        fireBlast.blastTrigger = Sphere(fireBlast.gameObject, 6, true);
        fireBlast.blastTrigger.enabled = false;
        fireBlast.chargeAtAmount = 5;
        fireBlast.maxRadius = 6;
        fireBlast.explosionForce = 300;
        fireBlast.damage = 0.2f;
        // A one-shot blast with duration 0.5.
        fireBlast.blast = Particles("Blast", fireBlast.transform, false, 0.5f);
        fireBlast.blastShineEff = Particles("Shine", fireBlast.transform);
        fireBlast.audioSrc = Sound(fireBlast.gameObject);
        gm.p_fireBlast = fireBlast.gameObject;

        var orbs = Prefab("MagicOrbs", 2).AddComponent<MagicOrbs>();
        // The orb is a prefab of its own, reached through orbPrefab rather than parented to
        // MagicOrbs.
        var orb = Prefab("Orb", 2);
        // Scale 0.5 also halves the collider, so the 0.5 radius below is 0.25 in world units.
        orb.transform.localScale = Vector3.one * 0.5f;
        Sphere(orb, 0.5f, true);
        Mesh("OrbMesh", orb.transform, Color.cyan);
        var orbTrigger = orb.AddComponent<MagicOrbTrigger>();
        orbTrigger.impactParticle = Particles("Impact", orb.transform, false);
        orbTrigger.audioS = Sound(orb);
        orbs.orbPrefab = orb;
        orbs.damage = 0.1f;
        orbs.orbRotationSpeed = 6;
        orbs.orbDistanceFactor = 2;
        orbs.impactForce = 50;
        orbs.chargeAtAmount = 5;
        orbs.blastDuration = 3;
        orbs.orbCount = 3;
        orbs.blast = Particles("Blast", orbs.transform, false);
        orbs.blastShineEff = Particles("Shine", orbs.transform);
        orbs.audioSrc = Sound(orbs.gameObject);
        gm.p_magicOrbs = orbs.gameObject;

        var spikes = Prefab("Spikes", 2).AddComponent<Spikes>();
        // The saw is likewise its own prefab, with a 1.5 trigger at scale 1.
        var saw = Prefab("Saw", 2);
        Sphere(saw, 1.5f, true);
        saw.AddComponent<Saw>();
        spikes.sawPrefab = saw;
        // Unlike the other blasts, Spikes holds its shine as a separate prefab, not as a Shine
        // child.
        spikes.blastShineEffPrefab = Engine.Prefab(Particles("SpikesShine", null).gameObject);
        spikes.chargeAtAmount = 5;
        spikes.blastDuration = 3;
        spikes.sawRotationSpeed = 10;
        spikes.sawDamage = 0.1f;
        spikes.spikeDamage = 0.01f;
        spikes.audioS = Sound(spikes.gameObject);
        gm.p_spikes = spikes.gameObject;

        // A cyan mesh object with no collider.
        gm.p_shield = Engine.Prefab(Mesh("Shield", null, Color.cyan).gameObject);
        return gm.gameObject;
    }

    static GameObject Perk<T>(string name, string aidName, int level, int index, int ancestor, Action<T> setup) where T : UNAid
    {
        // Every aid sits on layer 2. The shared fields are set before setup runs, so a setup
        // lambda sees them and could overwrite them. The description is the aid name plus a fixed
        // suffix, for example "LAVA: AN AID FROM THE UN CARGO PLANE".
        var aid = Prefab(name, 2).AddComponent<T>();
        aid.aidName = aidName;
        aid.description = aidName + ": AN AID FROM THE UN CARGO PLANE";
        aid.aidLevel = level;
        aid.aidIndex = index;
        aid.ancestorIndex = ancestor;
        setup(aid);
        return aid.gameObject;
    }

    /// <summary>
    /// A fresh Frozen prefab per call; GameMasterPrefab calls it once and shares the result.
    /// </summary>
    static GameObject FrozenPrefab() => Engine.Prefab(Particles("Frozen", null).gameObject);

    // The burning effect sits on the enemy; its trigger spreads the fire.
    static GameObject BurningPrefab(string name, float damage, float effectTime)
    {
        var go = Prefab(name, 2);
        // The ParticleSystem is added with no settings changed, unlike the ones built by
        // Particles.
        go.AddComponent<ParticleSystem>();
        var burning = go.AddComponent<Burning>();
        burning.damage = damage;
        burning.effectTime = effectTime;
        go.AddComponent<FireSpreader>();
        Sphere(go, 0.6f, true);
        return go;
    }

    // tutorials[2]: the lesson shown the first time an element is loaded.
    static GameObject ElementTutorialPrefab()
    {
        // The root is made a prefab, and its children are built under it.
        var root = Engine.Prefab(UI("ElementTutorial", null));
        var tutorial = root.AddComponent<Tutorial>();
        // Matches the slot gm.tutorials[2] it is stored in.
        tutorial.tutorialIndex = 2;
        tutorial.expressions = UI("Expressions", root.transform);
        var lesson = UI("BlastLesson", tutorial.expressions.transform, false);
        Text("Text", lesson.transform, "FILL THE BLAST BAR, THEN PRESS SHIFT OR HIT HARD AT FULL SPEED");
        // Bound to this Tutorial's NextLesson; the Program loop presses any active object named
        // Next on each step.
        Btn("Next", lesson.transform, tutorial.NextLesson);
        // The only panel, so the lesson list holds just this one.
        tutorial.tutorialPanels = new[] { lesson.transform };
        return root;
    }

    static GameObject SoundManagerPrefab()
    {
        // Five child sources, named Source0 to Source4. Clips last 0.3 s (13230 samples at 44100
        // Hz) by default, and the two clicks 0.1 s (4410 samples).
        var sm = Prefab("SoundManager").AddComponent<SoundManager>();
        sm.audioSources = new AudioSource[5];
        for (int i = 0; i < sm.audioSources.Length; i++)
        {
            sm.audioSources[i] = Obj("Source" + i, sm.transform).AddComponent<AudioSource>();
        }
        sm.masterAudioMixer = new AudioMixer { name = "Master" };
        sm.wispCollectAudio = new[] { Clip("Wisp1"), Clip("Wisp2"), Clip("Wisp3") };
        sm.yellowHit = Clip("YellowHit");
        sm.redHit = Clip("RedHit");
        sm.shooterHit = Clip("ShooterHit");
        sm.spikeHit = Clip("SpikeHit");
        sm.hydraHit = Clip("HydraHit");
        sm.bonusHit = Clip("BonusHit");
        sm.playerHitWall = Clip("PlayerHitWall");
        sm.metalRubbing = Clip("MetalRubbing");
        sm.shotBlast = Clip("ShotBlast");
        sm.buttonClick = Clip("ButtonClick", 0.1f);
        sm.rejectedClick = Clip("RejectedClick", 0.1f);
        return sm.gameObject;
    }

    static GameObject ObjectPoolerPrefab()
    {
        // Each pooled effect is its own prefab built by Effect, given the seconds it stays shown:
        // 1 for most, 10 for the fall-down effect, 2 for hit text.
        var pooler = Prefab("ObjectPooler").AddComponent<ObjectPooler>();
        pooler.damageInEffect = Effect("DamageIn", 1);
        pooler.damageOutEffect = Effect("DamageOut", 1);
        pooler.bubbleExplosion = Effect("BubbleExplosion", 1);
        pooler.frozenDestroy = Effect("FrozenDestroy", 1);
        pooler.hunterDestroyEff = Effect("HunterDestroy", 1);
        pooler.glow = Effect("Glow", 1);
        pooler.fallDownEffect = Effect("FallDown", 10);
        // FallDownEffect is pointed at the ParticleSystem that Effect added to the same object.
        var fall = pooler.fallDownEffect.AddComponent<FallDownEffect>();
        fall.particleSys = pooler.fallDownEffect.GetComponent<ParticleSystem>();

        pooler.hitCanvas = Effect("HitCanvas", 2);
        // HitCanvas is added here and fetched again on the next line; both reach the same
        // component. The text child sits on the object that also holds the particle system.
        pooler.hitCanvas.AddComponent<HitCanvas>().text = Text("Text", pooler.hitCanvas.transform);
        pooler.hitCanvas.GetComponent<HitCanvas>().stringScale = 1;

        // Layer 15 for the wisp and its mesh; scale 0.5 makes the 0.5 trigger radius 0.25 in world
        // units.
        var wisp = Prefab("Wisp", 15);
        wisp.transform.localScale = Vector3.one * 0.5f;
        Sphere(wisp, 0.5f, true);
        Mesh("WispMesh", wisp.transform, Color.yellow, 15).gameObject.AddComponent<Rotate>().rotation = new Vector3(0, 90, 0);
        wisp.AddComponent<Wisp>().coinGain = 1;
        // The wisp's timer counts 30 and leaves pooled unset, unlike Effect and the bomb.
        var wispTime = wisp.AddComponent<GetOutInTime>();
        wispTime.countTime = 30;
        wispTime.getPassisve = true;
        pooler.wisp = wisp;

        // Layer 17, scale 0.5, dark grey. Npc's defaults are partly overridden below; minScale 0.3
        // becomes 0.1.
        var bomb = Npc<BomberBomb>("Bomb", 17, 0.5f, new Color(0.2f, 0.2f, 0.2f));
        // A chained assignment sets both flags to true.
        bomb.bomb = bomb.attack = true;
        bomb.power = 8;
        // The player's 10 + 2, as BomberBomb.Start sets it, so a reused bomb gets it back.
        bomb.maxSpeed = 12;
        // This mass is a field of the bomb script; the Rigidbody keeps the mass 1 that Body gave
        // it.
        bomb.mass = 0.01f;
        bomb.minScale = 0.1f;
        bomb.rndrr = bomb.npcMesh.GetComponent<Renderer>();
        bomb.blast = Particles("Blast", bomb.transform, false);
        bomb.glow = Particles("Glow", bomb.transform);
        // A 1 s clip of 44100 samples.
        bomb.blastAudio = Sound(bomb.gameObject, 1);
        bomb.draftTime = 0.5f;
        bomb.expPower = 500;
        // The bomb's timer is pooled but gets no countTime here.
        bomb.gameObject.AddComponent<GetOutInTime>().pooled = true;
        pooler.bomb = bomb.gameObject;
        return pooler.gameObject;
    }

    // Pooled effects hide themselves after countTime and go back to their queue.
    static GameObject Effect(string name, float countTime)
    {
        // Layer 2. With playOnAwake on and loop off, each activation plays the effect once.
        var go = Prefab(name, 2);
        var ps = go.AddComponent<ParticleSystem>();
        ps.playOnAwake = true;
        var main = ps.main;
        main.loop = false;
        var time = go.AddComponent<GetOutInTime>();
        time.countTime = countTime;
        time.getPassisve = true;
        time.pooled = true;
        return go;
    }

    // An enemy ball as FallDownEffect leaves it: no gravity, y kept; a mesh child and a trail.
    static T Npc<T>(string name, int layer, float scale, Color color) where T : NpcAI
    {
        // mainCol is the solid, non-trigger collider, and the Rigidbody from Body has mass 1.
        var go = Prefab(name, layer);
        go.transform.localScale = Vector3.one * scale;
        var npc = go.AddComponent<T>();
        npc.body = Body(go, 1);
        npc.mainCol = Sphere(go, 0.5f, false);
        npc.npcMesh = Mesh("Mesh", go.transform, color, layer).gameObject;
        npc.trace = Obj("Trail", go.transform).AddComponent<TrailRenderer>();
        // Defaults that a caller may change after Npc returns, as the bomb does with minScale.
        npc.wanderTime = 2;
        npc.minScale = 0.3f;
        npc.incomingAngle = 30;
        npc.attackRadius = 4;
        return npc;
    }
}
