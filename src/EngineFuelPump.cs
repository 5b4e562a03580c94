/*
 * Raises the player's power in Start and copies the result into tempPower, so both hold the
 * boosted value.
 */
using UnityEngine;

public class EngineFuelPump : UNAid
{
    public float addition;
    void Start()
    {
        LevelManager.plyrCntrl.power += addition;
        LevelManager.plyrCntrl.tempPower = LevelManager.plyrCntrl.power;
    }
}
