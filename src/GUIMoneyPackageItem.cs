/*
 * Each item is one coin-to-money package in the money shop. Initialize stores the package and
 * shows its translated name, amounts and price, with the discount, bonus and best-price markers
 * shown only when their values are positive. OnClickPurchase buys the stored package or opens the
 * not-enough-currency window, and closes the shop in both cases.
 */
using I2.Loc;
using UnityEngine;

public class GUIMoneyPackageItem : MonoBehaviour
{
	[SerializeField]
	protected UILabel               labelAmount;
	[SerializeField]
	protected UILabel               labelBestPrice;
	[SerializeField]
	protected UILabel               labelDiscount;
	[SerializeField]
	protected UILabel               labelExtraAmount;
	[SerializeField]
	protected UILabel               labelName;
	[SerializeField]
	protected UILabel               labelPrice;
	private CoinConvertManager.CoinPackage    	packageData;
	
	public virtual void Initialize(CoinConvertManager.CoinPackage package)
	{
		packageData = package;
		
		// The name comes from a translation key built from the package Id.
		labelName.text=TranslationManager.GetTranslation("moneyshop_offer_"+package.Id);
		labelAmount.text=package.Money.ToString();
		labelPrice.text=package.Coins.ToString();
		
		if(package.BonusPercent > 0)
		{
			labelDiscount.gameObject.SetActive(true);
			// For example, a BonusPercent of 15 shows "+15%".
			labelDiscount.text="+"+package.BonusPercent.ToString()+"%";
		}
		else
		{
			labelDiscount.gameObject.SetActive(false);
		}
		
		if(package.BonusAmount > 0)
		{
			// The parent is toggled, so the whole bonus box is hidden, not just its label.
			labelExtraAmount.transform.parent.gameObject.SetActive(true);
			labelExtraAmount.text="+"+package.BonusAmount;
		}
		else
		{
			labelExtraAmount.transform.parent.gameObject.SetActive(false);
		}
		
		
		labelBestPrice.gameObject.SetActive(package.Special > 0);
	}
	
	public virtual void OnClickPurchase()
	{
	    // For example, with 50 coins and a package costing 80, the purchase is skipped and the
	    // not-enough-currency window opens instead.
	    if (GameManager.Player.Coins >= packageData.Coins)
	    {
	        CoinConvertManager.BuyPackage(packageData.Id);
	    }
	    else
	    {
	        GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
	    }

	    // The shop closes whether or not the purchase went ahead.
	    GameManager.GetGUIElement<GUIMoneyShop>().Close();
	}
}
