using UnityEngine;

/// <summary>
/// Camera of a character preview (task window): each time it is enabled it glides from an offset
/// back to its place in front of the character and then sways gently around it.
/// </summary>
public class CharacterCameraAnimation : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Local offset the camera starts from when it is enabled")]
    private Vector3 startOffset = new Vector3(0f, 0.3f, -1f);

    [SerializeField]
    [Tooltip("Seconds the glide to the rest position takes")]
    private float glideTime = 1f;

    [SerializeField]
    [Tooltip("Degrees the camera sways to each side around its parent's up axis")]
    private float swayAngle = 5f;

    [SerializeField]
    [Tooltip("Seconds of one full sway")]
    private float swayPeriod = 6f;

    private Vector3 restPosition;
    private Quaternion restRotation;
    private bool restStored;
    private float time;

    private void Awake()
    {
        StoreRest();
    }

    private void OnEnable()
    {
        StoreRest();
        time = 0f;
        transform.localPosition = restPosition + startOffset;
        transform.localRotation = restRotation;
    }

    private void OnDisable()
    {
        // Leaves the camera at rest, so the next enable starts from the same place.
        if (restStored)
        {
            transform.localPosition = restPosition;
            transform.localRotation = restRotation;
        }
    }

    private void Update()
    {
        time += Time.deltaTime;
        float glide = glideTime > 0f ? Mathf.SmoothStep(0f, 1f, time / glideTime) : 1f;
        Vector3 position = restPosition + startOffset * (1f - glide);

        // The sway starts once the glide is over, so both never add up.
        float sway = 0f;
        if (time > glideTime && swayPeriod > 0f)
        {
            sway = Mathf.Sin((time - glideTime) / swayPeriod * 2f * Mathf.PI) * swayAngle;
        }
        Quaternion turn = Quaternion.Euler(0f, sway, 0f);
        transform.localPosition = turn * position;
        transform.localRotation = turn * restRotation;
    }

    private void StoreRest()
    {
        if (restStored)
        {
            return;
        }
        restPosition = transform.localPosition;
        restRotation = transform.localRotation;
        restStored = true;
    }
}
