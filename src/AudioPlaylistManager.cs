/*
 * Plays a playlist of music clips loaded from Resources by name, handing each one to AudioManager
 * for a cross-fade. Each name has an on/off flag in PlayerPrefs under the key prefix plus the
 * name, and a missing key counts as on. Start plays the first enabled clip, FixedUpdate moves on
 * once the current track is within FadeTime of its end, and GetNewClip wraps around the list. The
 * component's enabled flag doubles as IsPlayingClip, and AudioManager.Instance must exist before
 * Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioPlaylistManager : MonoBehaviour
{
    private static AudioPlaylistManager instance;
    public static AudioClip ActualPlayedClip { get; private set; }
    public static int ActualPlayedClipIndex { get; private set; }
    [SerializeField]
    private string playerPrefsPlaylistIndex;
    [SerializeField]
    private string filePath;
    [SerializeField]
    private List<string> musicNames;
    public static List<string> MusicNames { get { return instance.musicNames; } }

    [SerializeField]
    private List<float> musicVolumeModification;

    /// <summary>
    /// AudioManager id of the current track; -1 makes the first cross-fade's fade-out match
    /// nothing.
    /// </summary>
    private static int actualPlayedClipAudioManagerID = -1;

    public static bool IsPlayingClip { get { return instance.enabled; } }

    // Use this for initialization
    void Start()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            ActualPlayedClipIndex = 0;
            for (int i = 0; i < musicNames.Count; i++)
            {
                if (!PlayerPrefs.HasKey(playerPrefsPlaylistIndex + musicNames[i]) || PlayerPrefs.GetInt(playerPrefsPlaylistIndex + musicNames[i], 1) == 1)
                {
                    ActualPlayedClipIndex = i;
                    SetNewClip(i);
                    break;//start first activated clip
                }
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
            
    private void FixedUpdate()
    {
        // Switching FadeTime seconds before the end lets the new track fade in while the old one
        // fades out over its tail.
        if (AudioManager.GetMusicAudioSource(actualPlayedClipAudioManagerID) != null
            && AudioManager.GetMusicAudioSource(actualPlayedClipAudioManagerID).time > AudioManager.GetMusicAudioSource(actualPlayedClipAudioManagerID).clip.length - AudioManager.Instance.FadeTime)
        {
            GetNewClip();
        }
    }

    private void GetNewClip()
    {
        int i = ActualPlayedClipIndex + 1;
        // The loop ends when i returns to the current index, which SetNewClip forces by setting
        // that index to i, so at most one clip is picked; if none is on, it scans once around and
        // stops.
        while (i != ActualPlayedClipIndex)
        {            
            if (i >= musicNames.Count)
            {
                i = 0;
            }
            else if (!PlayerPrefs.HasKey(playerPrefsPlaylistIndex + musicNames[i]) || PlayerPrefs.GetInt(playerPrefsPlaylistIndex + musicNames[i], 1) == 1)
            {
                SetNewClip(i);
            }
            else
            {
                i++;
            }
        }
        enabled &= ActualPlayedClip != null;//false if actual played clip do not work and no other activated clip is found
    }

    private void SetNewClip(int index)
    {
        ActualPlayedClipIndex = index;
        // Unloads assets nothing references before the next clip is loaded.
        Resources.UnloadUnusedAssets();
        ActualPlayedClip = Resources.Load(filePath + musicNames[index]) as AudioClip;
        if (ActualPlayedClip != null)
        {
            // If a clip fails to load, the old track and the enabled flag are left as they were.
            actualPlayedClipAudioManagerID = AudioManager.CrossFadeMusic(ActualPlayedClip, actualPlayedClipAudioManagerID, musicVolumeModification[index]);
            enabled = true;
        }
    }

    public static void PlayClip(string musicName)
    {
        PlayClip(MusicNames.FindIndex(obj => obj == musicName));
    }

    public static void PlayClip(int musicIndex)
    {
        if (musicIndex >= 0 && musicIndex < MusicNames.Count)
            instance.SetNewClip(musicIndex);
    }

    public static void PlayClip()
    {
        // Restarts the current clip if it is still on; otherwise moves to the next enabled one.
        if (PlayerPrefs.GetInt(instance.playerPrefsPlaylistIndex + instance.musicNames[ActualPlayedClipIndex], 1) == 1)
            PlayClip(ActualPlayedClipIndex);
        else
            instance.GetNewClip();
    }

    public static void ChangeClipStatus(int musicIndex, bool active)
    {
        if (musicIndex < instance.musicNames.Count)
            ChangeClipStatus(instance.musicNames[musicIndex], active);
    }

    public static void ChangeClipStatus(string musicName, bool active)
    {
        PlayerPrefs.SetInt(instance.playerPrefsPlaylistIndex + musicName, active ? 1 : 0);
        // Turning off the clip that is playing now skips to the next enabled one at once.
        if (!active && AudioPlaylistManager.ActualPlayedClip!=null && musicName == AudioPlaylistManager.ActualPlayedClip.name)
            instance.GetNewClip();
    }

    public static bool GetClipStatus(int musicIndex)
    {
        return musicIndex < instance.musicNames.Count && GetClipStatus(instance.musicNames[musicIndex]);
    }

    public static bool GetClipStatus(string musicName)
    {
        return PlayerPrefs.GetInt(instance.playerPrefsPlaylistIndex + musicName, 1) == 1;
    }
}
