using UnityEngine;

public class BoronLayer : UNAid
{
    public float addition;

    // Use this for initialization
    void Start()
    {
        // Added once at start; several instances stack.
        LevelManager.plyrCntrl.playerResistance += addition;
    }

}
