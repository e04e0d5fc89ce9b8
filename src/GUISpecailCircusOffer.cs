using UnityEngine;

/// <summary>
/// Popup for one special money pack of the store: its name, the money it gives, its price, the
/// price it would have at the regular rate and the discount.
/// </summary>
public class GUISpecailCircusOffer : GUIBase
{
    [SerializeField] private UILabel labelName;
    [SerializeField] private UILabel labelMoney;
    [SerializeField] private UILabel labelPrice;
    [SerializeField] private UILabel labelOriginalPrice;
    [SerializeField] private UILabel labelDiscount;

    public CoinConvertManager.SpecialOffer Data { get; private set; }

    public void Initialize(CoinConvertManager.SpecialOffer offer)
    {
        Data = offer;
        Open();

        // The name is the store's localized product title, so it is shown as it is.
        labelName.text = offer.Name;
        labelMoney.text = offer.Money.ToString();
        labelPrice.text = offer.Price;
        labelOriginalPrice.text = offer.OriginalPrice;

        // Like the money packs, the discount badge is shown only for a positive discount.
        labelDiscount.gameObject.SetActive(offer.Discount > 0);
        labelDiscount.text = "+" + offer.Discount + "%";
    }

    public void OnClickBuy()
    {
        // BuySpecialOffer counts the offer as bought and closes the open window.
        CoinConvertManager.BuySpecialOffer(Data);
        Close();
    }

    public void OnClickClose()
    {
        Close();
    }
}
