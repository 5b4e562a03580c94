/*
 * Keeps one sound manager alive across scenes, plays effects on the first idle source of a small
 * pool, and drives the mixer's sound and music groups from settings stored in PlayerPrefs. Awake
 * keeps the first instance and destroys later copies. Load reads the settings into static fields
 * and OnEnable applies them. Mute and UnMute toggle the mixer, and Save writes the settings back
 * when a manager is destroyed.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{

    public AudioClip[] wispCollectAudio = new AudioClip[3];

    public AudioClip yellowHit, redHit, shooterHit, spikeHit, hydraHit, bonusHit, playerHitWall, metalRubbing, shotBlast, buttonClick, rejectedClick;

    public AudioSource[] audioSources; //Order: NPC, Player, Music

    public UnityEngine.Audio.AudioMixer masterAudioMixer;

    public static SoundManager instance;

    public static float soundValue, musicValue;

    public static bool isSoundOn, isMusicOn;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
            Destroy(gameObject);

        // Runs for duplicates too, before their deferred destruction.
        Load();
    }

    private void OnEnable()
    {
        // -80 dB is the mixer's usual floor and serves as silence.
        masterAudioMixer.SetFloat("soundVol", isSoundOn ? soundValue : -80);
        masterAudioMixer.SetFloat("musicVol", isMusicOn ? musicValue : -80);
    }

    public void Mute()
    {
        masterAudioMixer.SetFloat("soundVol", -80);
        masterAudioMixer.SetFloat("musicVol", -80);
    }
    public void UnMute()
    {
        // Only groups that are switched on are restored; a group that is switched off keeps its
        // muted level.
        if (isSoundOn)
            masterAudioMixer.SetFloat("soundVol", soundValue);

        if (isMusicOn)
            masterAudioMixer.SetFloat("musicVol", musicValue);
    }

    public void PlaySound(AudioClip audio, Vector3 pos, float volume, float scale, float spatialBlend)
    {
        // Only the first four sources are scanned, so the array needs at least four. When all four
        // are busy, the sound is dropped.
        for (int i = 0; i < 4; i++)
            if (!audioSources[i].isPlaying)
            {
                audioSources[i].transform.position = pos;
                audioSources[i].spatialBlend = spatialBlend;

                audioSources[i].volume = volume;
                // Larger objects sound lower: scale 1 gives pitch 1.572 and scale 2 gives 1.036.
                audioSources[i].pitch = (2.108f - 0.536f * scale);

                audioSources[i].PlayOneShot(audio);
                break;
            }
    }
    public void PlaySound(AudioClip audio)
    {
        for (int i = 0; i < 4; i++)
            if (!audioSources[i].isPlaying)
            {
                // Resets volume and pitch to 1 and plays flat 2D, without moving the source.
                audioSources[i].volume = audioSources[i].pitch = 1;
                audioSources[i].spatialBlend = 0;
                audioSources[i].PlayOneShot(audio);

                break;
            }
    }
    public void ButtonClickSound()
    {
        // Scales from 1.6 to 2.7 give pitches from about 1.25 down to 0.66.
        var p = Random.Range(1.6f, 2.7f);
        PlaySound(buttonClick, Vector3.zero, 1, p, 0);
    }
    public void RejectedSound()
    {
        var p = Random.Range(1.6f, 2.7f);
        PlaySound(rejectedClick, Vector3.zero, 1, p, 0);
    }
    public static void Save()
    {
        // Booleans are stored as the integers 1 or 0.
        if (isMusicOn)
            PlayerPrefs.SetInt("music", 1);
        else
            PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.SetFloat("musicValue", musicValue);

        if (isSoundOn)
            PlayerPrefs.SetInt("sound", 1);
        else
            PlayerPrefs.SetInt("sound", 0);
        PlayerPrefs.SetFloat("soundValue", soundValue);

        PlayerPrefs.Save();
    }
    public static void Load()
    {
        // Missing keys get the defaults (on, and 0 dB), which are written back at once. Any
        // nonzero stored integer reads as on.
        if (!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetInt("music", 1);
            isMusicOn = true;

            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.GetInt("music") == 0) isMusicOn = false;
            else isMusicOn = true;
        }

        if (!PlayerPrefs.HasKey("musicValue"))
        {
            PlayerPrefs.SetFloat("musicValue", 0);
            musicValue = 0;

            PlayerPrefs.Save();
        }
        else
            musicValue = PlayerPrefs.GetFloat("musicValue");

        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
            isSoundOn = true;

            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.GetInt("sound") == 0) isSoundOn = false;
            else isSoundOn = true;
        }


        if (!PlayerPrefs.HasKey("soundValue"))
        {
            PlayerPrefs.SetFloat("soundValue", 0);
            soundValue = 0;

            PlayerPrefs.Save();
        }
        else
            soundValue = PlayerPrefs.GetFloat("soundValue");
    }
    public void OnDestroy()
    {
        // Duplicates destroyed in Awake also save, writing the same static values.
        Save();
    }
}
