/*
 * Holds a player's saved state as public fields with no logic of its own: coins, a level index,
 * four timestamps, two flag arrays, thirty named flags and a set of named float values, so the
 * code that fills and reads it sets any ranges or array lengths.
 */
using UnityEngine;
using System;
/// <summary>
/// Serializable lets serializers that honour it, such as Unity's, write and read these public
/// fields by name, so renaming one stops earlier saved data from mapping onto it.
/// </summary>
[Serializable]
public class PlayerData {
public int _coin;

public int _levelIndex;

/// <summary>
/// Until assigned, each DateTime holds DateTime.MinValue.
/// </summary>
public DateTime _mainMenuAdForGoldTime;
public DateTime _gameMenuAdForAidTime;
public DateTime _gameEndDoubleCoinTime;
public DateTime _afterLevelAdsTime;

/// <summary>
/// Arrays are null on a new instance until other code creates them at some length.
/// </summary>
public bool[] _tutorialsChecked;

public bool _electroSpark;
public bool _coldNova;
public bool _fire;
public bool _shield;
public bool _speedUp;
public bool _core;
public bool _magicOrbs;
public bool _spikes;
public bool _engineFuelPump;
public bool _autoAimLaser;
public bool _battleRam;
public bool _mitosis;
public bool _boronShell;
public bool _iceTouch;
public bool _shockPunch;
public bool _spreadingFire;
public bool _shieldGenerator;
public bool _cleanPage;
public bool _evasion;
public bool _lifesteal;
public bool _criticalDamage;
public bool _bonusBoy;
public bool _masterOfWisps;
public bool _winterMan;
public bool _lava;
public bool _zeus;
public bool _greaseOil;
public bool _vampire;
public bool _bonusBoss;
public bool _phantom;

public bool[] _levelLockStates;

/// <summary>
/// Floats start at 0 until assigned.
/// </summary>
public float _coreSpeedUpgrade;

public float _powerUpgrade;
public float _resistanceUpgrade;

public float _speedUpTimeUpgrade;
public float _speedUpAdditionUpgrade;
public float _speedUpChargeUpgrade;

public float _shieldQualityUpgrade;
public float _shieldRegenerationUpgrade;

public float _electroDamageUpgrade;
public float _electroChargeTimeUpgrade;
public float _electroBlastChargeAmountUpgrade;
public float _lightningJumpUpgrade;

public float _fireDamageUpgrade;
public float _burnTimeUpgrade;
public float _fireTrailUpgrade;
public float _fireBlastChargeAmountUpgrade;

public float _coldNovaRateUpgrade;
public float _coldSlowEffectUpgrade;
public float _coldDamageUpgrade;
public float _coldBlastChargeAmountUpgrade;

public float _orbCountUpgrade;
public float _orbSpeedUpgrade;
public float _magicOrbsBlastChargeAmountUpgrade;
public float _orbBlastDurationUpgrade;

public float _spikeDamageUpgrade;
public float _spikeResistanceUpgrade;
public float _spikesBlastDurationUpgrade;
public float _spikesBlastChargeAmountUpgrade;
}
