/*
 * Keeps one persistent audio hub that owns the music tracks, the 2D sound sources and the saved
 * volume levels. Each music track is an AudioSource added to this object with an integer id and a
 * target volume. Update eases every track toward its target and then clamps it under a shared cap,
 * which FixedUpdate lowers while a playing character or visitor source is near the listener. Sound
 * and music levels live in static fields, are loaded from PlayerPrefs in Awake and saved again on
 * each change. The static methods reach state through Instance, so the first instance's Awake must
 * have run before they are called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Characters;

/// <summary>
/// Note: The audio listener of the main camera should be disabled, cause the position of this audio listener
/// should be used for distance measurement to the character transforms
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake; later copies destroy themselves, so every static method works
    /// on that first object's lists.
    /// </summary>
    public static AudioManager Instance;

    /// <summary>
    /// If you want to set an specific audio listener, then use it. Else use the audio listener attacht to main camera
    /// (you have to deactivate the component)
    /// </summary>
    [SerializeField]
    private AudioListener audioListener;

    /// <summary>
    /// Seconds a fade takes when the target is at full scale (volumeMusic times
    /// musicMasterVolumeFactor); zero or less makes fades jump straight to their targets.
    /// </summary>
    public float FadeTime;

    /// <summary>
    /// Ambient sources that ChangeSoundVolume enables, disables and rescales; nothing in this class
    /// creates or destroys them.
    /// </summary>
    private List<AudioSource> ambientAudioSources;

    /// <summary>
    /// PlayerPrefs key for the music level; LoadAudioSettings reads it and ChangeMusicVolume writes
    /// it.
    /// </summary>
    [SerializeField]
    private string playerPrefsSaveIndexMusic;

    /// <summary>
    /// PlayerPrefs key for the sound level; LoadAudioSettings reads it and ChangeSoundVolume writes
    /// it.
    /// </summary>
    [SerializeField]
    private string playerPrefsSaveIndexSound;

    /// <summary>
    /// Tracks started by FadeInMusic and looked up by Id; ChangeFadeVolume removes an entry once a
    /// track marked by FadeOutMusic has faded to zero.
    /// </summary>
    private List<AudioManagerSource> audioManagerMusicSources;

    /// <summary>
    /// Callbacks waiting for a clip's length to pass, counted down each frame by
    /// HandleSoundClipEvents.
    /// </summary>
    private List<SoundClipEvent> soundClipEvents;

    [HeaderAttribute("Some Sounds...")]
    [SerializeField]
    public AudioClip SoundCanTrain;
    public AudioClip SoundCoinsAdded;
    public AudioClip SoundMoneyAdded;
    public AudioClip SoundCounterMoneyIncreased;
    public AudioClip SoundXPAdded;
    public AudioClip SoundPopup;
    public AudioClip SoundWobble;
    public AudioClip SoundTimeCounter;

    /// <summary>
    /// Scales every music target, the fade step and the ducked level in UpdateOverallMusicVolume.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float musicMasterVolumeFactor;

    /// <summary>
    /// Cap currently applied to every music source; ChangeFadeVolume moves it toward
    /// newOverallMaxMusicVolume.
    /// </summary>
    private float overallMaxMusicVolume = 1.0f;
    /// <summary>
    /// Cap the applied one is heading to, recomputed on every FixedUpdate.
    /// </summary>
    private float newOverallMaxMusicVolume = 1.0f;
    /// <summary>
    /// Cap set through ForceOverallMaxMusicVolume; the ducked level is never allowed above it.
    /// </summary>
    private float forcedOverallMaxMusicVolume = 1.0f;

    //save status of sound and music activation
    static private bool musicActive;
    static private bool soundActive;

    /// <summary>
    /// Last positive level set; muting leaves it unchanged, so unmuting rescales from it, and the
    /// Get methods hide it behind the active flags.
    /// </summary>
    static private float volumeMusic;
    static private float volumeSound;

    /// <summary>
    /// 2D sources from the PlaySound overloads; entries stay after their components are destroyed
    /// until CleanSoundAudioSources drops them.
    /// </summary>
    private List<AudioSource> soundAudioSources = new List<AudioSource>();

    /// <summary>
    /// Next music id handed out by FadeInMusic; ids start at 0 and only grow, so -1 never matches a
    /// track.
    /// </summary>
    private int newId;

    [HeaderAttribute("Lower Music Volume when...")]
    [SerializeField]
    private bool NearbyCircusCharacterMusicLow = true;
    [SerializeField]
    private bool NearbyVisitorsMusicLow = true;


    public AudioClip SoundConfettiAdded;

    public static List<AudioSource> AmbientAudioSources
    {
        get { return AudioManager.Instance.ambientAudioSources; }
        // Assigning a non-empty list reapplies the current sound state to it: enabled while sound
        // is on, disabled while it is off. The ratio in that call is 1, so volumes keep their
        // level, but the sound value is saved to PlayerPrefs again.
        set { AudioManager.Instance.ambientAudioSources = value; if (AudioManager.Instance.ambientAudioSources.Count > 0) ChangeSoundVolume(soundActive ? volumeSound : 0.0f); }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            // The lists must exist before LoadAudioSettings, since the volume changes it triggers
            // loop over them; the empty ambient list also keeps the property setter from applying
            // volumes yet.
            soundClipEvents = new List<SoundClipEvent>();
            audioManagerMusicSources = new List<AudioManagerSource>();
            AmbientAudioSources = new List<AudioSource>();
            LoadAudioSettings();
        }
        else
        {
            // A second manager keeps the first one: it drops destroyed entries from the first
            // instance's ambient list and then removes its own object.
            for (int i = AmbientAudioSources.Count - 1; i >= 0; i--)
            {
                if (AmbientAudioSources[i] == null)
                    AmbientAudioSources.RemoveAt(i);
            }
            Destroy(gameObject);
        }
    }

    public static void ForceOverallMaxMusicVolume(float newForcedOverallMaxMusicVolume)
    {
        // Sets the target cap at once; the next FixedUpdate still lowers it to the ducked level
        // while something is near, and ChangeFadeVolume eases the applied cap toward it.
        AudioManager.Instance.forcedOverallMaxMusicVolume = AudioManager.Instance.newOverallMaxMusicVolume = newForcedOverallMaxMusicVolume;
    }

    private void LoadAudioSettings()
    {
        // With no saved key the volume defaults to full. A saved 0 mutes from full, so tracks
        // started while muted keep their target.
        volumeMusic = 1.0f;
        // The sound level is stored before ChangeSoundVolume runs, so the ratio there is 1 and the
        // call only sets the active flag and enables or disables sources.
        volumeSound = PlayerPrefs.GetFloat(playerPrefsSaveIndexSound, 1.0f);
        // volumeMusic is 1 here, so the saved value becomes the level directly; a saved 0 only
        // clears musicActive.
        ChangeMusicVolume(PlayerPrefs.GetFloat(playerPrefsSaveIndexMusic, 1.0f));
        ChangeSoundVolume(volumeSound);
    }

    void Update()
    {
        HandleSoundClipEvents();
        ChangeFadeVolume();
    }

    private void FixedUpdate()
    {
        // The ducking check runs on the physics tick; Update applies the eased cap every frame.
        UpdateOverallMusicVolume();
    }

    private void UpdateOverallMusicVolume()
    {
        // The listener is looked up lazily, and the check is skipped until one exists in the
        // scene.
        if (audioListener == null)
        {
            audioListener = FindObjectOfType<AudioListener>();
            if (audioListener == null)
                return;
        }
        bool nearbyObject = false;
        Vector3 cameraPosition = CameraController.CameraTransform.position;

        if (NearbyCircusCharacterMusicLow)
        {
            //Check whether there are any character near to reduce the music volume
            foreach (var character in CircusCharacterManager.GetCharacterTransforms())
            {
                // A source counts as near when it is playing and the listener is within three
                // quarters of its maxDistance; with maxDistance 10, that means 7.5 units or less.
                if (character != null && character.gameObject.GetComponent<AudioSource>() != null && character.gameObject.GetComponent<AudioSource>().isPlaying
                    && Vector3.Distance(audioListener.transform.position, character.transform.position) <= character.gameObject.GetComponent<AudioSource>().maxDistance * 0.75f)
                {
                    nearbyObject = true;
                    break;
                }
            }
            if (!nearbyObject)
            {
                foreach (var character in CircusCharacterManager.GetCharacterTransforms())
                {
                    if (character != null && character.gameObject.GetComponent<AudioSource>() != null && character.gameObject.GetComponent<AudioSource>().isPlaying
                        && Vector3.Distance(audioListener.transform.position, character.transform.position) <= character.gameObject.GetComponent<AudioSource>().maxDistance * 0.75f)
                    {
                        nearbyObject = true;
                        break;
                    }
                }
            }
        }
        if (!nearbyObject && NearbyVisitorsMusicLow)
        {
            //Check whether the building Visitor are in the area of to reduce the music volume
            foreach (var visitor in VisitorManager.activeCharacter)
            {
                if (visitor != null && visitor.gameObject.GetComponent<AudioSource>() != null && visitor.gameObject.GetComponent<AudioSource>().isPlaying
                    && Vector3.Distance(audioListener.transform.position, visitor.transform.position) <= visitor.gameObject.GetComponent<AudioSource>().maxDistance * 0.75f)
                {
                    nearbyObject = true;
                    break;
                }
            }
        }
        if (nearbyObject)
        {
            // The ducked cap is 0.2 times the master factor but never above the forced cap: with
            // factor 0.5 it is 0.1, while a forced cap of 0.05 stays at 0.05.
            if (forcedOverallMaxMusicVolume > 0.2f * musicMasterVolumeFactor)
                newOverallMaxMusicVolume = 0.2f * musicMasterVolumeFactor;
            else
                newOverallMaxMusicVolume = forcedOverallMaxMusicVolume;
        }
        else
            newOverallMaxMusicVolume = forcedOverallMaxMusicVolume;
    }

    private void HandleSoundClipEvents()
    {
        for (var i = 0; i < soundClipEvents.Count; i++)
        {
            // Timers count down in frame time; a callback fires on the first frame its timer
            // reaches zero, and then its delegate is cleared and the entry dropped.
            soundClipEvents[i].Timer -= Time.deltaTime;
            if (soundClipEvents[i].Timer <= 0.0f)
            {
                List<EventDelegate> delegates = new List<EventDelegate>();
                delegates.Add(soundClipEvents[i].ClipEvent);
                // EventDelegate.Execute takes a list, so the single delegate is wrapped in one.
                EventDelegate.Execute(delegates);
                soundClipEvents[i].ClipEvent.Clear();
                soundClipEvents.RemoveAt(i);
            }
        }

    }

    /// <summary>
    /// A pending callback whose Timer starts at the clip length and whose delegate runs when the
    /// timer reaches zero; Clip is stored but not read in this class.
    /// </summary>
    private class SoundClipEvent
    {
        public AudioClip Clip;
        public EventDelegate ClipEvent;
        public float Timer;
    }

    private void ChangeFadeVolume()
    {
        for (var i = 0; i < audioManagerMusicSources.Count; i++)
        {
            if (audioManagerMusicSources[i].Source.volume < audioManagerMusicSources[i].VolumeValue)
            {
                // The step is deltaTime / FadeTime scaled by the music level and master factor, so
                // a full-scale target takes FadeTime seconds: FadeTime 2, volumeMusic 1 and factor
                // 0.5 give 0.25 per second, reaching 0.5 in 2 s, and lower targets arrive sooner.
                audioManagerMusicSources[i].Source.volume += Time.deltaTime * (1.0f / FadeTime) * volumeMusic * musicMasterVolumeFactor;
                if (audioManagerMusicSources[i].Source.volume >= audioManagerMusicSources[i].VolumeValue || FadeTime <= 0.0f)
                    audioManagerMusicSources[i].Source.volume = audioManagerMusicSources[i].VolumeValue;
            }
            else if (audioManagerMusicSources[i].Source.volume > audioManagerMusicSources[i].VolumeValue)
            {
                audioManagerMusicSources[i].Source.volume -= Time.deltaTime * (1.0f / FadeTime) * volumeMusic * musicMasterVolumeFactor;
                if (audioManagerMusicSources[i].Source.volume <= audioManagerMusicSources[i].VolumeValue || FadeTime <= 0.0f)
                {
                    audioManagerMusicSources[i].Source.volume = audioManagerMusicSources[i].VolumeValue;
                    // Only tracks marked by FadeOutMusic are destroyed, and only after they reach
                    // their zero target; FadeMusic to zero just keeps a track silent.
                    if (audioManagerMusicSources[i].DestroyAfterFading)
                    {
                        Destroy(audioManagerMusicSources[i].Source);
                        audioManagerMusicSources.RemoveAt(i);
                    }
                }
            }
        }

        if (newOverallMaxMusicVolume > overallMaxMusicVolume)
        {
            overallMaxMusicVolume += Time.deltaTime * 2.0f;//go back to soft volume in 0.5s
            if (overallMaxMusicVolume > newOverallMaxMusicVolume)
                overallMaxMusicVolume = newOverallMaxMusicVolume;
        }
        else if (newOverallMaxMusicVolume < overallMaxMusicVolume)
        {
            overallMaxMusicVolume -= Time.deltaTime * 2.0f;//go to soft volume in 0.5s
            if (overallMaxMusicVolume < newOverallMaxMusicVolume)
                overallMaxMusicVolume = newOverallMaxMusicVolume;
        }

        // The cap is applied after the fade step, so a rising track climbs at the slower of its
        // fade rate and the cap's rate, and no track plays above the cap.
        for (var i = 0; i < audioManagerMusicSources.Count; i++)
        {
            if (audioManagerMusicSources[i].Source.volume > overallMaxMusicVolume)
                audioManagerMusicSources[i].Source.volume = overallMaxMusicVolume;
        }
    }

    /// <summary>
    /// One music track: Source plays it, VolumeValue is the target ChangeFadeVolume eases toward,
    /// and DestroyAfterFading removes it once it reaches zero.
    /// </summary>
    private class AudioManagerSource
    {
        public int Id;
        public AudioSource Source;
        public float VolumeValue;
        public bool DestroyAfterFading;
    }

    #region static methods

    /// <returns>id to fade out something og to fade to something different</returns>
    public static int FadeInMusic(AudioClip audioClip, float volumeModification = 1.0f)
    {
        // Each track gets its own looping AudioSource on this object, starting silent so the fade
        // in Update brings it up; priority 0 is Unity's most important level.
        AudioSource audioSource = (AudioSource)Instance.gameObject.AddComponent(typeof(AudioSource));
        audioSource.clip = audioClip;
        audioSource.loop = true;
        audioSource.volume = 0;
        audioSource.priority = 0;
        audioSource.Play();
        // Example target: volumeModification 0.8, volumeMusic 1 and master factor 0.5 give 0.4.
        AudioManagerSource musicSource = new AudioManagerSource();
        musicSource.Id = Instance.newId;
        musicSource.Source = audioSource;
        // While music is off the source is disabled like the other music sources and keeps its target.
        musicSource.VolumeValue = volumeModification * volumeMusic * Instance.musicMasterVolumeFactor;
        audioSource.enabled = musicActive;
        musicSource.DestroyAfterFading = false;
        Instance.audioManagerMusicSources.Add(musicSource);
        Instance.newId++;
        return musicSource.Id;
    }

    public static void FadeOutMusic(int id)
    {
        int index = -1;
        for (int j = 0; j < AudioManager.Instance.audioManagerMusicSources.Count; j++)
        {
            if (AudioManager.Instance.audioManagerMusicSources[j].Id == id)
            {
                index = j;
                break;
            }
        }
        // Unknown ids, including -1, leave every track untouched.
        if (index >= 0 && index < Instance.audioManagerMusicSources.Count)
        {
            // A target of 0 plus the flag makes ChangeFadeVolume fade the track out and then
            // destroy its source.
            Instance.audioManagerMusicSources[index].DestroyAfterFading = true;
            Instance.audioManagerMusicSources[index].VolumeValue = 0.0f;
        }
    }

    public static int CrossFadeMusic(AudioClip audioClip, int id, float volumeModification = 1.0f)
    {
        // Both changes are only targets, so the old track fades out while the new one fades in
        // over the same frames.
        FadeOutMusic(id);
        return FadeInMusic(audioClip, volumeModification);
    }

    public static void FadeMusic(int id, float volumeModification)
    {
        int index = -1;
        for (int j = 0; j < AudioManager.Instance.audioManagerMusicSources.Count; j++)
        {
            if (AudioManager.Instance.audioManagerMusicSources[j].Id == id)
            {
                index = j;
                break;
            }
        }
        if (index >= 0 && index < Instance.audioManagerMusicSources.Count)
        {
            // This only retargets the volume; the fade speed in ChangeFadeVolume and the shared
            // cap still apply.
            Instance.audioManagerMusicSources[index].VolumeValue = volumeModification * volumeMusic * Instance.musicMasterVolumeFactor;
        }
    }

    public static AudioSource GetMusicAudioSource(int audioManagerID)
    {
        foreach (AudioManagerSource audioManagerSource in AudioManager.Instance.audioManagerMusicSources)
        {
            // Returns null for unknown ids and for tracks whose source is destroyed or has no
            // clip.
            if (audioManagerSource != null && audioManagerSource.Source != null && audioManagerSource.Source.clip != null && audioManagerSource.Id == audioManagerID)
                return audioManagerSource.Source;
        }
        return null;
    }

    public static void ChangeMusicVolume(float newVolume)
    {
        if (newVolume > 0.0f)
        {
            musicActive = true;
            //scale the current volume with the new xml value
            float scaleFacrtorForXMLMaxVol = (volumeMusic > 0.0f) ? (newVolume / (volumeMusic)) : 1.0f;
            //change volume of playing music sources
            for (var i = 0; i < Instance.audioManagerMusicSources.Count; i++)
            {
                // Unmuting enables every track and rescales both its target and current volume by
                // new over old: going from 0.5 to 1.0 doubles a 0.3 target to 0.6.
                Instance.audioManagerMusicSources[i].Source.enabled = true;
                Instance.audioManagerMusicSources[i].VolumeValue *= scaleFacrtorForXMLMaxVol;
                Instance.audioManagerMusicSources[i].Source.volume *= scaleFacrtorForXMLMaxVol;
            }
            volumeMusic = newVolume;
        }
        else
        {
            // Muting only disables sources and leaves volumeMusic and the targets as they were, so
            // the next positive level rescales from the last one.
            musicActive = false;
            //mute all playing music sources
            for (var i = 0; i < Instance.audioManagerMusicSources.Count; i++)
            {
                Instance.audioManagerMusicSources[i].Source.enabled = false;
            }
        }
        // The raw value is saved even when it is 0, so a muted state is restored by
        // LoadAudioSettings.
        PlayerPrefs.SetFloat(Instance.playerPrefsSaveIndexMusic, newVolume);
    }

    public static void ChangeSoundVolume(float newVolume)
    {
        if (newVolume > 0.0f)
        {
            soundActive = true;
            //enable sound audio sources
            foreach (var audioSource in Instance.soundAudioSources)
            {
                // 2D sounds are re-enabled but not rescaled; only ambient sources follow the
                // ratio.
                if (audioSource != null)
                    audioSource.enabled = true;
            }
            //scale the current volume with the new xml value
            float scaleFacrtorForXMLMaxVol = (volumeSound > 0.0f) ? (newVolume / (volumeSound)) : 1.0f;
            //enable and change volume of playing ambient sound sources
            foreach (var audioSource in AudioManager.Instance.ambientAudioSources)
            {
                if (audioSource != null)
                {
                    audioSource.enabled = true;
                    // Example: going from 0.5 to 0.25 halves each ambient source's volume.
                    audioSource.volume *= scaleFacrtorForXMLMaxVol;
                }
            }
            volumeSound = newVolume;
        }
        else
        {
            // As with music, muting keeps volumeSound, so the next change rescales from it.
            soundActive = false;
            //mute all sound sources
            foreach (var audioSource in Instance.soundAudioSources)
            {
                if (audioSource != null)
                    audioSource.enabled = false;
            }
            //mute all playing ambient sound sources
            foreach (var audioSource in AudioManager.Instance.ambientAudioSources)
            {
                if (audioSource != null)
                    audioSource.enabled = false;
            }
        }
        PlayerPrefs.SetFloat(Instance.playerPrefsSaveIndexSound, newVolume);
    }

    public static float GetMusicVolume()
    {
        // Reports 0 while muted even though the last level is kept.
        return musicActive ? volumeMusic : 0.0f;
    }

    public static float GetSoundVolume()
    {
        return soundActive ? volumeSound : 0.0f;
    }

    //2D global sound function
    public static void PlaySound(AudioClip audioClip, float volumeModificator = 1.0f, bool loop = false)
    {
        // Drops destroyed or clip-less entries before a new source is added.
        Instance.CleanSoundAudioSources();
        // While sound is off, nothing is created, so the clip stays silent even if sound is turned
        // on later.
        if (soundActive)
        {
            AudioSource audioSource = (AudioSource)Instance.gameObject.AddComponent(typeof(AudioSource));
            audioSource.priority = 1;
            audioSource.clip = audioClip;
            audioSource.loop = loop;
            // The volume is fixed when the source is created; later sound changes only enable or
            // disable it.
            audioSource.volume = volumeModificator * volumeSound;
            
            audioSource.Play();
            if (!loop)
                Destroy(audioSource, audioClip.length + 1);
            Instance.soundAudioSources.Add(audioSource);
        }
    }
    public void PlaySoundEffect(AudioClip audioClip)
    {
        PlaySound(audioClip);
    }
    public void PlayLoopingSoundEffect(AudioClip audioClip)
    {
        PlaySound(audioClip, 1.0f, true);
    }

    public static void PlaySound(AudioClip audioClip, EventDelegate eventAfterPlaying, float volumeModificator = 1.0f, bool loop = false)
    {
        Instance.CleanSoundAudioSources();

        // The callback is queued before the sound check, so it still fires after the clip's length
        // while sound is off and nothing plays.
        SoundClipEvent clipEvent = new SoundClipEvent();
        clipEvent.Clip = audioClip;
        clipEvent.ClipEvent = eventAfterPlaying;
        // The timer uses the clip length only, so for a looping clip the callback fires after the
        // first pass.
        clipEvent.Timer = audioClip.length;
        Instance.soundClipEvents.Add(clipEvent);

        if (soundActive)
        {
            AudioSource audioSource = (AudioSource)Instance.gameObject.AddComponent(typeof(AudioSource));
            audioSource.priority = 1;
            audioSource.clip = audioClip;
            audioSource.loop = loop;
            audioSource.volume = volumeModificator * volumeSound;

            audioSource.Play();
            if (!loop)
                Destroy(audioSource, audioClip.length + 1);
            Instance.soundAudioSources.Add(audioSource);
        }
    }

    public static void StopAll2DSounds()
    {
        foreach (AudioSource audioSource in Instance.soundAudioSources)
        {
            // Only 2D sources from PlaySound are in this list; music tracks and 3D sounds keep
            // playing.
            if (audioSource != null && audioSource.clip != null)
                audioSource.Stop();
        }
    }

    public static void Stop2DSound(string soundName)
    {
        foreach (AudioSource audioSource in Instance.soundAudioSources)
        {
            // Matches by clip name, so every playing 2D source of that clip stops.
            if (audioSource != null && audioSource.clip != null && audioSource.clip.name == soundName && audioSource.isPlaying)
                audioSource.Stop();
        }
    }

    public void StopAll2DSoundEffects()
    {
        StopAll2DSounds();
    }

    /// <summary>
    /// 2D global sound with delay
    /// </summary>
    public static void PlaySound(AudioClip audioClip, float delay, float volumeModificator, bool loop = false)
    {
        // volumeModificator has no default in this overload, so a call with a single float after
        // the clip binds to the first overload as a volume, not a delay.
        Instance.CleanSoundAudioSources();
        if (soundActive)
        {
            AudioSource audioSource = (AudioSource)Instance.gameObject.AddComponent(typeof(AudioSource));
            audioSource.priority = 1;
            audioSource.clip = audioClip;
            audioSource.loop = loop;
            audioSource.volume = volumeModificator * volumeSound;
            audioSource.PlayDelayed(delay);
            if (!loop)
                Destroy(audioSource, delay + audioClip.length + 1);
            Instance.soundAudioSources.Add(audioSource);
        }
    }

    //3D location sound functions (sounds of one gameobject will gehts louder and smaller far away of the objects (effect of audiolistner))
    /// <summary>
    /// Play a simple sound
    /// </summary>
    /// <param name="clip">sound of audio</param>
    /// <param name="audioSource">a new or existed audiosource</param>
    /// <param name="loopSound">is sound looped?</param>
    /// <param name="maxDistance">maximal distance that others can hear the sound</param>
    /// <param name="delay">Delai time before the sound starts</param>
    public static void Play3DSound(AudioSource audioSource, AudioClip clip, bool loopSound = true, float maxDistance = 10, float delay = 0.0f)
    {
        // The given source is reused and is not tracked, given a volume, made spatial or destroyed
        // here, so its own settings decide how it sounds.
        if (clip != null && audioSource != null && GetSoundVolume() > 0.0f)
        {
            // Stopping first replaces whatever clip the source was playing.
            audioSource.Stop();
            audioSource.maxDistance = maxDistance;
            audioSource.loop = loopSound;
            audioSource.clip = clip;
            audioSource.PlayDelayed(delay);
        }
    }

    public static void Play3DSound(Transform transform, AudioClip clip, bool loopSound = true, float maxDistance = 10, float delay = 0.0f, int priority = 1)
    {
        if (clip != null && GetSoundVolume() > 0.0f)
        {
            // Each call adds a new component, so overlapping calls layer; it is not added to
            // soundAudioSources, so ChangeSoundVolume and the 2D stop methods do not reach it.
            AudioSource asource = transform.gameObject.AddComponent<AudioSource>();
            asource.Stop();
            asource.maxDistance = maxDistance;
            asource.loop = loopSound;
            asource.clip = clip;
            // Fully 3D with linear rolloff, so it fades to silence at maxDistance, the same
            // distance the ducking check measures against.
            asource.spatialBlend = 1.0f;
            asource.priority = priority;
            asource.rolloffMode = AudioRolloffMode.Linear;
            asource.PlayDelayed(delay);
            // Removed after the delay, the clip length and one more second, even when looping.
            UnityEngine.Object.Destroy(asource, clip.length + delay + 1);
        }
    }

    /// <summary>
    /// Only 2D sources from the PlaySound overloads are checked.
    /// </summary>
    public static bool IsSoundPlaying(string audioClipName)
    {
        foreach (AudioSource audioSource in Instance.soundAudioSources)
        {
            if (audioSource != null && audioSource.clip != null && audioSource.clip.name == audioClipName && audioSource.isPlaying)
                return true;
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Removes entries whose component has been destroyed (Unity compares those equal to null) or
    /// that have no clip; collecting them first avoids changing the list while it is being
    /// enumerated.
    /// </summary>
    private void CleanSoundAudioSources()
    {
        {
            List<AudioSource> audioSourcesToRemove = new List<AudioSource>();
            foreach (AudioSource audioSource in soundAudioSources)
            {
                if (audioSource == null || audioSource.clip == null)
                    audioSourcesToRemove.Add(audioSource);
            }
            foreach (AudioSource audioSource in audioSourcesToRemove)
            {
                if (soundAudioSources.Contains(audioSource))
                    soundAudioSources.Remove(audioSource);
            }
        }
    }
}
