/*
 * Start writes alteration into BonusBoy.bonusTimeFactor, which BonusBehaviour uses to lengthen
 * bonus durations.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BonusBoss : UNAid
{
    public float alteration;

    void Start()
    {
        BonusBoy.bonusTimeFactor = alteration;
    }
}
