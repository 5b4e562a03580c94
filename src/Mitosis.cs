/*
 * Grows the player every unpaused frame, at a per-second rate that falls linearly as the scale
 * approaches 1 and stays constant above it.
 */
using UnityEngine;

public class Mitosis : UNAid
{
    private float regenAmount;
    PlayerControl pC;
    void Start()
    {
        pC = LevelManager.plyrCntrl;
    }

    // Update is called once per frame
    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if (pC.transform.localScale.x <= 1)
            {
                // At scale 0.5 the rate is 0.003846 per second; at scale 1 it drops to 0.001923,
                // matching the flat rate used above 1.
                regenAmount = (-pC.transform.localScale.x * 0.0038460f + 0.005769f);
            }
            else
            {
                regenAmount = 0.001923f;
            }
            LevelManager.plyrCntrl.EnlargePlayer(regenAmount * Time.deltaTime);
        }
    }
}
