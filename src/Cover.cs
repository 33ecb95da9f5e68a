/*
 * Runs the cover menu. The sound and music toggles start off when the stored volumes are zero and
 * write 1 or 0 back when changed. The settings panel opens and closes through a tween, and the
 * play button sends first-time players to help.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Cover : MonoBehaviour
{
    public Toggle music;
    public Toggle sound;
    bool isSettingOpen;
    void Start()
    {
        UITween.ShowTween("Cover");
        if (PersistentAudioSettings.MixerVolume == 0)
        {
            sound.isOn = false;
        }
        if (PersistentAudioSettings.MusicVolume == 0)
        {
            music.isOn = false;
        }
       
        // Called only for its side effects; the return value is discarded.
        Main.Sington();
    }

    public void OnSound(bool ison)
    {
        if (ison)
        {
            PersistentAudioSettings.MixerVolume = 1;
        }
        else
        {
            PersistentAudioSettings.MixerVolume = 0;
        }
    }

    public void OnMusic(bool ison)
    {
        if (ison)
        {
            PersistentAudioSettings.MusicVolume = 1;
        }
        else
        {
            PersistentAudioSettings.MusicVolume = 0;
        }
    }

    public void OnSetting()
    {

        if (!isSettingOpen)
        {
            isSettingOpen = true;
            UITween.ShowTween("Setting");
        }
        else
        {
            isSettingOpen = false;
            UITween.HideTween("Setting");
        }
    }

    public void OnCloseSetting()
    {
        isSettingOpen = false;
        UITween.HideTween("Setting");
    }
    public void OnHelp()
    {
        ChangeScene.StartChange("Help", 2);
    }

    public void OnPlayer()
    {
        // The FristTime flag is set on the first play, so only that visit goes to help instead of
        // scene select.
        if(PlayerPrefs.GetInt("FristTime",0)==0)
        {
            ChangeScene.StartChange("Help", 2);
            PlayerPrefs.SetInt("FristTime", 1);
        }
        else
        {
            ChangeScene.StartChange("SceneSelect", 2);
        }     
    }
}
