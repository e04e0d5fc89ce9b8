/*
 * One entry of the payment list, showing a store product's title, price, diamond amount, discount
 * and an optional first-payment bonus building. Initialize looks up and keeps the store product
 * for the item's package ID, and OnClickPurchase later buys that same product and closes the
 * payment window.
 */
using UnityEngine;
using Alvario.Modules.Payment;
using UnityEngine.Purchasing;

public class GUIPaymentItem : MonoBehaviour
{
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private UILabel labelAmount;
    [SerializeField]
    private UILabel labelPaymentBonus;

    [SerializeField]
    private UILabel labelPrice;
    [SerializeField]
    private UILabel labelDiscount;

    [SerializeField]
    private UISprite spritePaymentBonus;
    
    private Product _product;
    
    public void Initialize(PaymentItem item)
    {
         // The product is kept so the purchase uses the same product the labels were filled from.
         _product = GameManager.Payment.GetProduct(item.PackageId);

        // Display payment bonus (first payment bonus)
        SpecialOfferManager.PaymentBonus paymentBonus =
            SpecialOfferManager.ActualPaymentBonuses.Find(
                    delegate (SpecialOfferManager.PaymentBonus obj)
                        {
                             // Find returns the first bonus in list order whose minimum is at most
                             // the item's value; with minimums 10 then 5, an item of value 7 gets
                             // the second.
                             return obj.PackageMinimum <= item.Value;
                        }
             );

        // Package name
        labelName.text = _product.metadata.localizedTitle;

        // Package amount
        labelAmount.text = string.Format("{0} {1}", item.BonusValue, TranslationManager.GetTranslation("diamonds"));

        // Uses the store's own formatted price string, including currency.
        labelPrice.text = _product.metadata.localizedPriceString;

        // The discount shows as, for example, +20% and is hidden when it is zero or negative.
        if (item.Discount > 0)
        {
            labelDiscount.gameObject.SetActive(true);
            labelDiscount.text = "+" + item.Discount + "%";
        }
        else
        {
            labelDiscount.gameObject.SetActive(false);
        }
        
        // The bonus widgets are optional; if they are not assigned, the bonus part is skipped.
        if (spritePaymentBonus != null && labelPaymentBonus != null)
        {
            if (paymentBonus != null)
            {
                // The bonus is shown only if its ContentID matches a shop building; otherwise both
                // bonus widgets are hidden.
                ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(delegate(ShopManager.ShopEntry obj)
                {
                    return obj.BuildingID == paymentBonus.ContentID;
                });

                if (shopEntry != null)
                {
                    spritePaymentBonus.gameObject.SetActive(true);
                    labelPaymentBonus.gameObject.SetActive(true);
                    spritePaymentBonus.spriteName = "Icon_b_" + paymentBonus.ContentID;
                    labelPaymentBonus.text = "+ " + TranslationManager.GetTranslation(shopEntry.Name);
                }
                else
                {
                    spritePaymentBonus.gameObject.SetActive(false);
                    labelPaymentBonus.gameObject.SetActive(false);
                }
            }
            else
            {
                spritePaymentBonus.gameObject.SetActive(false);
                labelPaymentBonus.gameObject.SetActive(false);
            }
        }
    }

    public void OnClickPurchase()
    {
        // Marks the last payment as not coming from an offer pack before starting the purchase.
        PlayerPrefs.SetString("lastPaymentWasOfferPack", "no");

        GameManager.Payment.Purchase(_product.definition.id);

        // The payment window closes right after Purchase returns.
        GameManager.GetGUIElement<GUIPayment>().Close();
    }
}
