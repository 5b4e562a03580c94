/*
 * Start copies alteration into a shared static, and disabling the object resets it to zero.
 */
using UnityEngine;

public class GreaseOil : UNAid
{

    public float alteration;
    public static float npcRamAngleDecrease;
    void Start()
    {
        npcRamAngleDecrease = alteration;
    }

    void OnDisable()
    {
        npcRamAngleDecrease = 0;
    }

}
