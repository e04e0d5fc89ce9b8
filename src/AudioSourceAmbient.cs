/*
 * Plays a randomly chosen clip from AudioClips on this object's AudioSource, adding one if
 * missing, at random intervals between RandomPlayMin and RandomPlayMax seconds. The source is
 * registered in AudioManager's ambient list. While the sound volume is zero, due plays are
 * skipped, not delayed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceAmbient : MonoBehaviour
{
    public List<AudioClip> AudioClips;

    public float RandomPlayMin;

    public float RandomPlayMax;

    private AudioSource audioSource;

    private float PlayCounter;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        }
        SetNewPlayCounter();
        // Shortens only the first wait, by up to RandomPlayMin; with Min 5 and Max 10 it lands
        // between 0 and 10 seconds.
        PlayCounter -= Random.Range(0f, RandomPlayMin);
        audioSource.loop = false;
        AudioManager.AmbientAudioSources.Add(audioSource);
    }

    private void Update()
    {
        PlayCounter -= Time.deltaTime;
        if (PlayCounter <= 0f)
        {
            if (AudioManager.GetSoundVolume() > 0f)
            {
                audioSource.PlayOneShot(audioSource.clip);
            }
            SetNewPlayCounter();
        }
    }

    private void SetNewPlayCounter()
    {
        // The integer overload excludes Count, so the index stays in range when AudioClips holds
        // at least one clip.
        audioSource.clip = AudioClips[Random.Range(0, AudioClips.Count)];
        PlayCounter = Random.Range(RandomPlayMin, RandomPlayMax);
    }
}
