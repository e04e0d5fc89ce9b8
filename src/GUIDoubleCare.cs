/*
 * Opens the double-care offer popup and, when the offer has a remaining time, puts its end date
 * into the translated description in place of %%VARIABLE%%.
 */
using System;
using UnityEngine;

public class GUIDoubleCare : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;

    public void Initialize(SpecialOfferManager.Offer offer)
    {
        base.Open();
        if (offer.TimeRemaining != null)
        {
            string str;
            // A German system language gets day.month.year order; every other language gets
            // year/month/day.
            if (Application.systemLanguage == SystemLanguage.German)
            {
                str = DateTime.Now.AddSeconds(offer.TimeRemaining.Value).ToString("dd.MM.yyyy");
            }
            else
            {
                str = DateTime.Now.AddSeconds(offer.TimeRemaining.Value).ToString("yyyy/MM/dd");
            }
            this.labelDescription.text = TranslationManager.GetTranslation("popup_doubleCare_Desc").Replace("%%VARIABLE%%", str);
        }
    }
}
