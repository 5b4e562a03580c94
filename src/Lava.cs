/*
 * Sets a static lava damage factor shared by all lava: it becomes alteration at Start when Fire
 * mode is on, and goes back to 1 whenever any Lava object is disabled.
 */
using UnityEngine;

public class Lava : UNAid
{
    public static float lavaDamageChangeFactor = 1;
    public float alteration;

    private void Start()
    {
        if (GameMaster.Fire) { lavaDamageChangeFactor = alteration; }
    }

    private void OnDisable()
    {
        lavaDamageChangeFactor = 1;
    }

}
