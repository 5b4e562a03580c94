/*
 * At Start, copies this aid's lifesteal chance and amount into the player controller, but only
 * when the player has a Lifesteal child.
 */
using UnityEngine;

public class Vampire : UNAid
{

    public float lifestealChance;
    public float lifestealAmount;

    void Start()
    {
        if (LevelManager.player.GetComponentInChildren<Lifesteal>())
        {
            LevelManager.plyrCntrl.lifestealChance = lifestealChance;
            LevelManager.plyrCntrl.lifestealPercent = lifestealAmount;
        }
    }


}
