/*
 * Runs one play session of an arena level: it spawns the player, equips the element and perks
 * chosen in GameMaster, keeps spawning enemy NPCs and bonuses, and ends the level on a win or a
 * loss. Awake fills the static references that other scripts read through this class. OnEnable
 * then equips the player, and Start sorts the unlocked aids into three tiers and resets every
 * static counter. Each unpaused frame, Update checks the end conditions, starts the aid-drop
 * countdown when enough coin is collected, raises difficulty in survival levels and spawns NPCs
 * through CreateNpc. CreateNpc reuses free slots in the per-type lists before it instantiates new
 * objects. Static helpers handle pausing, combo scoring, distances and decaying impact forces.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Level name, build scene index and the coin paid the first time this level unlocks the next
    /// one.
    /// </summary>
    [HeaderAttribute("MAIN")]
    public string level;
    public int sceneIndex;
    public int levelEndGiftCoin;
    [Space]
    public bool survivalLevel;
    /// <summary>
    /// Survival difficulty steps once every levelHardenTime seconds. Each step moves NPC level and
    /// minion scale 1% (hardenFactor) toward their caps.
    /// </summary>
    const float levelHardenTime = 10;
    const float hardenFactor = 0.01f;

    public bool minionLevel;
    /// <summary>
    /// Inspector mirrors of the static coin, kill and NPC counters, copied every unpaused frame so
    /// they can be watched in the editor.
    /// </summary>
    public int _killcount;
    public int _npcCount;
    /// <summary>
    /// Per-type live counts mirrored from the static counters: red hunters, shooters, spike
    /// hunters, hydras and bombers.
    /// </summary>
    public int LC, SC, XC, HC, BC;
    public bool timedLevel;
    /// <summary>
    /// Seconds since level load after which a timed level counts as won.
    /// </summary>
    public float levelTimer;
    public bool tutorialLevel;
    [Space]
    public float _coin;
    [Space]
    [HeaderAttribute("UN AIDS")]
    public float value1;
    /// <summary>
    /// coinToPerk is the coin total that triggers the next aid drop. perkAmount is how many aid
    /// panels SetupAidPanels fills. expLevel grows after each selection and feeds the tier weights.
    /// </summary>
    public float value2, value3, coinToPerk;
    public int perkAmount, expLevel;

    public List<GameObject> perks1;
    public List<GameObject> perks2;
    public List<GameObject> perks3;
    /// <summary>
    /// Perks set aside because the player lacks their prerequisite aid. They are removed from the
    /// tier lists and are not offered again.
    /// </summary>
    public List<GameObject> t_Perks;
    /// <summary>
    /// Per-tier weights. Tier 1 shrinks and tiers 2 and 3 grow as expLevel rises, which shifts
    /// later offers toward higher tiers.
    /// </summary>
    public float aidFactor1, aidFactor2, aidFactor3;
    /// <summary>
    /// Previous aid threshold, used to widen the gap between successive thresholds.
    /// </summary>
    float lastCoinToPerk;

    /// <summary>
    /// Number of perks defined in GameMaster. It is the divisor in the weight updates, so at least
    /// one perk must exist.
    /// </summary>
    int totalAidCount;

    [Space]
    [HeaderAttribute("NPC")]
    public BoxCollider[] creationAreaBoxes;
    public GameObject creationRadiusObject;

    [Space]
    public GameObject playerPrefab;
    public GameObject bubblePrefab, spkHntrPrefab, redHntrPrefab, shtrPrefab, bomberPrefab, hydraPrefab, aidCrate;

    [Space]
    public float npcLevel;
    public float damageFactor;

    [Space]
    public int initialWisp, maxBubbles, maxRedHunters, maxShooters, maxBombers, maxSpikeHunters, maxHydra, maxBonus;

    [Space]
    public float bubbleSpawnTime, redHntrSpawnTime, shooterSpawnTime, bomberSpwanTime, spikeHunterSpawnTime, hydraSpawnTime, bonusSpawnTime;
    [Space]
    public List<GameObject> bonuss;

    /// <summary>
    /// Per-type pools. CreateNpc fills null or inactive slots before it grows a list.
    /// </summary>
    public List<NpcAI> allSpikeHunters, allBubbles, allShooters, allBombers, allRedHunters, allHydra;

    [Space]
    public List<Minion> minions;
    [Space]
    public List<Minion> timedMinions;

    /// <summary>
    /// Time.timeSinceLevelLoad of the last spawn of each kind. A spawn is due when the current time
    /// minus this value reaches the spawn time.
    /// </summary>
    float timerBonus, timerBubble, timerSpkHunter, timerRedHunter, timerShooter, timerBomber, timerHydra;

    /// <summary>
    /// Static level state shared with other scripts. These values persist across scene loads, so
    /// Start and OnEnable reset the ones the level depends on.
    /// </summary>
    public static bool gameOver;
    public static bool win;
    public static bool isPaused, isPausedOnMessage;
    /// <summary>
    /// These flags gate spike hunter, bomber and hydra spawning. No code here sets them, so they
    /// keep whatever other scripts assigned.
    /// </summary>
    public static bool willSpikeHunterSpawn, willBomberSpawn, willHydraSpawn;

    public static int score;
    public static int bubbleCount, spikeHunterCount, redHunterCount, shooterCount, bomberCount, hydraCount, bonusCount;
    /// <summary>
    /// npcCount and killCount cover only hunters, shooters, bombers and hydras. Bubbles are
    /// excluded from both.
    /// </summary>
    public static int npcCount, killCount, killCountToWin;
    public static int bubbleKillCount, redKillCount, shooterKillCount, bomberKillCount, spikeKillCount, hydraKillCount, bonusCatchCount;

    public static int perkCount;

    /// <summary>
    /// Spawn sphere radius, set in Start to 0.8 times the distance of creationRadiusObject from the
    /// world origin.
    /// </summary>
    public static float radius;
    public static float playerHP;
    public static float coin;

    public static GameObject player;
    public static GameObject playerMesh;

    public static CanvasScript canvas;
    public static OnTouchAppearPad touchPad;

    public static PlayerControl plyrCntrl;
    public static HunterTeamWork hunterTeam;
    public static LevelManager lvl;
    public static CamMovement camCntrl;

    /// <summary>
    /// Seconds accumulated toward the next survival difficulty step.
    /// </summary>
    float _levelHardenTime;
    float _npcLevel;
    float npcLevelDifference;

    float timerAid;
    Coroutine aidCoroutine;

    public static UNAidBonusBehScript tokenAid;

    /// <summary>
    /// Set once the end-of-level coin reward has been granted. GameOver and Win run every frame
    /// while their flags hold, so this keeps the reward from being paid more than once.
    /// </summary>
    bool adjustMaster;

    /// <summary>
    /// Static combo state. The coroutine handle lets a new kill restart the combo window, and
    /// comboFactor counts the kills in the current combo.
    /// </summary>
    public static Coroutine comboCoroutine;
    static float comboScore;
    public static int comboFactor;
     /// <summary>
     /// Indicators repositioned and shown or hidden each unpaused frame in Update.
     /// </summary>
     [HideInInspector]
        public List<TargetIndicator> enemyTargetIcons = new List<TargetIndicator>();

    /// <summary>
    /// Runs before OnEnable, so player, playerMesh and canvas already exist when SetupPlayer uses
    /// them.
    /// </summary>
    void Awake()
    {
        Vector3 spawnPos = Vector3.zero;
        // Raising the spawn point by half the prefab's height places the player's base at y = 0.
        spawnPos.y = playerPrefab.transform.localScale.y / 2;
        player = GameObject.Instantiate(playerPrefab, spawnPos, Quaternion.identity);
        // The mesh is found by name in the scene after instantiation. SetupPlayer parents element
        // effects to it.
        playerMesh = GameObject.Find("PlayerMesh");

        plyrCntrl = player.GetComponent<PlayerControl>();

        canvas = FindObjectOfType<CanvasScript>();
        touchPad = canvas.GetComponentInChildren<OnTouchAppearPad>();

        hunterTeam = FindObjectOfType<HunterTeamWork>();

        lvl = FindObjectOfType<LevelManager>();

        camCntrl = FindObjectOfType<CamMovement>();
    }

    /// <summary>
    /// OnEnable follows Awake on the same object, so the player is equipped before Start. It also
    /// clears end flags and restores normal time, since those statics can remain from a previous
    /// session.
    /// </summary>
    private void OnEnable()
    {
        SetupPlayer();

        gameOver = win = false;
        Time.timeScale = 1;
    }

    private void Start()
    {
        // Sorts each perk into tier lists by its aidLevel, but only when GameMaster has a static
        // bool property with the same name as the perk's GameObject and that property is true. A
        // perk with a missing property stops the loop with an exception, and aidLevel values other
        // than 1 to 3 are ignored.
        totalAidCount = GameMaster.instance.perks.Count;

        for (int i = 0; i < totalAidCount; i++)
        {
            UNAid _chekUNAid = GameMaster.instance.perks[i].GetComponent<UNAid>();
            PropertyInfo property =
            typeof(GameMaster).GetProperty(GameMaster.instance.perks[i].name, typeof(bool));
            if ((bool)property.GetValue(property))
            {
                if (_chekUNAid.aidLevel == 1)
                {
                    perks1.Add(GameMaster.instance.perks[i]);
                }
                else if (_chekUNAid.aidLevel == 2)
                {
                    perks2.Add(GameMaster.instance.perks[i]);
                }
                else if (_chekUNAid.aidLevel == 3)
                {
                    perks3.Add(GameMaster.instance.perks[i]);
                }
            }
        }

        // Applies the same weight update as CalculateAidValues. Parentheses make 90 /
        // totalAidCount an integer division before multiplying: with 20 perks and expLevel 2,
        // aidFactor1 drops by 2 * 4 = 8. aidFactor2 multiplies first, giving 2 * 50 / 20 = 5, and
        // it only grows while it is below 50.
        aidFactor1 -= expLevel * (90 / totalAidCount);
        if (aidFactor2 < 50)
        {
            aidFactor2 += expLevel * 50 / totalAidCount;
        }
        aidFactor3 += expLevel * (100 / totalAidCount);

        // Normalises weight times tier size into probabilities. For example, weights 60, 30, 10
        // with 3, 2, 1 perks give a total of 250 and probabilities 0.72, 0.24 and 0.04.
        float totalFactor = (aidFactor1 * perks1.Count) + (aidFactor2 * perks2.Count) + (aidFactor3 * perks3.Count);
        value1 = (aidFactor1 * perks1.Count) / totalFactor;
        value2 = (aidFactor2 * perks2.Count) / totalFactor;
        value3 = (aidFactor3 * perks3.Count) / totalFactor;

        perkCount = perks1.Count + perks2.Count + perks3.Count;

        isPaused = isPausedOnMessage = false;
        adjustMaster = false;

        score = 0;
        coin = 0;

        radius = Vector3.Magnitude(creationRadiusObject.transform.position * 0.8f);

        bonusCount = 0;
        // Counts start from whatever NPCs are pre-placed in the inspector lists, so those count
        // toward the spawn caps.
        bubbleCount = allBubbles.Count;
        spikeHunterCount = allSpikeHunters.Count;
        redHunterCount = allRedHunters.Count;
        shooterCount = allShooters.Count;
        bomberCount = allBombers.Count;
        hydraCount = allHydra.Count;

        bubbleKillCount = spikeKillCount = redKillCount = shooterKillCount = bomberKillCount = hydraKillCount = 0;

        bonusCatchCount = 0;

        killCountToWin = killCount = 0;

        // Spawn timers start at the current level time, so the first spawn of each type waits one
        // full spawn interval.
        float initTimerVal = Time.timeSinceLevelLoad;
        timerBonus = timerBubble = timerRedHunter = timerSpkHunter = timerShooter = timerBomber = timerHydra = initTimerVal;

        // Pool queues are cleared before the initial wisps are drawn. The very large countTime
        // keeps these wisps from expiring during play.
        ObjectPooler.ClearQueues();
        for (int i = 0; i < initialWisp; i++)
        {
            var wisp = ObjectPooler.AskLimitedQueue(ObjectPooler.wispQueue, RandomPosition(ObjectPooler.wispQueue.prefab.transform.localScale.x / 2));
            wisp.GetComponent<GetOutInTime>().countTime = 100000f;
        }

        // _timer keeps the configured interval, because Update overwrites timer with the next due
        // time.
        for (int i = 0; i < timedMinions.Count; i++)
        {
            timedMinions[i]._timer = timedMinions[i].timer;
        }

        _levelHardenTime = 0;

        for (int i = 0; i < minions.Count; i++)
        {
            killCountToWin += minions[i].amount;
        }

        // The kill target counts the minions plus the pre-placed hunters, shooters, spike hunters,
        // bombers and hydras. Bubbles are not included.
        killCountToWin += redHunterCount + shooterCount + spikeHunterCount + bomberCount + hydraCount;

        // Each timed minion's maxCount becomes its type's spawn cap. Spike hunter, bomber and
        // hydra entries are only assigned when that type is allowed to spawn.
        for (int i = 0; i < timedMinions.Count; i++)
        {
            if (timedMinions[i].redHunter)
            {
                timedMinions[i].maxCount = maxRedHunters;
            }
            else if (timedMinions[i].shooter)
            {
                timedMinions[i].maxCount = maxShooters;
            }
            else if (timedMinions[i].spikedHunter && willSpikeHunterSpawn)
            {
                timedMinions[i].maxCount = maxSpikeHunters;
            }
            else if (timedMinions[i].bomber && willBomberSpawn)
            {
                timedMinions[i].maxCount = maxBombers;
            }
            else if (timedMinions[i].Hydra && willHydraSpawn)
            {
                timedMinions[i].maxCount = maxHydra;
            }
        }

        npcCount = redHunterCount + spikeHunterCount + shooterCount + bomberCount + hydraCount;

        // When the inspector value is zero, damage scales linearly with scene index: scene 0 gives
        // about 0.741 and scene 30 gives 30 * 0.00862 + 0.74138 = 1.0. Survival and tutorial
        // levels keep the inspector value.
        if (!survivalLevel && !tutorialLevel && damageFactor == 0)
        {
            damageFactor = (sceneIndex * 0.00862f) + 0.74138f;
        }
    }

    /// <summary>
    /// All per-frame work, including end checks, aid drops, difficulty and spawning, is skipped
    /// while paused, which includes the pause Win applies to timed levels.
    /// </summary>
    void Update()
    {
        if (!isPaused)
        {

            // The flag is cleared before the icons update each frame. Hidden state is then decided
            // per icon below.
            TargetIndicator.dontShowTargets = false;

            #region INDICATORS
            for (int i = 0; i < enemyTargetIcons.Count; i++)
            {
                enemyTargetIcons[i].UpdateTargetIconPosition();
            }

            // Bonus icons marked showThisTarget stay visible even when other targets are hidden.
            for (int i = 0; i < enemyTargetIcons.Count; i++)
            {
                if (enemyTargetIcons[i].bonus && enemyTargetIcons[i].showThisTarget)
                {
                    enemyTargetIcons[i].m_icon.gameObject.SetActive(true);
                }
                else if (TargetIndicator.dontShowTargets)
                {
                    enemyTargetIcons[i].m_icon.gameObject.SetActive(false);
                }
                else
                {
                    enemyTargetIcons[i].m_icon.gameObject.SetActive(true);
                }
            }
            #endregion

            // These checks run every unpaused frame, so GameOver or Win may be called repeatedly.
            // adjustMaster keeps their rewards to one payment.
            if (gameOver || playerHP <= 0)
            {
                GameOver();
            }

            if (win)
            {
                Win();
            }

            // A minion level is won once no hunter-type NPCs remain and every kill-triggered
            // minion has been spawned.
            if (minionLevel && npcCount <= 0 && minions.Count == 0)
            {
                Win();
            }

            if (timedLevel)
            {
                if (Time.timeSinceLevelLoad >= levelTimer)
                {
                    Win();
                }
            }

            _coin = coin;
            _killcount = killCount;
            _npcCount = npcCount;

            if (!gameOver && !win)
            {
                // StartCoroutine runs CargoPlaneWarning synchronously up to its first yield, so
                // coinToPerk rises before the next frame and one threshold starts only one drop.
                if (coin >= coinToPerk)
                {
                    aidCoroutine = StartCoroutine(CargoPlaneWarning());
                }

                if (survivalLevel)
                {
                    // Every 10 seconds, NPC level moves 1% toward 2. For example, 1.0 becomes
                    // 1.01, and while the level is below 2 the new value is also written to each
                    // timed minion.
                    if (_levelHardenTime >= levelHardenTime)
                    {
                        _npcLevel = Mathf.Lerp(npcLevel, 2, hardenFactor);
                        npcLevelDifference = _npcLevel - npcLevel;
                        npcLevel = _npcLevel;

                        if (npcLevel < 2)
                        {
                            for (int i = 0; i < timedMinions.Count; i++)
                            {
                                timedMinions[i].level = npcLevel;

                                // Hydras and bombers grow toward scale 2, and the other timed
                                // minions grow toward scale 3.
                                if (!(timedMinions[i].Hydra || timedMinions[i].bomber))
                                {
                                    timedMinions[i].scale = Mathf.Lerp(timedMinions[i].scale, 3, hardenFactor);
                                }
                                else
                                {
                                    timedMinions[i].scale = Mathf.Lerp(timedMinions[i].scale, 2, hardenFactor);
                                }
                            }
                        }

                        // Spawn intervals close 3% of their gap to 0.2 seconds each step. For
                        // example, 5 becomes 5 - 0.03 * 4.8 = 4.856.
                        redHntrSpawnTime = Mathf.Lerp(redHntrSpawnTime, 0.2f, 0.03f);
                        shooterSpawnTime = Mathf.Lerp(shooterSpawnTime, 0.2f, 0.03f);
                        spikeHunterSpawnTime = Mathf.Lerp(spikeHunterSpawnTime, 0.2f, 0.03f);
                        bomberSpwanTime = Mathf.Lerp(bomberSpwanTime, 0.2f, 0.03f);
                        hydraSpawnTime = Mathf.Lerp(hydraSpawnTime, 0.2f, 0.03f);

                        _levelHardenTime = 0;
                    }
                    else
                    {
                        _levelHardenTime += Time.deltaTime;
                    }
                }

                #region MINIONS
                for (int i = 0; i < timedMinions.Count; i++)
                {
                    // timer holds the absolute level time of the next wave. After a wave it is set
                    // to now plus the stored interval, so with a 30-second interval waves fire at
                    // 30, 60, 90 seconds and so on.
                    if (Time.timeSinceLevelLoad - timedMinions[i].timer >= 0)
                    {
                        // Minion waves call CreateMinion directly and are not limited by the
                        // per-type max caps checked below.
                        for (int j = 0; j < timedMinions[i].amount; j++)
                        {
                            CreateMinion(timedMinions[i]);
                        }

                        timedMinions[i].timer = Time.timeSinceLevelLoad + timedMinions[i]._timer;
                    }
                }

                for (int i = 0; i < minions.Count; i++)
                {
                    // Each kill-triggered entry spawns its whole batch once and is then removed
                    // from the list.
                    if (killCount >= minions[i].killCountToSummon)
                    {
                        for (int j = 0; j < minions[i].amount; j++)
                        {
                            CreateMinion(minions[i]);
                        }

                        minions.Remove(minions[i]);
                    }
                }
                #endregion


                #region CREATE NEW NPC
                // Every spawn block checks its cap and then its interval. Spike hunters, bombers
                // and hydras also need their static flag, and any nonzero npcLevel is applied to
                // each new NPC.
                if (bonusCount < maxBonus)
                {
                    // Create Bonus after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerBonus >= bonusSpawnTime)
                    {
                        // Bonuses are instantiated fresh each time rather than pooled. The count
                        // is decremented elsewhere.
                        int randomValue = Random.Range(0, bonuss.Count);
                        Instantiate(bonuss[randomValue],
                                    RandomPosition(18), Quaternion.identity);
                        bonusCount += 1;
                        timerBonus = Time.timeSinceLevelLoad;
                    }
                }

                if (bubbleCount < maxBubbles)
                {
                    // Create Bubble after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerBubble >= bubbleSpawnTime)
                    {
                        NpcAI bubble = CreateNpc(ref bubbleCount, ref timerBubble, ref allBubbles, bubblePrefab);

                        if (npcLevel != 0)
                        {
                            SetNpcLevel(bubble, npcLevel);
                        }
                    }
                }

                if (spikeHunterCount < maxSpikeHunters)
                {
                    // Create SpikeHunter after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerSpkHunter >= spikeHunterSpawnTime)
                    {
                        if (willSpikeHunterSpawn)
                        {
                            NpcAI spikeHunter = CreateNpc(ref spikeHunterCount, ref timerSpkHunter, ref allSpikeHunters, spkHntrPrefab);
                            if (npcLevel != 0)
                            {
                                SetNpcLevel(spikeHunter, npcLevel);
                            }
                        }
                    }
                }

                if (redHunterCount < maxRedHunters)
                {
                    // Create RedHunter after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerRedHunter >= redHntrSpawnTime)
                    {
                        NpcAI redHunter = CreateNpc(ref redHunterCount, ref timerRedHunter, ref allRedHunters, redHntrPrefab);
                        if (npcLevel != 0)
                        {
                            SetNpcLevel(redHunter, npcLevel);
                        }
                    }
                }

                if (shooterCount < maxShooters)
                {
                    // Create Shooter after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerShooter >= shooterSpawnTime)
                    {
                        NpcAI shooter = CreateNpc(ref shooterCount, ref timerShooter, ref allShooters, shtrPrefab);

                        if (npcLevel != 0)
                        {
                            SetNpcLevel(shooter, npcLevel);
                        }
                    }
                }

                if (bomberCount < maxBombers)
                {
                    // Create Bomber after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerBomber >= bomberSpwanTime)
                    {
                        if (willBomberSpawn)
                        {
                            NpcAI bomber = CreateNpc(ref bomberCount, ref timerBomber, ref allBombers, bomberPrefab);
                            if (npcLevel != 0)
                            {
                                SetNpcLevel(bomber, npcLevel);
                            }
                        }
                    }
                }

                if (hydraCount < maxHydra)
                {
                    // Create Hydra after each "timeThreshold"
                    if (Time.timeSinceLevelLoad - timerHydra >= hydraSpawnTime)
                    {
                        if (willHydraSpawn)
                        {
                            NpcAI hydra = CreateNpc(ref hydraCount, ref timerHydra, ref allHydra, hydraPrefab);
                            if (npcLevel != 0)
                            {
                                SetNpcLevel(hydra, npcLevel);
                            }
                        }
                    }
                }

                #endregion
            }

            LC = redHunterCount;
            SC = shooterCount;
            XC = spikeHunterCount;
            HC = hydraCount;
            BC = bomberCount;

            #region COUNTS
            // Totals are rebuilt from the per-type counters every frame, so other scripts only
            // need to update those counters.
            npcCount = redHunterCount + spikeHunterCount + shooterCount + bomberCount + hydraCount;
            killCount = redKillCount + spikeKillCount + shooterKillCount + bomberKillCount + hydraKillCount;
            #endregion
        }
    }

    /// <summary>
    /// Spawns one NPC of the minion's type, with the first set flag winning and hydra as the
    /// fallback. A nonzero level goes through SetNpcLevel and replaces all of the per-stat
    /// multipliers below. With a level of zero, each multiplier of zero means "leave unchanged".
    /// </summary>
    void CreateMinion(Minion _minion)
    {
        NpcAI npc;

        if (_minion.bubble)
        {
            npc = CreateNpc(ref bubbleCount, ref timerBubble, ref allBubbles, bubblePrefab);
        }
        else if (_minion.redHunter)
        {
            npc = CreateNpc(ref redHunterCount, ref timerRedHunter, ref allRedHunters, redHntrPrefab);
        }
        else if (_minion.shooter)
        {
            npc = CreateNpc(ref shooterCount, ref timerShooter, ref allShooters, shtrPrefab);
        }
        else if (_minion.bomber)
        {
            npc = CreateNpc(ref bomberCount, ref timerBomber, ref allBombers, bomberPrefab);
        }
        else if (_minion.spikedHunter)
        {
            npc = CreateNpc(ref spikeHunterCount, ref timerSpkHunter, ref allSpikeHunters, spkHntrPrefab);
        }
        else
        {
            npc = CreateNpc(ref hydraCount, ref timerHydra, ref allHydra, hydraPrefab);
        }

        if (_minion.level != 0)
        {
            SetNpcLevel(npc, _minion.level);
        }
        else
        {
            if (_minion.damage != 0)
            {
                npc.damage *= _minion.damage;
            }

            if (_minion.power != 0)
            {
                npc.power *= _minion.power;
            }

            if (_minion.maxSpeed != 0)
            {
                npc.maxSpeed *= _minion.maxSpeed;
            }

            if (_minion.score != 0)
            {
                // The score is scaled as a float and truncated. For example, 25 * 1.5 becomes 37.
                npc.score = (int)(npc.score * _minion.score);
            }

            if (_minion.resistance != 0)
            {
                npc.resistance *= _minion.resistance;
            }

            if (_minion.coinGain != 0)
            {
                npc.coinGain *= _minion.coinGain;
            }

            if (_minion.shooter)
            {
                if (_minion.shootSpeed != 0)
                {
                    // The particle main module writes through to the launcher's system. Bullet
                    // speed is clamped to 20: a start speed of 8 with a multiplier of 3 gives 24,
                    // which is capped at 20.
                    var mainModule = npc.GetComponent<ShooterBallLauncher>().shotLauncher.main;
                    float val = Mathf.Clamp(mainModule.startSpeed.constant * _minion.shootSpeed, 0, 20);
                    mainModule.startSpeed = new ParticleSystem.MinMaxCurve(val);
                }
            }
        }

        // Scale multiplies both size and mass, so a scale of 2 doubles each.
        if (_minion.scale != 0)
        {
            npc.transform.localScale *= _minion.scale;
            npc.mass *= _minion.scale;
        }

        // Size is made uniform from the x axis and capped at 3, and resistance is capped at 0.9.
        // The cap applies whatever multipliers came before.
        npc.transform.localScale = Vector3.one * Mathf.Clamp(npc.transform.localScale.x, 0, 3);
        npc.resistance = Mathf.Clamp(npc.resistance, 0, 0.9f);

        // Marks whether the NPC takes part in hunter-team positioning.
        npc.getPosition = _minion.hunterTeam;
    }

    /// <summary>
    /// Returns an NPC of the given prefab type at a random spawn point, with the damage factor
    /// applied. It first takes a null slot (filled by a new instance) or an inactive pooled object
    /// (moved and reactivated), and only appends a new instance when neither exists. The caller's
    /// counter and spawn timer are updated through ref before the search.
    /// </summary>
    NpcAI CreateNpc(ref int count, ref float timer, ref List<NpcAI> list, GameObject prefab)
    {
        timer = Time.timeSinceLevelLoad;
        count += 1;

        // The loop runs to list.Count inclusive, so reaching the end index appends a new instance.
        for (int i = 0; i <= list.Count; i++)
        {
            if (i == list.Count)
            {
                var newNpc = Instantiate(prefab, RandomPosition(18), Quaternion.identity).GetComponent<NpcAI>();

                if (damageFactor != 0)
                {
                    newNpc.damage *= damageFactor;
                }

                list.Add(newNpc);
                return list[i];
            }
            else if (list[i] == null)
            {
                var newNpc = Instantiate(prefab, RandomPosition(18), Quaternion.identity).GetComponent<NpcAI>();

                if (damageFactor != 0)
                {
                    newNpc.damage *= damageFactor;
                }

                list[i] = newNpc;
                return list[i];
            }
            else if (!list[i].gameObject.activeInHierarchy)
            {
                NpcAI npc = list[i];

                list[i].gameObject.transform.position = RandomPosition(18);

                if (damageFactor != 0)
                {
                    npc.damage *= damageFactor;
                }

                list[i].gameObject.SetActive(true);
                return list[i];
            }
        }

        return list[list.Count];
    }

    /// <summary>
    /// The caller's posY replaces any vertical offset, so only x and z are random. Without boxes,
    /// points come from a sphere of the static radius. With boxes, one box is picked uniformly and
    /// a point is picked within its x/z bounds.
    /// </summary>
    public Vector3 RandomPosition(float posY)
    {
        Vector3 randomPosition;

        if (creationAreaBoxes.Length == 0)
        {
            randomPosition = Random.insideUnitSphere * radius;
        }
        else
        {
            var box = creationAreaBoxes[Random.Range(0, creationAreaBoxes.Length)];
            randomPosition = new Vector3(Random.Range(box.bounds.min.x, box.bounds.max.x), 0, Random.Range(box.bounds.min.z, box.bounds.max.z));
        }

        randomPosition.y = posY;

        return randomPosition;
    }

    /// <summary>
    /// Multiplies type-specific stats by level. Shooters divide shootRate, so level 1.5 turns a
    /// rate of 3 into 2. Bombers keep their speed, spike hunters scale spikeDamage instead of
    /// resistance, and an NPC with none of these flags is left unchanged.
    /// </summary>
    void SetNpcLevel(NpcAI npc, float level)
    {
        if (npc.bubble || npc.redHunter || npc.hydra)
        {
            npc.maxSpeed *= level;
            npc.damage *= level;
            npc.resistance *= level;
            npc.coinGain *= level;
            npc.score = (int)(npc.score * level);
        }
        else if (npc.spikeHunter)
        {
            npc.maxSpeed *= level;
            npc.damage *= level;
            npc.spikeDamage *= level;
            npc.coinGain *= level;
            npc.score = (int)(npc.score * level);
        }
        else if (npc.shooter)
        {
            npc.damage *= level;
            npc.resistance *= level;
            npc.coinGain *= level;
            npc.score = (int)(npc.score * level);
            npc.GetComponentInChildren<ShooterBallLauncher>().bulletSpeed *= level;
            npc.GetComponent<ShooterAI>().shootRate /= level;
        }
        else if (npc.bomber)
        {
            npc.damage *= level;
            npc.resistance *= level;
            npc.coinGain *= level;
            npc.score = (int)(npc.score * level);
        }
    }

    /// <summary>
    /// At most one element applies, with the first enabled flag winning in the order Electric,
    /// Cold, Fire, MagicOrbs, Spikes. Shield and speed-up are independent of the element. Effects
    /// attached to playerMesh follow the mesh, and the others are parented to the player root.
    /// </summary>
    void SetupPlayer()
    {
        if (GameMaster.Electric)
        {
            if (!GameMaster.tutorialsChecked[2])
            {
                Instantiate(GameMaster.instance.tutorials[2]);
            }
            Instantiate(GameMaster.instance.p_electroCharge, player.transform.position, Quaternion.identity, playerMesh.transform);
            Instantiate(GameMaster.instance.p_electroSpark, player.transform.position, Quaternion.identity, player.transform);
            Instantiate(GameMaster.instance.p_lightningBlast, player.transform.position, Quaternion.identity, player.transform);

            canvas.elementImage.sprite = canvas.electricImg;
        }
        else if (GameMaster.Cold)
        {
            if (!GameMaster.tutorialsChecked[2])
            {
                Instantiate(GameMaster.instance.tutorials[2]);
            }
            Instantiate(GameMaster.instance.p_frozen, player.transform.position, Quaternion.identity, playerMesh.transform);
            Instantiate(GameMaster.instance.p_coldNova, player.transform.position, Quaternion.identity, player.transform);
            Instantiate(GameMaster.instance.p_coldBlast, player.transform.position, Quaternion.identity, player.transform);

            canvas.elementImage.sprite = canvas.coldImg;
        }
        else if (GameMaster.Fire)
        {
            if (!GameMaster.tutorialsChecked[2])
            {
                Instantiate(GameMaster.instance.tutorials[2]);
            }
            Instantiate(GameMaster.instance.p_fire, player.transform.position, Quaternion.identity, playerMesh.transform);
            Instantiate(GameMaster.instance.p_fireBlast, player.transform.position, Quaternion.identity, player.transform);

            canvas.elementImage.sprite = canvas.fireImg;
        }
        else if (GameMaster.MagicOrbs)
        {
            if (!GameMaster.tutorialsChecked[2])
            {
                Instantiate(GameMaster.instance.tutorials[2]);
            }
            Instantiate(GameMaster.instance.p_magicOrbs, player.transform.position, Quaternion.identity, player.transform);

            canvas.elementImage.sprite = canvas.orbImg;
        }
        else if (GameMaster.Spikes)
        {
            if (!GameMaster.tutorialsChecked[2])
            {
                Instantiate(GameMaster.instance.tutorials[2]);
            }
            Instantiate(GameMaster.instance.p_spikes, player.transform.position, Quaternion.identity, playerMesh.transform);

            canvas.elementImage.sprite = canvas.spikeImg;
        }

        if (GameMaster.Shield)
        {
            Instantiate(GameMaster.instance.p_shield, player.transform.position, Quaternion.identity, playerMesh.transform);
        }

        if (GameMaster.SpeedUp)
        {
            canvas.speedUpButton.SetActive(true);
        }


    }

    /// <summary>
    /// Each drop raises the next threshold by 1.21 times the previous gap. Starting from 100 with
    /// no previous threshold, the thresholds run 221 and then 1.21 * 121 + 221 = 367.41.
    /// </summary>
    IEnumerator CargoPlaneWarning()
    {
        float t_coinToPerk = coinToPerk;
        coinToPerk = 1.21f * (t_coinToPerk - lastCoinToPerk) + t_coinToPerk;
        lastCoinToPerk = t_coinToPerk;

        canvas.missionPanel.SetActive(true);

        timerAid = Time.time;

        // Counts down about five seconds of scaled time, shown as 6 at the start and 1 near the
        // end. The countdown stalls while timeScale is 0.
        while (Time.time - timerAid <= 5)
        {
            canvas.missionText.text = "UN Cargo Plane Estimated Time of Arrival.  <size=60><color=red>" + (int)(6 - (Time.time - timerAid)) + "</color></size>   sec!";
            yield return null;
        }

        // The crate drops only while perkCount is above zero. Otherwise a notice is shown for one
        // second.
        if (perkCount <= 0)
        {
            canvas.missionText.text = "OOOPS. THERE IS NO AVAILABLE AID";
            timerAid = Time.time;

            while (Time.time - timerAid <= 1)
            {
                yield return null;
            }
        }
        else
        {
            Instantiate(aidCrate, RandomPosition(18), Quaternion.identity);

            perkCount -= 1;
        }

        canvas.missionPanel.SetActive(false);
    }

    /// <summary>
    /// Fills aid choice panels until perkAmount are filled or every tier list is empty. Each pass
    /// makes three independent tier rolls, so one pass can fill up to three panels. The
    /// probabilities are recomputed after each pick because the tier sizes change. Chosen or parked
    /// perks leave their lists for good.
    /// </summary>
    public void SetupAidPanels()
    {
        canvas.unAidDescription.text = "CHOOSE WISELY";
        int aidCounter = 0;

        while (aidCounter < perkAmount && (perks1.Count + perks2.Count + perks3.Count > 0))
        {
            if (Random.value < value1 && perks1.Count > 0 && aidCounter < perkAmount)
            {
                SetupAids_Values(perks1, ref aidCounter);
                CalculateAidValues();
            }

            if (Random.value < value2 && perks2.Count > 0 && aidCounter < perkAmount)
            {
                SetupAids_Values(perks2, ref aidCounter);
                CalculateAidValues();
            }

            if (Random.value < value3 && perks3.Count > 0 && aidCounter < perkAmount)
            {
                SetupAids_Values(perks3, ref aidCounter);
                CalculateAidValues();
            }
        }

        expLevel += 1;
    }

    /// <summary>
    /// Picks a random perk from the tier. If the perk needs an ancestor, the player must already
    /// carry a child UNAid whose aidIndex equals that ancestor. Otherwise the perk is parked in
    /// t_Perks and no panel is used. i is both the index of the panel to fill and the running count
    /// of filled panels.
    /// </summary>
    void SetupAids_Values(List<GameObject> perks, ref int i)
    {
        int randomIndex = Random.Range(0, perks.Count);
        GameObject perk = perks[randomIndex];
        var aid = perk.GetComponent<UNAid>();
        int ancestorIndex = aid.ancestorIndex;

        if (ancestorIndex != 0)
        {
            UNAid[] aidPlayer = player.GetComponentsInChildren<UNAid>();
            Debug.Log(aidPlayer.Length);

            if (aidPlayer.Length == 0)
            {
                t_Perks.Add(perk);
                perks.RemoveAt(randomIndex);
                return;
            }
            else
            {
                for (int j = 0; j < aidPlayer.Length; j++)
                {
                    // A match keeps the perk offerable. Reaching the last child without a match
                    // parks it.
                    if (aidPlayer[j].aidIndex == ancestorIndex) break;

                    if (j == aidPlayer.Length - 1)
                    {
                        t_Perks.Add(perk);
                        perks.RemoveAt(randomIndex);
                        return;
                    }
                }
            }
        }

        canvas.aidList[i].gameObject.SetActive(true);
        canvas.aidList[i].aid = perk;
        canvas.aidList[i].aidNameText.text = perk.GetComponent<UNAid>().aidName;
        canvas.aidList[i].descriptionText = perk.GetComponent<UNAid>().description;

        perks.RemoveAt(randomIndex);
        i += 1;
    }

    /// <summary>
    /// Each call applies the expLevel step again, so the weights drift further with every pick. If
    /// every tier is empty, totalFactor is zero and the probabilities are not finite numbers.
    /// </summary>
    public void CalculateAidValues()
    {
        aidFactor1 -= expLevel * (90 / totalAidCount);
        if (aidFactor2 < 50)
        {
            aidFactor2 += expLevel * 50 / totalAidCount;
        }
        aidFactor3 += expLevel * (100 / totalAidCount);

        float totalFactor = (aidFactor1 * perks1.Count) + (aidFactor2 * perks2.Count) + (aidFactor3 * perks3.Count);
        value1 = (aidFactor1 * perks1.Count) / totalFactor;
        value2 = (aidFactor2 * perks2.Count) / totalFactor;
        value3 = (aidFactor3 * perks3.Count) / totalFactor;
    }

    /// <summary>
    /// Hides the player, stops any aid countdown with its panel, and adds 0.001 coin per score
    /// point once. For example, a score of 5000 gives 5 coins.
    /// </summary>
    public void GameOver()
    {
        gameOver = true;

        if (aidCoroutine != null)
        {
            StopCoroutine(aidCoroutine);
            canvas.missionPanel.SetActive(false);
        }

        player.SetActive(false);

        if (!adjustMaster)
        {
            coin += score * 0.001f;
            adjustMaster = true;
        }

        canvas.GameOver();
    }

    /// <summary>
    /// On the first call, unlocks the next scene index, pays the gift coin only if that scene was
    /// still locked, adds the score coin and advances GameMaster's next scene. Timed levels pause
    /// themselves, and because Update then skips the win checks, Win runs once for them.
    /// </summary>
    public void Win()
    {
        win = true;

        if (aidCoroutine != null)
        {
            StopCoroutine(aidCoroutine);
            canvas.missionPanel.SetActive(false);
        }

        if (!adjustMaster)
        {
            if (!GameMaster.levelLockStates[sceneIndex + 1])
            {
                GameEndPanel.giftCoinWillBe = true;
                coin += levelEndGiftCoin;
            }
            GameMaster.levelLockStates[sceneIndex + 1] = true;

            coin += score * 0.001f;
            GameMaster.SetNextSceneIndex();
            adjustMaster = true;
        }

        if (timedLevel)
        {
            PauseGame();
        }
        canvas.Win();
    }

    /// <summary>
    /// Pausing sets timeScale to 0, which freezes scaled timers and the aid countdown as well as
    /// this class's Update work.
    /// </summary>
    public static void PauseGame()
    {
        isPaused = true;
        Time.timeScale = 0f;
    }

    public static void ResumeGame()
    {
        isPaused = false;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// A new kill restarts the combo window. The stopped coroutine's factor and score carry over,
    /// because they are only reset when a window runs out.
    /// </summary>
    public void ComboStart(int score)
    {
        if (comboCoroutine != null)
        {
            StopCoroutine(comboCoroutine);
        }
        comboCoroutine = StartCoroutine(Combo(score));
    }

    /// <summary>
    /// The kill is scored at the factor before incrementing, so the first kill adds 0. A second
    /// kill of 100 adds 100 and raises the factor to 2, which shows the panel. The panel slides
    /// toward x = -140 over two scaled seconds, and after one real second the totals reset and the
    /// panel slides out.
    /// </summary>
    public static IEnumerator Combo(int score)
    {
        comboScore += score * comboFactor;
        comboFactor += 1;
        canvas.comboFactorText.text = comboFactor + "x  COMBO";
        canvas.comboScoreText.text = "+" + comboScore;

        for (float t = 2; t > 0; t -= Time.deltaTime)
        {
            if (comboFactor >= 2)
            {
                canvas.comboPanel.SetActive(true);
                Vector2 pos = canvas.comboPanelRect.anchoredPosition;
                pos.x = Mathf.Lerp(pos.x, -140, 0.1f);
                canvas.comboPanelRect.anchoredPosition = pos;
            }
            else
            {
                canvas.comboPanel.SetActive(false);
            }

            yield return null;
        }

        yield return new WaitForSecondsRealtime(1);

        comboFactor = 0;
        comboScore = 0;
        comboCoroutine = null;

        // The panel slides out until it is within 5 units of its own width along x, then it is
        // hidden.
        while (canvas.comboPanelRect.anchoredPosition.x < canvas.comboPanelRect.rect.width - 5)
        {
            Vector2 pos = canvas.comboPanelRect.anchoredPosition;
            pos.x = Mathf.Lerp(pos.x, canvas.comboPanelRect.rect.width, 0.1f);
            canvas.comboPanelRect.anchoredPosition = pos;
            yield return null;
        }

        canvas.comboPanel.SetActive(false);
    }

    /// <summary>
    /// Euclidean distance between two points, written out component by component.
    /// </summary>
    public static float GetDistance(Vector3 from, Vector3 to)
    {
        Vector3 heading;
        heading.x = from.x - to.x;
        heading.y = from.y - to.y;
        heading.z = from.z - to.z;
        return Mathf.Sqrt(heading.x * heading.x + heading.y * heading.y + heading.z * heading.z);
    }

    /// <summary>
    /// Length of a vector.
    /// </summary>
    public static float GetDistance(Vector3 heading)
    {
        return Mathf.Sqrt(heading.x * heading.x + heading.y * heading.y + heading.z * heading.z);
    }

    /// <summary>
    /// On leaving the level, GameMaster's next scene is computed and chosen as the selected scene.
    /// </summary>
    private void OnDestroy()
    {
        GameMaster.SetNextSceneIndex();
        GameMaster.selectedSceneIndex = GameMaster.nextSceneIndex;
    }

    /// <summary>
    /// Applies an acceleration-mode force (which ignores mass) every frame for draftTime seconds,
    /// and the power falls 10% each frame. For example, 10 becomes 9 and then 8.1. It must run as a
    /// coroutine on some MonoBehaviour.
    /// </summary>
    public static IEnumerator AddImpactForce(Rigidbody bdy, Vector3 dir, float _power, float draftTime)
    {
        float timer = Time.time;

        while (Time.time - timer < draftTime)
        {
            bdy.AddForce(dir * _power, ForceMode.Acceleration);
            _power = Mathf.Lerp(_power, 0, 0.1f);
            yield return null;
        }
    }

    /// <summary>
    /// Spawn recipe for a minion batch. A type flag picks the prefab, amount sets the batch size,
    /// and either killCountToSummon (kill-triggered) or timer (timed) decides when it spawns. Stat
    /// fields are multipliers where zero means unchanged, and a nonzero level overrides all of them
    /// except scale.
    /// </summary>
    [System.Serializable]
    public class Minion
    {
        [HeaderAttribute("Main")]
        public float killCountToSummon;
        public float timer;
        public bool bubble;
        public bool redHunter;
        public bool shooter;
        public bool spikedHunter;
        public bool bomber;
        public bool Hydra;
        public float level;
        public int amount;
        public int maxCount;
        public bool hunterTeam;
        [Space]
        [HeaderAttribute("Properties")]
        public float damage;
        public float scale;
        public float power;
        public float maxSpeed;
        public float resistance;
        public float coinGain;
        public float score;
        public float shootSpeed;
        [HideInInspector]
        public float _timer;
        [HideInInspector]
        public int count;
    }
}
