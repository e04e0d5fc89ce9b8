/*
 * Dolphin for the dolphin show. PlaySequence starts one of five scripted animations and schedules
 * water stream, sounds and particle effects through start delays. An idle coroutine repeatedly
 * turns the dolphin and places it on a circle around Center, so it can resurface. _idleCoroutine
 * is the single guard: Idle and IdleAgain do nothing while it is set, and StopIdle clears it and
 * resets the pose. After a sequence, IdleAgain can restart idling with the Center and radius from
 * the last Idle call.
 */
using UnityEngine;

#pragma warning disable 0649

[RequireComponent(typeof(Animator))]
public class Dolphin : MonoBehaviour
{
    private Animator _animator;
    private DolphinWaterStream _waterStream;

    /// <summary>
    /// Set only by Idle; IdleAgain and Idling reuse the last values.
    /// </summary>
    public Vector3 Center { get; private set; }
    public float SwimmingRadian { get; private set; }

    [SerializeField]
    public AudioClip SoundDolphinLong;
    [SerializeField]
    public AudioClip SoundDolphinShort;
    [SerializeField]
    public AudioClip SoundDolphinWaterBurst;
    [SerializeField]
    public AudioClip SoundSplash1;
    [SerializeField]
    public AudioClip SoundSplash2;
    [SerializeField]
    public AudioClip SoundSplash3;


    [SerializeField]
    public GameObject WaterRingPrefab;
    [SerializeField]
    public GameObject WaterRipplesPrefab;
    [SerializeField]
    public GameObject WaterSplashPrefab;

    /// <summary>
    /// Handle of the running idle loop. Null means not idling.
    /// </summary>
    System.Collections.IEnumerator _idleCoroutine;


    void Awake()
    {
        _animator = GetComponent<Animator>();
        _waterStream = GetComponentInChildren<DolphinWaterStream>();
    }


    public void PlaySequence(int sequenceId, bool idleAfterwards = false)
    {
        // An id outside 1–5 plays nothing, but can still schedule IdleAgain.
        switch (sequenceId)
        {
            case 1:
                _animator.Play("Sequence 1");
                _waterStream.Blow(2.5f);

                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinWaterBurst, false, 12, 2.5f);
                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinShort, false, 12, 5);

                // Effect offsets are relative to the dolphin's x/z, and the delays are in seconds
                // from now.
                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
                PlaceWaterRipples(new Vector3(0.0f, 0.0f, 0.0f), 0.0f, 3.2f);
                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.6f), 6.3f);
                break;

            case 2:
                _animator.Play("Sequence 2");
                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.0f), 0.2f);
                PlaceWaterSplash(new Vector3(0.0f, 0.0f, 0.75f), 1.3f);
                break;

            case 3:
                _animator.Play("Sequence 3");
                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.3f), 0.2f);
                PlaceWaterSplash(new Vector3(0.0f, 0.0f, 0.45f), 1.3f);
                break;

            case 4:
                _animator.Play("Sequence 4");

                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinShort, false, 12, 0.4f);
     
                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinShort, false, 12, 5f);
                _waterStream.Blow(2.0f);
                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinWaterBurst, false, 10, 2f);

                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.0f), 0.4f);
                PlaceWaterRipples(new Vector3(0.0f, 0.0f, 0.0f), 0.2f, 3.0f);
                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.0f), 4.2f);
                PlaceWaterRing(new Vector3(-0.037f, 0.0f, -0.17f), 5.9f);
                break;

            case 5:
                _animator.Play("Sequence 5");

                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinShort, false, 12, 0.4f);
                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinLong, false, 12, 2.7f); 
                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinShort, false, 12, 6.1f);
                _waterStream.Blow(1.5f);

                AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundDolphinWaterBurst, false, 12, 1.5f);

                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.0f), 0.5f);
                PlaceWaterRipples(new Vector3(0.0f, 0.0f, 0.0f), 0.3f, 3.0f);
                PlaceWaterRing(new Vector3(0.0f, 0.0f, 0.6f), 6.6f);
                break;
        }

        if (idleAfterwards)
        {
            // Cancelling first keeps only the latest 2-second timer when sequences are played back
            // to back.
            CancelInvoke("IdleAgain");
            Invoke("IdleAgain", 2.0f);
        }
    }

    public void PlaceWaterRing(Vector3 positionRelativeToFlipper, float startDelay)
    {
        GameObject WaterRingGO = Instantiate(WaterRingPrefab, Vector3.zero, Quaternion.Euler(0.0f, 0.0f, 0.0f)) as GameObject;
        // Effects are spawned at the origin, then moved to the dolphin's x/z at a fixed height.
        WaterRingGO.transform.position = new Vector3(transform.position.x + positionRelativeToFlipper.x, -0.64f, transform.position.z + positionRelativeToFlipper.z);
        WaterRingGO.transform.eulerAngles = new Vector3(90.0f, -180.0f, 0.0f);
        WaterRingGO.GetComponent<ParticleSystem>().startDelay = startDelay;
        WaterRingGO.GetComponent<ParticleSystem>().Play();
        
        // Kept for 30 seconds after its delay. The splash sound is queued with the same delay.
        Destroy(WaterRingGO, startDelay + 30.0f);

        AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, SoundSplash1, false, 12, startDelay);
    }

    public void PlaceWaterRipples(Vector3 positionRelativeToFlipper, float startDelay, float duration)
    {
        GameObject WaterSplashRipplesGO = Instantiate(WaterRipplesPrefab, Vector3.zero, Quaternion.Euler(0.0f, 0.0f, 0.0f)) as GameObject;
        WaterSplashRipplesGO.transform.position = new Vector3(transform.position.x + positionRelativeToFlipper.x, -0.64f, transform.position.z + positionRelativeToFlipper.z);
        WaterSplashRipplesGO.transform.eulerAngles = new Vector3(90.0f, -180.0f, 0.0f);
        WaterSplashRipplesGO.GetComponent<ParticleSystem>().startDelay = startDelay;
        // Caps emission to the planned duration: 3 seconds at 10 particles per second allows 30
        // particles.
        WaterSplashRipplesGO.GetComponent<ParticleSystem>().maxParticles = Mathf.CeilToInt(duration * WaterSplashRipplesGO.GetComponent<ParticleSystem>().emission.rate.constantMax);
        WaterSplashRipplesGO.GetComponent<ParticleSystem>().Play();
        // Removed once the last particle can have died: a 0.2 delay, 3.0 duration and 2-second
        // lifetime give 5.2 seconds.
        Destroy(WaterSplashRipplesGO, startDelay + duration + WaterSplashRipplesGO.GetComponent<ParticleSystem>().startLifetime);
    }

    void PlaceWaterSplash(Vector3 positionRelativeToFlipper, float startDelay)
    {
        GameObject WaterSplashParticlesGO = Instantiate(WaterSplashPrefab, Vector3.zero, Quaternion.Euler(0.0f, 0.0f, 0.0f)) as GameObject;
        WaterSplashParticlesGO.transform.position = new Vector3(transform.position.x + positionRelativeToFlipper.x, -0.62f, transform.position.z + positionRelativeToFlipper.z);
        WaterSplashParticlesGO.transform.eulerAngles = new Vector3(90.0f, -180.0f, 0.0f);
        WaterSplashParticlesGO.GetComponent<ParticleSystem>().startDelay = startDelay;
        WaterSplashParticlesGO.GetComponent<ParticleSystem>().Play();
        Destroy(WaterSplashParticlesGO, startDelay + 30.0f);

        // The int range yields 0 or 1, so each splash sound has an even chance.
        AudioManager.Play3DSound(BuildingDolphinShow.Instance.transform, Random.Range(0, 2) == 1 ? SoundSplash3 : SoundSplash2, false, 12, startDelay);
    }
    
    public void StopIdle()
    {
        if (_idleCoroutine == null)
            return;

        // Stops the stored loop, then snaps the dolphin back to Center with no rotation.
        StopCoroutine(_idleCoroutine);
        _idleCoroutine = null;

        transform.rotation = Quaternion.identity;
        transform.position = Center;
    }

    public void IdleAgain()
    {
        if (_idleCoroutine != null) return;

        // The object is reactivated first, because coroutines cannot start on an inactive object.
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        _idleCoroutine = Idling();
        StartCoroutine(_idleCoroutine);
    }
    public void Idle(Vector3 center, float radian)
    {
        if (_idleCoroutine != null) return;
       
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        Center = center;
        SwimmingRadian = radian;

        _idleCoroutine = Idling();
        StartCoroutine(_idleCoroutine);
    }

    private System.Collections.IEnumerator Idling()
    {
        while (true)
        {
            // Int Random.Range gives 20–44, so each cycle turns 200–224°. The dolphin is then
            // placed SwimmingRadian behind Center along its new facing.
            transform.Rotate(Vector3.up, 180 + Random.Range(20, 45));
            transform.position = Center - (transform.forward * SwimmingRadian);

            _animator.Play("Idling_ShowUp");

            // With even odds, it waits 10–14 seconds, or waits 15–24 seconds, plays the second
            // show-up animation and waits 10 more.
            if (Random.Range(0, 2) == 1)
            {
                yield return new WaitForSeconds(Random.Range(10, 15));
            }
            else
            {
                yield return new WaitForSeconds(Random.Range(15, 25));
                _animator.Play("Idling_ShowUp2");
                yield return new WaitForSeconds(10);
            }
        }
    }
}
