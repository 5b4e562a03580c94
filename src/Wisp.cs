using UnityEngine;

/// <summary>
/// Coin left by a dead enemy; the player collects it by touching its trigger.
/// </summary>
public class Wisp : MonoBehaviour
{
    public float coinGain;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 9)
        {
            LevelManager.coin += coinGain * MasterOfWisps.masterOfWispsFactor;
            SoundManager.instance.PlaySound(SoundManager.instance.wispCollectAudio[Random.Range(0, SoundManager.instance.wispCollectAudio.Length)]);
            // Inactive, so the limited pool can hand it out again.
            gameObject.SetActive(false);
        }
    }
}
