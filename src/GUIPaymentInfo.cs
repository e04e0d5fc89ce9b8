/*
 * Builds the description and icon of the payment info popup. Each public initializer opens the
 * popup, resets the text to the general payment line and then appends lines. The private
 * Initialize adds the building and starter pack lines and must run after that reset, since it only
 * appends. The icon is the building's when one is given, otherwise a diamond or coin icon
 * depending on the purchase type.
 */
using UnityEngine;

public class GUIPaymentInfo : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UISprite spriteIcon;

    private void Initialize(ShopManager.ShopEntry building, bool starterpack)
    {
        // With both a building and a starter pack the first-payment line names the building, and
        // with only a building the building-payment line does; either way {0} becomes the
        // translated building name.
        if (building != null && starterpack)
        {
            labelDescription.text +=
                TranslationManager.GetTranslation("popup_firstpayment_desc").Replace("{0}", TranslationManager.GetTranslation(building.Name)) + "\n";
        }
        else if (building != null)
            labelDescription.text +=
                TranslationManager.GetTranslation("popup_paymentBuilding_desc").Replace("{0}", TranslationManager.GetTranslation(building.Name)) + "\n";

        if (starterpack)
        {
            labelDescription.text += TranslationManager.GetTranslation("popup_paymentStarterpack_desc") + "\n";
        }

        if (building != null)
            spriteIcon.spriteName = "Icon_b_" + building.BuildingID;
    }

    /// <summary>
    /// For example, 100 diamonds with no building and no starter pack give the general line plus
    /// the coins line with {0} = 100, and the Diamant icon.
    /// </summary>
    public void Initialize(int diamondCount, ShopManager.ShopEntry building, bool starterpack)
    {
        Open();
        labelDescription.text = TranslationManager.GetTranslation("popup_payment_desc") + "\n";
        Initialize(building, starterpack);

        if (diamondCount > 0)
            labelDescription.text +=
                TranslationManager.GetTranslation("popup_paymentCoins_desc").Replace("{0}", diamondCount.ToString()) + "\n";

        if (building == null)
            spriteIcon.spriteName = "Diamant";
    }
    /// <summary>
    /// Offer pack popups get only the general and offer pack lines, and the icon is left as it was.
    /// </summary>
    public void InitializeNewPaymentOfferPack()
    {
        Open();
        labelDescription.text = TranslationManager.GetTranslation("popup_payment_desc") + "\n";
        labelDescription.text += TranslationManager.GetTranslation("popup_newPaymentOfferPack_desc") + "\n";
    }
    /// <summary>
    /// Uses the same texts as the new payment offer pack.
    /// </summary>
    public void InitializeCurrentStructureOfferPack()
    {
        Open();
        labelDescription.text = TranslationManager.GetTranslation("popup_payment_desc") + "\n";
        labelDescription.text += TranslationManager.GetTranslation("popup_newPaymentOfferPack_desc") + "\n";
    }
    public void InitializeMoneyPurchase(int money, ShopManager.ShopEntry building, bool starterpack)
    {
        Open();
        labelDescription.text = TranslationManager.GetTranslation("popup_payment_desc") + "\n";
        Initialize(building, starterpack);

        if (money > 0)
            labelDescription.text +=
                TranslationManager.GetTranslation("popup_paymentMoney_desc").Replace("{0}", money.ToString()) + "\n";

        // Money purchases without a building use the coin icon instead of the diamond.
        if (building == null)
            spriteIcon.spriteName = "upcoin";
    }
}
