/*
 * Popup that sets its description to the translated premium shop text and then opens.
 */
using UnityEngine;

public class GUIOpenPremiumShop : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private GUIOpenJavascriptWindowButton yesButton;

    public void Initialize(string paymentURL)
    {
        labelDescription.text = TranslationManager.GetTranslation("popup_openPremiumShop");

        Open();
    }
}
