/*
 * Keeps the mixer's music, match-music and effects volumes in step with two sliders and with
 * levels saved in PlayerPrefs. Start applies the saved levels, or 0 when none is saved, to both
 * the mixer and the sliders. The setters write the mixer and save the level. Muting and unmuting
 * drive all three mixer parameters, and unmuting reads the saved levels back.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{

    public AudioMixer masterMixer;

    public Slider music;
    public Slider sfx;

    public void Start()
    {
        //Set sliders accordingly//
        if (PlayerPrefs.HasKey("musicVol"))
        {
            masterMixer.SetFloat("musicVol", PlayerPrefs.GetFloat("musicVol"));
            masterMixer.SetFloat("matchMusicVol", PlayerPrefs.GetFloat("musicVol"));
            music.value = PlayerPrefs.GetFloat("musicVol");
        }
        else
        {
            masterMixer.SetFloat("musicVol", 0f);
            masterMixer.SetFloat("matchMusicVol", 0f);
            music.value = 0f;
        }

        if (PlayerPrefs.HasKey("gameEffectsVol"))
        {
            masterMixer.SetFloat("gameEffectsVol", PlayerPrefs.GetFloat("gameEffectsVol"));
            sfx.value = PlayerPrefs.GetFloat("gameEffectsVol");
        }
        else
        {
            masterMixer.SetFloat("gameEffectsVol", 0f);
            sfx.value = 0f;
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            // Resuming undoes MuteEverything by restoring the saved levels; a level never saved
            // reads as 0 from PlayerPrefs.GetFloat.
            UnmuteEverything();
        }
    }

    //This accounts for the fact that we mute the game when it loses focus and need to unmute it when the player returns//
    public void MuteEverything()
    {
        // -80 dB is the bottom of Unity's mixer fader range, so each group is silenced.
        masterMixer.SetFloat("musicVol", -80f);
        masterMixer.SetFloat("matchMusicVol", -80f);
        masterMixer.SetFloat("gameEffectsVol", -80f);
    }

    public void UnmuteEverything()
    {
        masterMixer.SetFloat("musicVol", PlayerPrefs.GetFloat("musicVol"));
        masterMixer.SetFloat("matchMusicVol", PlayerPrefs.GetFloat("musicVol"));
        masterMixer.SetFloat("gameEffectsVol", PlayerPrefs.GetFloat("gameEffectsVol"));
    }

    public void SetMusicVolume(float musicLvl)
    {
        masterMixer.SetFloat("musicVol", musicLvl);
        // matchMusicVol always mirrors musicVol; only musicVol is saved.
        masterMixer.SetFloat("matchMusicVol", musicLvl);
        PlayerPrefs.SetFloat("musicVol", musicLvl);
    }

    public void SetGameEffectsVolume(float sfxLvl)
    {
        masterMixer.SetFloat("gameEffectsVol", sfxLvl);
        PlayerPrefs.SetFloat("gameEffectsVol", sfxLvl);
    }
}
