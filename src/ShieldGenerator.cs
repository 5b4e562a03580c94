/*
 * Adds addition to the player's shield regeneration once, on start.
 */
using UnityEngine;

public class ShieldGenerator : UNAid
{
    public float addition;

    private void Start()
    {
        LevelManager.plyrCntrl.shieldRegen += addition;
    }
}
