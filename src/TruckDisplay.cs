/*
 * Slides a truck model along X from the matching entry in TradingManager.Trucks, whose index
 * Initialize looks up by TruckID. Initialize must run before Update. When the remaining transit
 * time is above half the full transit time, the truck drives away carrying product. Otherwise it
 * is returning or queued, and shows money while it has some.
 */
using UnityEngine;

public class TruckDisplay : MonoBehaviour
{
    [SerializeField]
    private GameObject cargoProduct;
    [SerializeField]
    private GameObject cargoMoney;
    [SerializeField]
    private ParticleSystem steam;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip truckIncomingSound;
    [SerializeField]
    private AudioClip truckDrivingAwaySound;
    [SerializeField]
    private AudioClip truckTootSound;

    public int TruckID;
    public float StartPositionX;

    private int truckIndex;
    private float truckQueuePosition;

    public void Initialize()
    {
        truckIndex = TradingManager.Trucks.FindIndex(obj => obj.ID == TruckID);
    }

    private void Update()
    {
        if (GameManager.Player == null)
        {
            return;
        }

        // Negative transit durations count as 0, which marks the truck as arrived.
        float remainingTime = TradingManager.Trucks[truckIndex].TransitDuration > 0f ? TradingManager.Trucks[truckIndex].TransitDuration : 0f;
        float positionX;

        if (remainingTime > TradingManager.FullTruckTransitTime * 0.5f)
        {
            // The truck moves 2 units per second of elapsed transit. For example, with a full time
            // of 60 and 50 remaining, X is StartPositionX + 20.
            positionX = StartPositionX + (TradingManager.FullTruckTransitTime - remainingTime) * 2f;
            
            if (AudioManager.GetSoundVolume() > 0f && !audioSource.isPlaying)
            {
                audioSource.clip = truckDrivingAwaySound;
                audioSource.Play();
            }
            if (!steam.isPlaying)
            {
                steam.Play();
            }
            if (!cargoProduct.activeSelf)
            {
                cargoProduct.SetActive(true);
                cargoMoney.SetActive(false);
            }
        }
        else
        {
            // Each queue slot is 1.25 units, so index 2 sits 2.5 units back. The offset snaps up
            // to its slot, but a larger offset slides down by 0.25 per second.
            if (truckQueuePosition <= truckIndex * 1.25f)
            {
                truckQueuePosition = truckIndex * 1.25f;
            }
            else
            {
                truckQueuePosition -= Time.deltaTime * 0.25f;
            }

            // For example, index 1 with 10 seconds remaining gives StartPositionX - 1.25 - 20.
            positionX = StartPositionX - truckQueuePosition - remainingTime * 2f;

            if (!audioSource.isPlaying && AudioManager.GetSoundVolume() > 0f && remainingTime > 0f)
            {
                audioSource.clip = truckIncomingSound;
                audioSource.Play();
            }
            // Whether the steam is playing serves as the driving or idle flag. This starts each
            // animator state once per change rather than every frame.
            if (remainingTime > 0f && !steam.isPlaying)
            {
                steam.Play();
                GetComponent<Animator>().Play("Drive");
            }
            else if (remainingTime <= 0f && steam.isPlaying)
            {
                steam.Stop();
                GetComponent<Animator>().Play("Idle");
            }

            cargoMoney.SetActive(TradingManager.Trucks[truckIndex].Money > 0);
            if (cargoProduct.activeSelf)
            {
                cargoProduct.SetActive(false);
            }
        }

        transform.position = new Vector3(positionX, transform.position.y, transform.position.z);
    }

    public void OnClick()
    {
        // Any truck click is forwarded to the trading post's click action with false.
        BuildingTradingPost.Instance.ClickAction(false);
    }
}
