/*
 * Shows a purchasable special offer popup and handles its purchase. Initialize stores the offer
 * first; if the payment module is not ready yet, it subscribes the parameterless Initialize to the
 * module's initialized event and starts the module, so the popup is built later from the stored
 * Data. Once payment is ready it opens the window, hides the action bar and HUDs, fills the item
 * slots, item packages and building slots, then finds the store product for the offer name and
 * prices it. Update refreshes the countdown and closes the popup when time runs out. Close
 * restores the action bar and HUDs, and OnClickBuy only acts after Initialize has found a product.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Alvario.Modules.Payment;

public class GUISpecialOffer : GUIBase
{
    [SerializeField] private UILabel labelHeadline = null;

    [SerializeField] private UILabel labelTime = null;

    [SerializeField] private UILabel labelCost = null;

    [SerializeField] private List<GUIItemCount> guiItemElements = new List<GUIItemCount>();

    [SerializeField] private List<GUIItemCount> guiObjectElements = new List<GUIItemCount>();

    [SerializeField] private GUIItemCount guiMoneyElement = null;

    [SerializeField] private GUIItemPackage productBox = null;

    [SerializeField] private GUIItemPackage toolBox = null;

    [SerializeField] private List<UILabel> labelDiscount = new List<UILabel>();

    private int currentInfoItemID = -1;

    /// <summary>
    /// Store product picked by the offer-name switch in Initialize; OnClickBuy does nothing while
    /// it is null.
    /// </summary>
    private Product offerPack = null;

    /// <summary>
    /// The offer being shown; Close clears it, which stops the countdown in Update and turns
    /// OnClickBuy into a no-op.
    /// </summary>
    public SpecialOfferManager.Offer Data { get; private set; }

    public void Initialize(SpecialOfferManager.Offer offer)
    {
        Data = offer;
        // With no payment module or no offer nothing is displayed, although Data still records the
        // offer.
        if (GameManager.Payment == null || offer == null)
        {
            return;
        }
        if (GameManager.Payment != null && !GameManager.Payment.IsInitialized)
        {
            // Removing each handler before adding it keeps a single subscription when Initialize
            // runs several times while payment is still starting, so the popup is built once when
            // the event fires.
            GameManager.Payment.OnPaymentInitialized -= Initialize;
            GameManager.Payment.OnPaymentInitialized += Initialize;
            GameManager.Payment.OnError -= GameManager.instance.PaymentModuleOnError;
            GameManager.Payment.OnError += GameManager.instance.PaymentModuleOnError;
            // The popup is built only when OnPaymentInitialized calls the parameterless
            // Initialize, which reuses Data.
            GameManager.Payment.Initialize();
        }
        else
        {
            Open();
            GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
            GameManager.HideHUDs(true, true, true);
            labelHeadline.text = TranslationManager.GetTranslation(offer.Name);
            // The timer label is shown only for offers with a time limit; Update writes its text.
            labelTime.gameObject.SetActive(offer.TimeRemaining.HasValue);
            // Each fixed slot shows the offer item at the same index and extra slots are hidden;
            // e.g. 3 slots and 2 items show slots 0 and 1 and hide slot 2.
            for (int i = 0; i < guiItemElements.Count; i++)
            {
                if (i < guiItemElements.Count && guiItemElements[i] != null)
                {
                    guiItemElements[i].gameObject.SetActive(i < offer.Items.Count);
                    if (i < offer.Items.Count)
                    {
                        guiItemElements[i].Initialize("Icon_" + offer.Items[i].ID, ("x " + offer.Items[i].Amount), ProductionManager.GetItemName(offer.Items[i].ID), string.Empty);
                    }
                }
            }
            if (productBox != null)
            {
                // Items are split by category: everything not "tool" goes to the product box and
                // tools go to the tool box.
                productBox.Initialize(offer.Items.FindAll(obj => obj.Category != "tool"));
            }
            if (toolBox != null)
            {
                toolBox.Initialize(offer.Items.FindAll(obj => obj.Category == "tool"));
            }
            for (int i = 0; i < guiObjectElements.Count; i++)
            {
                if (i < guiObjectElements.Count && guiObjectElements[i] != null)
                {
                    // A building slot is shown only if the offer has a building ID at that index
                    // and the shop has an entry for it; otherwise it is hidden.
                    if (offer.BuildingIDs != null && i < offer.BuildingIDs.Count)
                    {
                        guiObjectElements[i].gameObject.SetActive(true);
                        ShopManager.ShopEntry entry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == offer.BuildingIDs[i]);
                        if (entry != null)
                        {
                            string description = TranslationManager.GetTranslation(entry.Name);
                            // Decorations get a shared decoration description in place of the
                            // entry name.
                            DecorationManager.DecorationType decoration = DecorationManager.DecorationTypes.Find(obj => obj.ID == offer.BuildingIDs[i]);
                            if (decoration != null)
                            {
                                description = TranslationManager.GetTranslation("decos_desc");
                            }
                            guiObjectElements[i].Initialize(("Icon_b_" + offer.BuildingIDs[i]), TranslationManager.GetTranslation(entry.Name), string.Empty, description);
                        }
                        else
                        {
                            guiObjectElements[i].gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        guiObjectElements[i].gameObject.SetActive(false);
                    }
                }
            }
            // Maps offer names to store product IDs; the first case uses an ID that differs from
            // the offer name, the others use the name itself.
            switch (offer.Name)
            {
                case "starterpaket": offerPack = GameManager.Payment.GetProduct("myfreecircusstarterpack"); break;
                case "myfreecircusstarterpack2": offerPack = GameManager.Payment.GetProduct("myfreecircusstarterpack2"); break;
                case "myfreecircusprofipack": offerPack = GameManager.Payment.GetProduct("myfreecircusprofipack"); break;
                case "myfreecircusprofipack2": offerPack = GameManager.Payment.GetProduct("myfreecircusprofipack2"); break;
            }
            if (offerPack == null)
            {
                // Reached when the name matches no case or the store returns no product for it.
                labelCost.text = "not available";
            }
            else
            {
                // The buy price shown is the store's own localized price string.
                string displayValue = offerPack.metadata.localizedPriceString;
                var buy = GameManager.Payment.GetProduct("myfreecircus01");
                string symbol = Alvario.Modules.Payment.CurrencyList.GetSymbol(buy.metadata.isoCurrencyCode);
                // The "value of" figure is one tenth of a reference product's local price times
                // offer.Price, rounded to two decimals and prefixed with the symbol for its
                // currency code; e.g. a price of 0.99 and Price 50 give 0.099 × 50 = 4.95.
                decimal displayValueInt = buy.metadata.localizedPrice / 10.0m;
                string discountValue = symbol + Math.Round((displayValueInt * (decimal)offer.Price), 2).ToString("#0.00");
                // The money slot appears only for offers with a positive money amount.
                guiMoneyElement.gameObject.SetActive(offer.Money > 0);
                if (offer.Money > 0)
                {
                    guiMoneyElement.Initialize("upcoin", offer.Money, 1.0f, string.Empty);
                }
                string valueOf = TranslationManager.GetTranslation("payment_SpecialOfferValueOf").Replace("{0}", discountValue);
                // Every discount label gets the same text, with {0} replaced by the computed
                // value.
                labelDiscount.ForEach(obj => obj.text = valueOf);
                labelCost.text = displayValue;
            }
        }
    }

    public override void Close()
    {
        // Data is cleared first so Update cannot close the popup again and a later buy click does
        // nothing.
        Data = null;
        base.Close();
        // Reopens the action bar that Initialize closed.
        GameManager.GetGUIElement(typeof(GUIActionBar)).Open();
        GameManager.ShowHUDs();
    }

    public void OnClickBuy()
    {
        if (offerPack != null && Data != null)
        {
            // The popup closes right after the purchase starts; the purchase is handled by
            // SpecialOfferManager.
            SpecialOfferManager.BuyOfferPack(offerPack, Data.Name);
            Close();
        }
    }

    /// <summary>
    /// Callback for OnPaymentInitialized; it rebuilds from the stored Data and does nothing if the
    /// popup was closed in the meantime.
    /// </summary>
    private void Initialize()
    {
        if (Data != null)
        {
            Initialize(Data);
        }
    }

    private void Update()
    {
        if (Data != null)
        {
            // The cast drops fractional seconds before formatting as hours, minutes and seconds.
            labelTime.text = Data.TimeRemaining.HasValue ? TimeAddon.ConvertSecondsToTimeString((int)Data.TimeRemaining.Value, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false) : string.Empty;
            // Closes once the remaining time reaches zero or less; because Close clears Data, this
            // happens only once.
            if (Data.TimeRemaining.HasValue && Data.TimeRemaining.Value <= 0)
            {
                Close();
            }
        }
    }
}
