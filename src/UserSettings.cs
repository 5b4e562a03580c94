/*
 * Keeps SoundManager's music and sound switches and their volume values in PlayerPrefs. Awake
 * reads them or seeds defaults, and OnDestroy writes the current statics back and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UserSettings : MonoBehaviour
{    
    public void Awake()
    {
        
        // A missing key seeds music as on; a stored 0 means off and any other integer means on.
        if (!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetInt("music", 1);
            SoundManager.isMusicOn = true;
            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.GetInt("music") == 0)
            {
                SoundManager.isMusicOn = false;
            }
            else
            {
                SoundManager.isMusicOn = true;
            }
        }

        // Missing volume values are seeded as 0 and written to disk at once.
        if (!PlayerPrefs.HasKey("musicValue"))
        {
            PlayerPrefs.SetFloat("musicValue", 0);
            SoundManager.musicValue = 0;
            PlayerPrefs.Save();
        }
        else
        {
            SoundManager.musicValue = PlayerPrefs.GetFloat("musicValue");
        }


        // Same scheme as music: a missing key means on and a stored 0 means off.
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
            SoundManager.isSoundOn = true;
            PlayerPrefs.Save();
        }
        else
        {
            if (PlayerPrefs.GetInt("sound") == 0)
            {
                SoundManager.isSoundOn = false;
            }
            else
            {
                SoundManager.isSoundOn = true;
            }
        }


        if (!PlayerPrefs.HasKey("soundValue"))
        {
            PlayerPrefs.SetFloat("soundValue", 0);
            SoundManager.soundValue = 0;
            PlayerPrefs.Save();
        }
        else
        {
            SoundManager.soundValue = PlayerPrefs.GetFloat("soundValue");
        }

        
    }
    
    /// <summary>
    /// Flags are stored as 1 or 0, so Awake's zero check reads them back unchanged; the final Save
    /// writes all four keys to disk.
    /// </summary>
    public void OnDestroy()
    {        
        if (SoundManager.isMusicOn)
        {
            PlayerPrefs.SetInt("music",1);
        }
        else
        {
            PlayerPrefs.SetInt("music", 0);
        }

        PlayerPrefs.SetFloat("musicValue", SoundManager.musicValue);


        if (SoundManager.isSoundOn)
        {
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
        }

        PlayerPrefs.SetFloat("soundValue", SoundManager.soundValue);

        PlayerPrefs.Save();

    }




}
