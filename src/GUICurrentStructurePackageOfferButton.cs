using UnityEngine;

/// <summary>
/// Entry button for the current structure pack offer: shows the pack's main structure and the
/// time left, and removes itself when the offer ends.
/// </summary>
public class GUICurrentStructurePackageOfferButton : MonoBehaviour
{
    [SerializeField]
    private UISprite structureSprite;
    [SerializeField]
    private UILabel labelTimer;

    private void Start()
    {
        if (SpecialOfferManager.ActualStructurePackOffer != null)
        {
            structureSprite.spriteName = "Icon_b_" + SpecialOfferManager.ActualStructurePackOffer.Structure;
        }
    }

    public void OnClickButton()
    {
        SpecialOfferManager.Instance.OpenCurrentStructurePackageOfferPopup();
    }

    private void FixedUpdate()
    {
        // The button destroys its own GameObject; GUIPlayerData makes a new one for a later offer.
        if (
            SpecialOfferManager.ActualStructurePackOffer == null
            || SpecialOfferManager.ActualStructurePackOffer.TimerOfferEnd <= 0.0
        ) {
            Destroy(base.gameObject);
            return;
        }

        double timeLeft = SpecialOfferManager.ActualStructurePackOffer.TimerOfferEnd;

        // Over one day shows days and hours, over one hour shows hours and minutes, otherwise
        // minutes and seconds.
        TimeAddon.TimeFormatOptions format;
        if (timeLeft > 86400.0) {
            format = TimeAddon.TimeFormatOptions.DaysHours;
        } else if (timeLeft > 3600.0) {
            format = TimeAddon.TimeFormatOptions.HoursMinutes;
        } else {
            format = TimeAddon.TimeFormatOptions.MinutesSeconds;
        }
        labelTimer.text = TimeAddon.ConvertSecondsToTimeString((int)timeLeft, format, true);
    }
}
