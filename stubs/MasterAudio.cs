// Stand-in for the MasterAudio package: keeps and prints what would play, at the volumes kept by
// PersistentAudioSettings.
using System.Collections.Generic;
using UnityEngine;

public static class PersistentAudioSettings
{
    public static float? MixerVolume { get => Get("MixerVolume"); set => PlayerPrefs.SetFloat("MixerVolume", value ?? 1); }
    public static float? MusicVolume { get => Get("MusicVolume"); set => PlayerPrefs.SetFloat("MusicVolume", value ?? 1); }
    static float? Get(string key) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetFloat(key) : null;
}

public static class MasterAudio
{
    public static List<string> sounds = new();
    public static string playlist;

    public static void PlaySound(string name, float volume)
    {
        // MasterAudio itself plays the sound group of that name; this stub only records and prints
        // it.
        sounds.Add(name);
        Print("sound " + name, volume * (PersistentAudioSettings.MixerVolume ?? 1));
    }

    public static void StopAllOfSound(string name) => sounds.RemoveAll(s => s == name);

    public static void StartPlaylist(string name)
    {
        playlist = name;
        Print("playlist " + name, PersistentAudioSettings.MusicVolume ?? 1);
    }

    public static void StopAllPlaylists()
    {
        playlist = null;
        Debug.Log("MasterAudio: playlists stopped");
    }

    static void Print(string what, float volume) => Debug.Log("MasterAudio: " + what + (volume == 0 ? " muted" : " at volume " + volume));
}
