/*
 * Holds the shared bonus time factor; each instance's Start overwrites it with its own alteration.
 */
using UnityEngine;

public class BonusBoy : UNAid
{
    public static float bonusTimeFactor;
    public float alteration;

    void Start()
    {
        BonusBoy.bonusTimeFactor = alteration;
    }
}
