/*
 * Gives the player a spike attack. Start applies the GameMaster upgrades to damage, resistance,
 * charge threshold and blast duration, copies them onto the player's PlayerControl, enlarges this
 * object, and spawns a hidden saw and a shine particle effect as children of the player. On each
 * unpaused frame, Update plays the shine once the player's blastCharge reaches the threshold. On
 * Left Shift or the PlayerControl.blastLaunch flag, it starts the Saw coroutine and resets the
 * charge. The saw is kept in a static field that is cleared on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Spikes : MonoBehaviour
{
    public float chargeAtAmount;
    public float blastDuration;
    public float sawRotationSpeed;
    public float sawDamage;
    public float spikeDamage;
    public GameObject sawPrefab;
    public GameObject blastShineEffPrefab;
    public AudioSource audioS;
    ParticleSystem blastShineEff;
    public static GameObject saw;

    void Start()
    {
        spikeDamage += GameMaster.SpikeDamageUpgrade;
        sawDamage+= GameMaster.SpikeDamageUpgrade;
        LevelManager.plyrCntrl.spikeDamage = spikeDamage;
        LevelManager.plyrCntrl.playerResistance += GameMaster.SpikeResistanceUpgrade;   
        // The threshold must be lowered before it is copied to the player below, so the player
        // sees the upgraded value.
        chargeAtAmount -= GameMaster.SpikesBlastChargeAmountUpgrade;
        blastDuration += GameMaster.SpikesBlastDurationUpgrade;
        LevelManager.plyrCntrl.blastAmount = chargeAtAmount;
        PlayerControl.spiked = true;
        // Scale grows by 0.14 for every 0.005 of damage upgrade. For example, an upgrade of 0.01
        // adds 0.28 to each axis.
        transform.localScale += Vector3.one * 0.14f * (GameMaster.SpikeDamageUpgrade / 0.005f);
        saw = Instantiate(sawPrefab, LevelManager.player.transform.position, Quaternion.identity, LevelManager.player.transform);
        blastShineEff = Instantiate(blastShineEffPrefab, LevelManager.player.transform.position, Quaternion.identity, LevelManager.player.transform).GetComponent<ParticleSystem>();
        blastShineEff.gameObject.transform.localScale *= 2;
        saw.SetActive(false);
    }
    void Update()
    {
        if (!LevelManager.isPaused)
        {
            if (LevelManager.plyrCntrl.blastCharge >= chargeAtAmount) { blastShineEff.Play(); }
            if(Input.GetKeyDown(KeyCode.LeftShift) || PlayerControl.blastLaunch)
            {
                if(LevelManager.plyrCntrl.blastCharge >= chargeAtAmount)
                {
                    StartCoroutine(Saw());
                    blastShineEff.Stop();
                    LevelManager.plyrCntrl.blastCharge = 0;
                    // The launch flag is cleared in both branches, so a request made without
                    // enough charge does not carry over to a later frame.
                    PlayerControl.blastLaunch = false;
                }
                else { PlayerControl.blastLaunch = false; }
            }
        }       
    }

    IEnumerator Saw()
    {
        audioS.Play();
        saw.SetActive(true);
        float timer = 0;
        while(timer < blastDuration)
        {
            // The spin step is applied once per frame and is not scaled by deltaTime, so the total
            // turn depends on frame rate while the duration is counted in seconds.
            saw.transform.Rotate(Vector3.up * sawRotationSpeed);
            timer += Time.deltaTime;
            yield return null;
        }
        saw.SetActive(false);
        audioS.Stop();
    }

    private void OnDestroy()
    {

        saw = null;
    }
}
