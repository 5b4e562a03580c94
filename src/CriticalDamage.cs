/*
 * Sets the player's critical chance and factor in Start, replacing any values already on the
 * player controller.
 */
using UnityEngine;

public class CriticalDamage : UNAid
{
    public float criticalChance;
    public float criticalFactor;
    void Start()
    {
        LevelManager.plyrCntrl.criticalChance = criticalChance;
        LevelManager.plyrCntrl.criticalFactor = criticalFactor;
    }
}
