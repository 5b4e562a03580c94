/*
 * Progress lives in static fields that every scene reads, while one GameMaster object survives
 * scene loads. The first instance's Awake keeps itself and calls Load, later copies destroy
 * themselves, and the kept one calls Save when it is destroyed. Save and Load map each static to
 * and from a PlayerData field, and Load builds a fresh start when no lock array is stored.
 * SetNextSceneIndex derives the highest open level from that array. Each ad must be requested
 * before it is shown, and its open and close handlers mute and unmute through SoundManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Persistent game state: coins, unlocked levels, bought equipment, upgrades and ad times, saved
/// as a PlayerData file; also requests and shows the ads.
/// </summary>
public class GameMaster : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; every later copy compares itself against it and destroys itself.
    /// </summary>
    public static GameMaster instance;

    // Each perk's name is one of the bool properties below.
    public List<GameObject> perks;
    /// <summary>
    /// Indexed by tutorial index; the scene builder fills only slot 2, so slots 0 and 1 stay null.
    /// </summary>
    public GameObject[] tutorials;
    /// <summary>
    /// Element effect and shield prefabs, each assigned once by the scene builder.
    /// </summary>
    public GameObject p_electroCharge, p_electroSpark, p_lightningBlast, p_frozen, p_coldNova, p_coldBlast, p_fire, p_fireBlast, p_magicOrbs, p_spikes, p_shield;

    /// <summary>
    /// These statics outlive every scene; Save writes them and Load fills them.
    /// </summary>
    public static int coin;
    // Index is the build index of the level; a win on level 30 unlocks index 31.
    public static bool[] levelLockStates;
    /// <summary>
    /// tutorialCount (7) slots, one per tutorial index, all false on a fresh start.
    /// </summary>
    public static bool[] tutorialsChecked;
    /// <summary>
    /// Load sets both to the saved level index; SetNextSceneIndex later recomputes nextSceneIndex
    /// from levelLockStates alone.
    /// </summary>
    public static int selectedSceneIndex, nextSceneIndex;
    /// <summary>
    /// In this file only ShowInterstitial sets one of these, afterLevelAdsTime, in UTC; the others
    /// are only saved and loaded here.
    /// </summary>
    public static DateTime mainMenuAdForGoldTime, gameMenuAdForAidTime, gameEndDoubleCoinTime, afterLevelAdsTime;
    /// <summary>
    /// True from an interstitial opening until it closes; the rewarded video's handlers leave it
    /// alone.
    /// </summary>
    public static bool isInterstitialAdShowing;

    public InterstitialAd interstitial;
    public RewardBasedVideoAd rewardBasedVideo;

    /// <summary>
    /// levelLockStates gets levelCount + 2 = 32 slots: index 0 unused, 1 to 30 the levels, 31 for a
    /// win on level 30.
    /// </summary>
    const int levelCount = 30;
    const int tutorialCount = 7;
    const string interstitialId = "interstitial-ad-unit";
    const string rewardBasedVideoId = "rewarded-video-ad-unit";

    /// <summary>
    /// Each flag is saved under a PlayerData field, but a few names differ: Electric goes to
    /// _electroSpark and Cold to _coldNova. A new flag needs a line in both Save and Load.
    /// </summary>
    public static bool Electric { get; set; }
    public static bool Cold { get; set; }
    public static bool Fire { get; set; }
    public static bool Shield { get; set; }
    public static bool SpeedUp { get; set; }
    public static bool Core { get; set; }
    public static bool MagicOrbs { get; set; }
    public static bool Spikes { get; set; }
    public static bool EngineFuelPump { get; set; }
    public static bool AutoAimLaser { get; set; }
    public static bool BattleRam { get; set; }
    public static bool Mitosis { get; set; }
    public static bool BoronShell { get; set; }
    public static bool IceTouch { get; set; }
    public static bool ShockPunch { get; set; }
    public static bool SpreadingFire { get; set; }
    public static bool ShieldGenerator { get; set; }
    public static bool CleanPage { get; set; }
    public static bool Evasion { get; set; }
    public static bool Lifesteal { get; set; }
    public static bool CriticalDamage { get; set; }
    public static bool BonusBoy { get; set; }
    public static bool MasterOfWisps { get; set; }
    public static bool WinterMan { get; set; }
    public static bool Lava { get; set; }
    public static bool Zeus { get; set; }
    public static bool GreaseOil { get; set; }
    public static bool Vampire { get; set; }
    public static bool BonusBoss { get; set; }
    public static bool Phantom { get; set; }

    /// <summary>
    /// Upgrade values are saved the same way; EnginePowerUpgrade goes to _powerUpgrade and
    /// CoreResistanceUpgrade to _resistanceUpgrade.
    /// </summary>
    public static float CoreSpeedUpgrade { get; set; }
    public static float EnginePowerUpgrade { get; set; }
    public static float CoreResistanceUpgrade { get; set; }
    public static float SpeedUpTimeUpgrade { get; set; }
    public static float SpeedUpAdditionUpgrade { get; set; }
    public static float SpeedUpChargeUpgrade { get; set; }
    public static float ShieldQualityUpgrade { get; set; }
    public static float ShieldRegenerationUpgrade { get; set; }
    public static float ElectroDamageUpgrade { get; set; }
    public static float ElectroChargeTimeUpgrade { get; set; }
    public static float ElectroBlastChargeAmountUpgrade { get; set; }
    public static float LightningJumpUpgrade { get; set; }
    public static float FireDamageUpgrade { get; set; }
    public static float BurnTimeUpgrade { get; set; }
    public static float FireTrailUpgrade { get; set; }
    public static float FireBlastChargeAmountUpgrade { get; set; }
    public static float ColdNovaRateUpgrade { get; set; }
    public static float ColdSlowEffectUpgrade { get; set; }
    public static float ColdDamageUpgrade { get; set; }
    public static float ColdBlastChargeAmountUpgrade { get; set; }
    public static float OrbCountUpgrade { get; set; }
    public static float OrbSpeedUpgrade { get; set; }
    public static float MagicOrbsBlastChargeAmountUpgrade { get; set; }
    public static float OrbBlastDurationUpgrade { get; set; }
    public static float SpikeDamageUpgrade { get; set; }
    public static float SpikeResistanceUpgrade { get; set; }
    public static float SpikesBlastDurationUpgrade { get; set; }
    public static float SpikesBlastChargeAmountUpgrade { get; set; }

    /// <summary>
    /// Save and Load both use this one path, so they always read back what was last written.
    /// </summary>
    static string SavePath => Path.Combine(Application.persistentDataPath, "playerData.json");

    private void Awake()
    {
        // One GameMaster survives scene loads; later copies destroy themselves.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // Loading in Awake fills the statics before any Start in that scene runs, and only
            // once per run.
            Load();
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Only the kept instance saves, so a duplicate destroyed in Awake writes nothing.
        if (instance == this)
        {
            Save();
        }
    }

    public static void Save()
    {
        // A new PlayerData gets every static each time, so the whole file is replaced rather than
        // patched; the two arrays are handed over as they are.
        PlayerData data = new PlayerData();
        data._coin = coin;
        data._levelIndex = nextSceneIndex;
        data._mainMenuAdForGoldTime = mainMenuAdForGoldTime;
        data._gameMenuAdForAidTime = gameMenuAdForAidTime;
        data._gameEndDoubleCoinTime = gameEndDoubleCoinTime;
        data._afterLevelAdsTime = afterLevelAdsTime;
        data._tutorialsChecked = tutorialsChecked;
        data._levelLockStates = levelLockStates;

        data._electroSpark = Electric;
        data._coldNova = Cold;
        data._fire = Fire;
        data._shield = Shield;
        data._speedUp = SpeedUp;
        data._core = Core;
        data._magicOrbs = MagicOrbs;
        data._spikes = Spikes;
        data._engineFuelPump = EngineFuelPump;
        data._autoAimLaser = AutoAimLaser;
        data._battleRam = BattleRam;
        data._mitosis = Mitosis;
        data._boronShell = BoronShell;
        data._iceTouch = IceTouch;
        data._shockPunch = ShockPunch;
        data._spreadingFire = SpreadingFire;
        data._shieldGenerator = ShieldGenerator;
        data._cleanPage = CleanPage;
        data._evasion = Evasion;
        data._lifesteal = Lifesteal;
        data._criticalDamage = CriticalDamage;
        data._bonusBoy = BonusBoy;
        data._masterOfWisps = MasterOfWisps;
        data._winterMan = WinterMan;
        data._lava = Lava;
        data._zeus = Zeus;
        data._greaseOil = GreaseOil;
        data._vampire = Vampire;
        data._bonusBoss = BonusBoss;
        data._phantom = Phantom;

        data._coreSpeedUpgrade = CoreSpeedUpgrade;
        data._powerUpgrade = EnginePowerUpgrade;
        data._resistanceUpgrade = CoreResistanceUpgrade;
        data._speedUpTimeUpgrade = SpeedUpTimeUpgrade;
        data._speedUpAdditionUpgrade = SpeedUpAdditionUpgrade;
        data._speedUpChargeUpgrade = SpeedUpChargeUpgrade;
        data._shieldQualityUpgrade = ShieldQualityUpgrade;
        data._shieldRegenerationUpgrade = ShieldRegenerationUpgrade;
        data._electroDamageUpgrade = ElectroDamageUpgrade;
        data._electroChargeTimeUpgrade = ElectroChargeTimeUpgrade;
        data._electroBlastChargeAmountUpgrade = ElectroBlastChargeAmountUpgrade;
        data._lightningJumpUpgrade = LightningJumpUpgrade;
        data._fireDamageUpgrade = FireDamageUpgrade;
        data._burnTimeUpgrade = BurnTimeUpgrade;
        data._fireTrailUpgrade = FireTrailUpgrade;
        data._fireBlastChargeAmountUpgrade = FireBlastChargeAmountUpgrade;
        data._coldNovaRateUpgrade = ColdNovaRateUpgrade;
        data._coldSlowEffectUpgrade = ColdSlowEffectUpgrade;
        data._coldDamageUpgrade = ColdDamageUpgrade;
        data._coldBlastChargeAmountUpgrade = ColdBlastChargeAmountUpgrade;
        data._orbCountUpgrade = OrbCountUpgrade;
        data._orbSpeedUpgrade = OrbSpeedUpgrade;
        data._magicOrbsBlastChargeAmountUpgrade = MagicOrbsBlastChargeAmountUpgrade;
        data._orbBlastDurationUpgrade = OrbBlastDurationUpgrade;
        data._spikeDamageUpgrade = SpikeDamageUpgrade;
        data._spikeResistanceUpgrade = SpikeResistanceUpgrade;
        data._spikesBlastDurationUpgrade = SpikesBlastDurationUpgrade;
        data._spikesBlastChargeAmountUpgrade = SpikesBlastChargeAmountUpgrade;

        // JsonUtility keys each value by its PlayerData field name, so renaming a field drops that
        // value from older saves.
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
    }

    /// <summary>
    /// With no save file every field keeps its default: 0 coins, every flag false, every upgrade
    /// 0, and only level 1 unlocked.
    /// </summary>
    public static void Load()
    {
        // JsonUtility leaves any field the JSON lacks at PlayerData's default, so a save written
        // before a field existed still loads.
        PlayerData data = File.Exists(SavePath) ? JsonUtility.FromJson<PlayerData>(File.ReadAllText(SavePath)) : new PlayerData();

        // No lock array means no progress. The array gets 32 slots with only level 1 open, and the
        // level index becomes 1; a file saved without the array is treated the same way.
        if (data._levelLockStates == null)
        {
            data._levelLockStates = new bool[levelCount + 2];
            data._levelLockStates[1] = true;
            data._levelIndex = 1;
        }
        // Seven unchecked tutorials when none were saved.
        if (data._tutorialsChecked == null)
        {
            data._tutorialsChecked = new bool[tutorialCount];
        }

        coin = data._coin;
        // The menu's selection starts on the saved next level.
        nextSceneIndex = selectedSceneIndex = data._levelIndex;
        mainMenuAdForGoldTime = data._mainMenuAdForGoldTime;
        gameMenuAdForAidTime = data._gameMenuAdForAidTime;
        gameEndDoubleCoinTime = data._gameEndDoubleCoinTime;
        afterLevelAdsTime = data._afterLevelAdsTime;
        tutorialsChecked = data._tutorialsChecked;
        levelLockStates = data._levelLockStates;

        Electric = data._electroSpark;
        Cold = data._coldNova;
        Fire = data._fire;
        Shield = data._shield;
        SpeedUp = data._speedUp;
        Core = data._core;
        MagicOrbs = data._magicOrbs;
        Spikes = data._spikes;
        EngineFuelPump = data._engineFuelPump;
        AutoAimLaser = data._autoAimLaser;
        BattleRam = data._battleRam;
        Mitosis = data._mitosis;
        BoronShell = data._boronShell;
        IceTouch = data._iceTouch;
        ShockPunch = data._shockPunch;
        SpreadingFire = data._spreadingFire;
        ShieldGenerator = data._shieldGenerator;
        CleanPage = data._cleanPage;
        Evasion = data._evasion;
        Lifesteal = data._lifesteal;
        CriticalDamage = data._criticalDamage;
        BonusBoy = data._bonusBoy;
        MasterOfWisps = data._masterOfWisps;
        WinterMan = data._winterMan;
        Lava = data._lava;
        Zeus = data._zeus;
        GreaseOil = data._greaseOil;
        Vampire = data._vampire;
        BonusBoss = data._bonusBoss;
        Phantom = data._phantom;

        CoreSpeedUpgrade = data._coreSpeedUpgrade;
        EnginePowerUpgrade = data._powerUpgrade;
        CoreResistanceUpgrade = data._resistanceUpgrade;
        SpeedUpTimeUpgrade = data._speedUpTimeUpgrade;
        SpeedUpAdditionUpgrade = data._speedUpAdditionUpgrade;
        SpeedUpChargeUpgrade = data._speedUpChargeUpgrade;
        ShieldQualityUpgrade = data._shieldQualityUpgrade;
        ShieldRegenerationUpgrade = data._shieldRegenerationUpgrade;
        ElectroDamageUpgrade = data._electroDamageUpgrade;
        ElectroChargeTimeUpgrade = data._electroChargeTimeUpgrade;
        ElectroBlastChargeAmountUpgrade = data._electroBlastChargeAmountUpgrade;
        LightningJumpUpgrade = data._lightningJumpUpgrade;
        FireDamageUpgrade = data._fireDamageUpgrade;
        BurnTimeUpgrade = data._burnTimeUpgrade;
        FireTrailUpgrade = data._fireTrailUpgrade;
        FireBlastChargeAmountUpgrade = data._fireBlastChargeAmountUpgrade;
        ColdNovaRateUpgrade = data._coldNovaRateUpgrade;
        ColdSlowEffectUpgrade = data._coldSlowEffectUpgrade;
        ColdDamageUpgrade = data._coldDamageUpgrade;
        ColdBlastChargeAmountUpgrade = data._coldBlastChargeAmountUpgrade;
        OrbCountUpgrade = data._orbCountUpgrade;
        OrbSpeedUpgrade = data._orbSpeedUpgrade;
        MagicOrbsBlastChargeAmountUpgrade = data._magicOrbsBlastChargeAmountUpgrade;
        OrbBlastDurationUpgrade = data._orbBlastDurationUpgrade;
        SpikeDamageUpgrade = data._spikeDamageUpgrade;
        SpikeResistanceUpgrade = data._spikeResistanceUpgrade;
        SpikesBlastDurationUpgrade = data._spikesBlastDurationUpgrade;
        SpikesBlastChargeAmountUpgrade = data._spikesBlastChargeAmountUpgrade;
    }

    /// <summary>
    /// The highest unlocked level, kept within the 30 levels.
    /// </summary>
    public static void SetNextSceneIndex()
    {
        // Scans down from index 31 and stops at the first open level; index 0 is never checked.
        // For example, a win on level 30 opens 31, which the clamp turns into 30. With no open
        // level the result is 1.
        for (int i = levelLockStates.Length - 1; i > 0; i--)
        {
            if (levelLockStates[i])
            {
                nextSceneIndex = Mathf.Clamp(i, 1, levelCount);
                return;
            }
        }
        nextSceneIndex = 1;
    }

    public void RequestInterstitial()
    {
        // Each call creates a new ad object with both handlers attached and replaces the one held
        // in the field.
        interstitial = new InterstitialAd(interstitialId);
        interstitial.OnAdOpening += HandleInterstitialOpening;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public void ShowInterstitial()
    {
        // interstitial is null until RequestInterstitial has run. The time is recorded only when
        // an ad is actually shown.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            afterLevelAdsTime = DateTime.UtcNow;
        }
    }

    public void RequestRewardBasedVideo()
    {
        // The rewarded video is one shared Instance, unlike the interstitial, which is new per
        // request, so its handlers persist on it between calls.
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        // Removed first, so requesting on every level does not stack the handlers.
        rewardBasedVideo.OnAdOpening -= HandleAdOpening;
        rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdOpening += HandleAdOpening;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardBasedVideoId);
    }

    public void ShowRewardBasedVideo()
    {
        // rewardBasedVideo is set only by RequestRewardBasedVideo, which must run first.
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    void HandleInterstitialOpening(object sender, EventArgs args)
    {
        // Opening and closing pair up: flag on and mute, then flag off and unmute.
        // SoundManager.instance must exist whenever these events fire.
        isInterstitialAdShowing = true;
        SoundManager.instance.Mute();
    }

    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        isInterstitialAdShowing = false;
        SoundManager.instance.UnMute();
    }

    void HandleAdOpening(object sender, EventArgs args)
    {
        SoundManager.instance.Mute();
    }

    void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        SoundManager.instance.UnMute();
        // The next video is loaded as soon as one closes, so one can be ready for the next show.
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardBasedVideoId);
    }

    /// <summary>
    /// Opens the main-menu lesson tutorialPanels[index] once the main menu is loaded.
    /// </summary>
    public void StartTutorialMain(int index)
    {
        // The coroutine runs on the GameMaster, which survives scene loads, so it keeps waiting
        // across a load into the main menu.
        StartCoroutine(OpenTutorialMain(index));
    }

    IEnumerator OpenTutorialMain(int index)
    {
        MainCanvas mainCanvas = FindObjectOfType<MainCanvas>();
        // Polls once per frame until a MainCanvas exists, with no time limit.
        while (mainCanvas == null)
        {
            yield return null;
            mainCanvas = FindObjectOfType<MainCanvas>();
        }
        // The tutorial panel opens along with the chosen lesson; index must be within
        // tutorialPanels.
        mainCanvas.tutorialPanel.SetActive(true);
        mainCanvas.tutorialPanels[index].SetActive(true);
    }
}
