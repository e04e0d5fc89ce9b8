/*
 * Button that opens the special payment offer popup, shows the offer's remaining time, and removes
 * itself once the offer is gone. Initialize sets its actor icon from the offer's first special
 * structure, and FixedUpdate picks a coarser or finer time format depending on how much time is
 * left.
 */
using UnityEngine;

public class GUINewPaymentOfferButton : MonoBehaviour
{
    [SerializeField]
    private UISprite actorSprite;
    [SerializeField]
    private UISprite buttonSprite;
    [SerializeField]
    private UILabel labelTimer;

    public void Initialize()
    {
        // With no special structures the sprite name is cleared rather than left at a previous
        // icon.
        if (
            SpecialOfferManager.ActualNewPaymentOffer.SpecialStructures != null
            && SpecialOfferManager.ActualNewPaymentOffer.SpecialStructures.Count > 0
        ) {
            actorSprite.spriteName =
                "Icon_b_" +
                SpecialOfferManager.ActualNewPaymentOffer.SpecialStructures[0];
        } else {
            actorSprite.spriteName = string.Empty;
        }
    }

    public void OnClickButton()
    {
        SpecialOfferManager.Instance.OpenNewPaymentOfferPopup();
    }

    private void FixedUpdate()
    {
        // The button destroys its own GameObject as soon as there is no offer or its end timer
        // reaches zero, so it disappears without any outside call.
        if (
            SpecialOfferManager.ActualNewPaymentOffer == null
            || SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd <= 0.0
        ) {
            Destroy(base.gameObject);
            return;
        }

        // Thresholds in seconds: above 86400 (one day) shows days and hours, above 3600 (one hour)
        // shows hours and minutes, otherwise minutes and seconds; 5000 s falls in the
        // hours-and-minutes case.
        if (SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd > 86400.0) {
            labelTimer.text = TimeAddon.ConvertSecondsToTimeString(
                (int)SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd,
                TimeAddon.TimeFormatOptions.DaysHours,
                true
            );
        } else if (SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd > 3600.0) {
            labelTimer.text = TimeAddon.ConvertSecondsToTimeString(
                (int)SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd,
                TimeAddon.TimeFormatOptions.HoursMinutes,
                true
            );
        } else if (SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd > 0.0) {
            labelTimer.text = TimeAddon.ConvertSecondsToTimeString(
                (int)SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd,
                TimeAddon.TimeFormatOptions.MinutesSeconds,
                true
            );
        }
    }
}
