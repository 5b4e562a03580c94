/*
 * Adds its amount to the player's dodge chance once, in Start.
 */
using UnityEngine;

public class Evasion : UNAid
{
    public float addition;

    void Start()
    {
        
        LevelManager.plyrCntrl.dodgeChance += addition;
    }
}
