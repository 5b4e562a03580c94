/*
 * On start, adds addition to the player's dodge chance if the player or a child has an Evasion
 * component.
 */
using UnityEngine;

public class Phantom : UNAid
{
    public float addition;

    private void Start()
    {
        if(LevelManager.player.GetComponentInChildren<Evasion>())
            LevelManager.plyrCntrl.dodgeChance += addition;
    }
}
