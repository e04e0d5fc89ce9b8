/*
 * Booster purchase popup. Open writes the current silo capacity into the description and fills
 * each configured button with a booster's duration, price and discount, storing that booster on
 * the button. OnClickBuy reads the stored booster for the pressed button, sends the purchase if
 * the player's coins cover its price, and then closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUISiloBooster : GUIBase
{
    [SerializeField]
    private List<BoosterButton> boosterButtons;
    [SerializeField]
    private UILabel labelDescription;
    [Serializable]
    public class BoosterButton
    {
        public ProductionManager.SiloBooster BoosterData;
        public UIButton ButtonBooster; 
        public UILabel LabelCost;
        public UILabel LabelDiscount;
        public UILabel LabelTime;
    }
    public void OnClickBuy()
    {
        // UIButton.current is the button that raised the click, so the matching entry's stored
        // BoosterData supplies the price and id.
        BoosterButton button = boosterButtons.Find(obj => obj.ButtonBooster == UIButton.current);
        if (GameManager.Player.Coins >= button.BoosterData.Price)
        {
            NetworkRequests.BuySiloBooster(button.BoosterData.ID);
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
        // The popup closes whether or not the purchase was sent.
        Close();
    }
    public override void Open()
    {
        base.Open();

        // Capacity is the base amount plus the boost, so 100 and 50 show "150".
        this.labelDescription.text = TranslationManager.GetTranslation("popup_siloBooster_desc")
            .Replace("%%capacity%%", (ProductionManager.SiloAmountWithoutBooster + ProductionManager.SiloBoostAmount).ToString());

        int i = 0;

        foreach (ProductionManager.SiloBooster siloBooster in ProductionManager.SiloBoosters)
        {
            // Boosters beyond the number of buttons are skipped, but i still advances.
            if (boosterButtons.Count > i)
            {
                string time = "+";
                string timeString = TimeAddon.ConvertSecondsToTimeString(siloBooster.Duration, TimeAddon.TimeFormatOptions.DaysHours, false);
                // The duration is formatted as days:hours and split at the colon. Only the largest
                // nonzero unit is shown, so "2:05" gives "+2 days"; if both are zero, only "+"
                // remains.
                int days = int.Parse(timeString.Split(':')[0]);
                int hours = int.Parse(timeString.Split(':')[1]);

                if (days > 0)
                {
                    time += days + " ";
                    time += days == 1 ? TranslationManager.GetTranslation("day") : TranslationManager.GetTranslation("days");
                }
                else if (hours > 0)
                {
                    time += hours + " ";
                    time += hours == 1 ? TranslationManager.GetTranslation("hour") : TranslationManager.GetTranslation("hours");
                }

                this.boosterButtons[i].LabelTime.text = time;
                this.boosterButtons[i].LabelCost.text = siloBooster.Price.ToString();
                this.boosterButtons[i].LabelDiscount.text = siloBooster.Discount.ToString() + "%";
                this.boosterButtons[i].BoosterData = siloBooster;
            }
            i++;
        }
    }
}
