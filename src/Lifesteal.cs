/*
 * Applies a lifesteal perk once at start: the chance is overwritten, while the percent is added
 * to.
 */
using UnityEngine;

public class Lifesteal : UNAid
{
    public float addition;
    public float lifestealChance;
    private void Start()
    {
        LevelManager.plyrCntrl.lifestealChance = lifestealChance;
        LevelManager.plyrCntrl.lifestealPercent += addition;
    }
}
