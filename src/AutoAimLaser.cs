/*
 * In Start it widens the player's AutoAim cone by aimAngleAddition, turns on that object's line
 * renderer and adds a Laser component to it.
 */
using UnityEngine;

public class AutoAimLaser : UNAid
{
    private AutoAim aimScript;
    public float aimAngleAddition;

    // Use this for initialization
    void Start()
    {
        aimScript = LevelManager.player.GetComponentInChildren<AutoAim>();
        aimScript.autoAimAngle += aimAngleAddition;
        aimScript.lr.enabled = true;
        aimScript.gameObject.AddComponent<Laser>();
    }

}
