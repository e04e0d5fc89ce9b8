/*
 * A button for a special offer or an event that shows the time left. A click opens the matching
 * popup or event page. Update refreshes the timer label at a rate that depends on how much time
 * remains, and turns the component off when time is up or there is no label.
 */
using UnityEngine;

public class GUISpecialOfferButton : MonoBehaviour
{
    [SerializeField] private UISprite buttonSprite = null;

    [SerializeField] private UILabel labelTimer = null;

    public SpecialOfferManager.Offer Data { get; private set; }

    public EventManager.Event EventData { get; private set; }

    /// <summary>
    /// Seconds until the next label refresh; Initialize resets it to 0 so the next Update refreshes
    /// at once.
    /// </summary>
    private float timer = 0;

    public void Initialize(SpecialOfferManager.Offer offer)
    {
        Data = offer;
        timer = 0;
    }

    public void Initialize(EventManager.Event eventData)
    {
        EventData = eventData;
        timer = 0;
    }

    public void OnClickButton()
    {
        // An offer takes priority over an event when both are set; the "careEvent_1" offer opens
        // the double care popup instead of the normal offer popup.
        if (Data != null)
        {
            switch (Data.Name)
            {
                case "careEvent_1":
                    SpecialOfferManager.Instance.OpenDoubleCarePopup(Data);
                    break;
                default:
                    SpecialOfferManager.Instance.OpenSpecialOfferPopup(Data);
                    break;
            }
        }
        else if (EventData != null)
        {
            EventManager.OpenEventPage(EventData);
        }
    }

    private void DeactivateTimer()
    {
        if (labelTimer != null)
        {
            labelTimer.gameObject.SetActive(false);
        }
        // Disabling the component stops Update; Initialize does not enable it again.
        this.enabled = false;
    }

    private void Update()
    {
        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            if (labelTimer == null)
            {
                DeactivateTimer();
                return;
            }

            int seconds = 0;
            // The event's time is preferred; an offer with no time limit counts as 0 seconds,
            // which hides the timer.
            if (EventData != null)
            {
                seconds = (int)EventData.TimeRemaining;
            }
            else if (Data != null)
            {
                seconds = Data.TimeRemaining.HasValue ? (int)Data.TimeRemaining.Value : 0;
            }
            
            // The refresh interval shrinks as the deadline nears: over a day shows days and hours
            // every 120 s, over an hour shows hours and minutes every 30 s, otherwise minutes and
            // seconds every second; e.g. 5000 s shows hours and minutes and refreshes again in 30
            // s.
            if (seconds > 86400) // More than 24 hours (= 1 day)
            {
                labelTimer.text = TimeAddon.ConvertSecondsToTimeString(seconds, TimeAddon.TimeFormatOptions.DaysHours, true);
                timer = 120;
            }
            else if (seconds > 3600) // More than one Hour
            {
                labelTimer.text = TimeAddon.ConvertSecondsToTimeString(seconds, TimeAddon.TimeFormatOptions.HoursMinutes, true);
                timer = 30;
            }
            else if (seconds > 0) // Less than an Hour
            {
                labelTimer.text = TimeAddon.ConvertSecondsToTimeString(seconds, TimeAddon.TimeFormatOptions.MinutesSeconds, true);
                timer = 1;
            }
            else
            {
                DeactivateTimer();
            }
        }
    }
}
