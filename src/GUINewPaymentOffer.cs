/*
 * Builds and runs the popup for the current special payment offer held by SpecialOfferManager.
 * Initialize first makes sure the payment module is initialized. If it isn't, Initialize
 * subscribes itself to the module's initialized event and returns, so the popup is filled only
 * once store products are available. It then hides the action bar and HUDs, records tomorrow's day
 * for the next promotion, and fills prices, bonus, currency amounts and icons from the offer.
 * FixedUpdate keeps the countdown label current and closes the popup once the offer leaves its
 * active window, and Close restores the action bar and HUDs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Alvario.Modules.Payment;

public class GUINewPaymentOffer : GUIBase
{
    [SerializeField]
    private UILabel labelBonus;
    [SerializeField]
    private UILabel labelCost;
    [SerializeField]
    private UILabel labelFakeCost;
    [SerializeField]
    private UILabel labelHeadline;
    [SerializeField]
    private List<UILabel> labelItemOrStructure;
    [SerializeField]
    private List<UILabel> labelMoney;
    [SerializeField]
    private List<UILabel> labelPremium;
    [SerializeField]
    private UILabel labelTimer;
    [SerializeField]
    private List<UISprite> spriteActor;
    [SerializeField]
    private List<UISprite> spriteItemOrStructure;

    public override void Close()
    {
        base.Close();
        // Restores the action bar and HUDs that Initialize hid when the popup opened.
        GameManager.GetGUIElement(typeof(GUIActionBar)).Open();
        GameManager.ShowHUDs();
    }

    public void Initialize()
    {
        // Without a payment module or an active offer there is nothing to show, so the popup stays
        // closed.
        if (
            GameManager.Payment == null
            || SpecialOfferManager.ActualNewPaymentOffer == null
        ) {
            return;
        }

        if (
            GameManager.Payment != null
            && !GameManager.Payment.IsInitialized
        ) {
            // Removing before adding stops repeated calls made before initialization finishes from
            // stacking subscriptions, so the event runs Initialize once per subscription from
            // here.
            GameManager.Payment.OnPaymentInitialized -= Initialize;
            GameManager.Payment.OnPaymentInitialized += Initialize;

            GameManager.Payment.OnError -= GameManager.instance.PaymentModuleOnError;
            GameManager.Payment.OnError += GameManager.instance.PaymentModuleOnError;

            // Returns after starting initialization, and the work resumes when
            // OnPaymentInitialized calls Initialize again.
            GameManager.Payment.Initialize();
            return;
        }

        Open();
        GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
        GameManager.HideHUDs(true, true, true);

        // Stores the day of the month of tomorrow in UTC (on 31 January it stores 1) under a key
        // that includes the player ID.
        int day = System.DateTime.UtcNow.AddDays(1).Day;
        PlayerPrefs.SetInt("directorsPackageNextPromotion_" + GameManager.Player.ID, day);

        // Any exception from the product lookup or price math is logged, the price labels keep
        // their previous text, and the rest of the popup is still filled.
        try {
            Product product = GameManager.Payment.GetProduct(
                SpecialOfferManager.ActualNewPaymentOffer.PackageID
            );
            string isoCurrencyCode = product.metadata.isoCurrencyCode;
            string symbol = CurrencyList.GetSymbol(isoCurrencyCode);
            string priceCost = symbol + product.metadata.localizedPrice.ToString("#0.00");
            // Scales the real store price by FakePrice/Price to get the crossed-out price in local
            // currency: a localized price of 4.99 with FakePrice 20 and Price 10 gives 9.98.
            decimal d = product.metadata.localizedPrice
                * (decimal)SpecialOfferManager.ActualNewPaymentOffer.FakePrice
                / (decimal)SpecialOfferManager.ActualNewPaymentOffer.Price;
            
            string fakeCost = symbol + d.ToString("#0.00");
            labelCost.text = priceCost;
            labelFakeCost.text = fakeCost;
        } catch (System.Exception exception) {
            Debug.LogError(exception.Message);
        }

        labelHeadline.text = TranslationManager.GetTranslation(
            "directorsPackage_" + SpecialOfferManager.ActualNewPaymentOffer.PackageID
        );

        // Bonus percent is how far FakePrice exceeds Price, truncated to int: FakePrice 15 and
        // Price 10 give 150 - 100 = 50, shown as 50%.
        int bonus = (int)(
            (SpecialOfferManager.ActualNewPaymentOffer.FakePrice * 100f)
                / SpecialOfferManager.ActualNewPaymentOffer.Price
            ) - 100;
        
        labelBonus.text = TranslationManager.GetTranslation("directorsPackage_bonus")
            .Replace("%%bonus%%", bonus + "%");

        foreach (UILabel label in labelMoney) {
            label.text = SpecialOfferManager.ActualNewPaymentOffer.Money.ToString();
        }
        foreach (UILabel label2 in labelPremium) {
            label2.text = SpecialOfferManager.ActualNewPaymentOffer.Premium.ToString();
        }
        // Only as many actor sprites as there are special structures are updated, and the rest
        // keep their current sprite name.
        for (int i = 0; i < spriteActor.Count; i++) {
            if (SpecialOfferManager.ActualNewPaymentOffer.SpecialStructures.Count > i) {
                spriteActor[i].spriteName = "Icon_b_" + SpecialOfferManager.ActualNewPaymentOffer.SpecialStructures[i];
            }
        }

        // Items fill the shared sprite and label slots first, and structures continue from the
        // next index j, so slots run items first, then structures.
        int j = 0;
        foreach (ProductionManager.Item item in SpecialOfferManager.ActualNewPaymentOffer.Items) {
            spriteItemOrStructure[j].spriteName = "Icon_" + item.ID;
            labelItemOrStructure[j].text = item.Amount.ToString();
            j++;
        }
        foreach (int structureID in SpecialOfferManager.ActualNewPaymentOffer.Structures) {
            spriteItemOrStructure[j].spriteName = "Icon_b_" + structureID;
            // The structure label shows the translated shop name of the entry with the matching
            // BuildingID, or empty text when none matches.
            ShopManager.ShopEntry entry = ShopManager.ShopEntries.Find(delegate (ShopManager.ShopEntry obj) {
                return obj.BuildingID == structureID;
            });
            labelItemOrStructure[j].text = (entry != null) ? TranslationManager.GetTranslation(
                ShopManager.ShopEntries.Find(delegate (ShopManager.ShopEntry obj) {
                    return obj.BuildingID == structureID;
                }).Name
            ) : string.Empty;
            j++;
        }
    }

    public void OnClickBuy()
    {
        // Buying goes through SpecialOfferManager and the popup closes once that call returns.
        if (SpecialOfferManager.ActualNewPaymentOffer != null) {
            SpecialOfferManager.BuyNewPaymentOfferPack();
            Close();
        }
    }

    public void OnClickClose()
    {
        Close();
    }

    private void FixedUpdate()
    {
        if (SpecialOfferManager.ActualNewPaymentOffer != null) {
            // Refreshed every fixed step as hours, minutes and seconds, with the remaining time
            // truncated to whole seconds.
            labelTimer.text = TimeAddon.ConvertSecondsToTimeString(
                (int)SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd,
                TimeAddon.TimeFormatOptions.HoursMinutesSeconds,
                false
            );
            // Closes when TimerOfferEnd has reached zero or TimerOfferStart is still above zero.
            if (
                SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd <= 0.0
                || SpecialOfferManager.ActualNewPaymentOffer.TimerOfferStart > 0.0
            ) {
                Close();
            }
        }
    }
}
