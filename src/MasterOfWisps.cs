/*
 * Publishes a shared wisp factor while this aid exists, and resets it to 1 when the aid is
 * disabled.
 */
using UnityEngine;

public class MasterOfWisps : UNAid
{
    public float alterationFactor;
    public static float masterOfWispsFactor = 1;
    private void Start()
    {
        masterOfWispsFactor = alterationFactor;
    }
    private void OnDisable()
    {
        masterOfWispsFactor = 1;
    }
}
