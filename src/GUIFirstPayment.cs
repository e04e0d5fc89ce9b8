/*
 * Builds the first-purchase offer popup from a JSON payload. Initialize reads a content ID and a
 * coin count from "firstPayment". If a decoration type has that ID, it works out a value label
 * from the store product's localized price and fills a table with the type's drop chances. It then
 * opens the window and hides the HUDs; Close shows them again.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using JsonWorkaround;
using Alvario.Modules.Payment;


public class GUIFirstPayment : GUIBase
{
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UITable _tableItems;
    [SerializeField]
    private UISprite _sprIcon;
    [SerializeField]
    private GUIItemCount scrollViewElement;

    [SerializeField]
    private GameObject valueBadge;
    [SerializeField] private UILabel _lblDiscount;


    public void OnClickBuyDiamonds()
    {
        this.Close();
        GameManager.OpenPaymentWindow();
    }

	public override void Close ()
	{
        base.Close();
        GameManager.ShowHUDs();
	}

	public void Initialize (JsonObject data)
	{
		int content;
		int coins;

		try
		{
		    // Any exception while reading these values is logged as a warning and the method
		    // returns without opening the window.
		    JsonObject firstPayment = data.GetObject("firstPayment");
			content = firstPayment.GetInt("content").Value;
			coins = firstPayment.GetInt("coins").Value;
		}
		catch (Exception e)
		{
            Debug.LogWarning(e);
			return;
		}	
        _sprIcon.spriteName = "Icon_b_" + content;
		DecorationManager.DecorationType currentType = DecorationManager.DecorationTypes.Find(obj => obj.ID == content);
	    // Stays empty when no shop entry has this building ID.
	    string shopName = ShopManager.ShopEntries.Find(obj => obj.BuildingID == content) != null
	        ? ShopManager.ShopEntries.Find(obj => obj.BuildingID == content).Name
	        : string.Empty;
		if(currentType != null)
		{
            // A missing product also returns before Open, so the window stays closed.
            Product prod = GameManager.Payment.GetProduct("myfreecircus01");
			if (prod == null)
			{
				Debug.LogWarning("Product not found");
				return;
			}
		    decimal defaultPrice = (decimal) prod.metadata.localizedPrice;
            // new decimal(100, 0, 0, false, 1) is 10.0, so onePer is the price divided by ten. A
            // price of 4.99 with 30 coins gives 0.499 × 30 = 14.97, rounded to two places.
            decimal onePer = (decimal)defaultPrice / new decimal(100, 0, 0, false, 1);
            defaultPrice = Math.Round(onePer * coins, 2);
			_lblDiscount.text = TranslationManager.GetTranslation("popup_firstPayment_ValueOf").Replace("{0}", defaultPrice.ToString("#0.00") + CurrencyList.GetSymbol(prod.metadata.isoCurrencyCode));
            
			foreach(DecorationManager.DropChance dropChance in currentType.DropChances)
			{
                // Each row is cloned from scrollViewElement, which is then hidden so only the
                // clones remain visible.
                GUIItemCount item = UnityEngine.Object.Instantiate(scrollViewElement); 
                item.transform.parent = _tableItems.transform;
			    item.transform.localScale = Vector3.one;
			    item.gameObject.SetActive(true);
				item.Initialize("Icon_" + dropChance.ItemID, dropChance.Chance + "%", ProductionManager.GetItemName(dropChance.ItemID), string.Empty);
			}
            scrollViewElement.gameObject.SetActive(false);

            // new decimal(2, 0, 0, false, 1) is 0.2. A computed value at or below it, for example
            // with coins 0, replaces the value text with the translated shop name.
            if (defaultPrice <= new decimal(2, 0, 0, false, 1))
            {
                _lblDiscount.text = TranslationManager.GetTranslation(shopName);
            }
		}
		// Also reached when no decoration type matches; the window then opens with only the icon
		// set.
		this.Open();
        GameManager.HideHUDs(true, true, true);
	}
}
