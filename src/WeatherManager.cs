/*
 * Drives the scene's rain and sunbeam effects on random timers. Awake stores this component as the
 * static instance behind Sunlight and stops the rain particles. It then calls SetNewRainTimer,
 * which flips isRaining, so play begins in a dry spell. From then on Update alternates dry spells
 * of 400 to 1000 s with showers of 40 to 100 s, and each change runs a coroutine that steps both
 * rain particle systems and a rain sound through three levels 10 s apart. Sunbeams play only while
 * dry, once their timer has run out while the sun's y-angle is past 330 degrees.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    private static WeatherManager instance;

    /// <summary>
    /// Reads the instance set in Awake, so it works only after this component has woken.
    /// </summary>
    public static Light Sunlight
    {
        get
        {
            return instance.sunlight;
        }
    }

    [SerializeField]
    private Light sunlight;

    [SerializeField]
    private ParticleSystem rainDrops;

    [SerializeField]
    private ParticleSystem rainGround;

    [SerializeField]
    private ParticleSystem sunbeams;

    [SerializeField]
    private AudioClip rainSound;

    [SerializeField]
    private float rainTimer = 0f;

    private float sunbeamTimer = 0f;

    private Transform sunlightTransform;

    private bool isRaining;

    private int? rainSoundIndex;

    private void Awake()
    {
        sunlight.gameObject.SetActive(false);
        instance = this;
        sunlight.intensity = 0.475f;
        // Set to true only so that the SetNewRainTimer call below flips it to false and starts a
        // dry spell; it also keeps NewSunbeam from playing beams here.
        isRaining = true;
        rainDrops.Stop(true);
        rainGround.Stop(true);
        NewSunbeam();

        SetNewRainTimer();

        sunlightTransform = sunlight.transform;
    }

    private void Update()
    {
        rainTimer -= Time.deltaTime;
        if (rainTimer < 0f)
        {
            SetNewRainTimer();
        }
        sunbeamTimer -= Time.deltaTime;
        // An expired sunbeam timer stays negative until the sun's y-angle exceeds 330, so a new
        // beam is tried on every frame until then.
        if (sunbeamTimer < 0f)
        {
            if (sunlightTransform.eulerAngles.y > 330f)
            {
                NewSunbeam();
            }
        }
    }

    private void SetNewRainTimer()
    {
        isRaining = !isRaining;
        if (isRaining)
        {
            // Example: a Random.value of 0.5 gives a shower of 40 + 30 = 70 s, and a dry spell of
            // 400 + 300 = 700 s in the branch below.
            rainTimer = 40f + UnityEngine.Random.value * 60f;
            StartCoroutine(StartRain());
        }
        else
        {
            rainTimer = 400f + UnityEngine.Random.value * 600f;
            StartCoroutine(StopRain());
        }
    }

    private void NewSunbeam()
    {
        sunbeamTimer = 40f + UnityEngine.Random.value * 300f;

        if (!isRaining)
        {
            sunbeams.Play();
        }
    }

    private IEnumerator StartRain()
    {
        rainDrops.Play(true);
        rainGround.Play(true);
        rainDrops.SetEmissionRate(50f);
        rainGround.SetEmissionRate(50f);
        // The returned index identifies the rain sound for the later FadeMusic and FadeOutMusic
        // calls. Volumes scale with the player's sound volume, rising from 0.3 to 0.4 to 0.5 of
        // it.
        rainSoundIndex = AudioManager.FadeInMusic(this.rainSound, 0.3f * AudioManager.GetSoundVolume());
        yield return new WaitForSeconds(10f);
        rainDrops.SetEmissionRate(200f);
        rainGround.SetEmissionRate(200f);
        AudioManager.FadeMusic(rainSoundIndex.Value, 0.4f * AudioManager.GetSoundVolume());
        yield return new WaitForSeconds(10f);
        rainDrops.SetEmissionRate(1000f);
        rainGround.SetEmissionRate(1000f);
        AudioManager.FadeMusic(rainSoundIndex.Value, 0.5f * AudioManager.GetSoundVolume());
    }

    private IEnumerator StopRain()
    {
        rainDrops.SetEmissionRate(200f);
        rainGround.SetEmissionRate(200f);
        // The index is null when no shower has started, as on the stop run triggered from Awake.
        if (rainSoundIndex.HasValue)
        {
            AudioManager.FadeMusic(rainSoundIndex.Value, 0.4f * AudioManager.GetSoundVolume());
        }
        yield return new WaitForSeconds(10f);
        rainDrops.SetEmissionRate(50f);
        rainGround.SetEmissionRate(50f);
        if (rainSoundIndex.HasValue)
        {
            AudioManager.FadeOutMusic(rainSoundIndex.Value);
            rainSoundIndex = null;
        }
        yield return new WaitForSeconds(10f);
        rainDrops.Stop(true);
        rainGround.Stop(true);
    }

    private IEnumerator SetLightIntensity(float val, float time, float delay)
    {
        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }
        // Spreads the change evenly over time. Example: going from 0.475 to 1.0 over 2 s adds
        // 0.2625 per second, multiplied by each frame's deltaTime.
        float changePerSecond = (val - sunlight.intensity) / time;

        while (time > 0f)
        {
            time -= Time.deltaTime;
            sunlight.intensity += changePerSecond * Time.deltaTime;
            yield return null;
        }
    }
}
