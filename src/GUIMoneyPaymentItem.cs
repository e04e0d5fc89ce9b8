using UnityEngine;

/// <summary>
/// A money pack of the money shop that is bought in the store for real money, unlike the
/// diamond packages of its base class. The pack with the biggest bonus is marked as best price.
/// </summary>
public class GUIMoneyPaymentItem : GUIMoneyPackageItem
{
	private CoinConvertManager.MoneyOffer paymentData;

	public void Initialize(CoinConvertManager.MoneyOffer payment)
	{
		paymentData = payment;

		labelName.text = payment.Name;
		labelAmount.text = payment.Money.ToString();
		// The store's price string already holds the currency, e.g. "4,99 €".
		labelPrice.text = payment.Price;

		if (payment.Discount > 0)
		{
			labelDiscount.gameObject.SetActive(true);
			labelDiscount.text = "+" + payment.Discount + "%";
		}
		else
		{
			labelDiscount.gameObject.SetActive(false);
		}

		if (payment.BonusAmount > 0)
		{
			labelExtraAmount.transform.parent.gameObject.SetActive(true);
			labelExtraAmount.text = "+" + payment.BonusAmount;
		}
		else
		{
			labelExtraAmount.transform.parent.gameObject.SetActive(false);
		}

		labelBestPrice.gameObject.SetActive(payment.Special > 0);
	}

	/// <summary>
	/// Starts the store purchase; the money arrives with the payment callback.
	/// </summary>
	public override void OnClickPurchase()
	{
		CoinConvertManager.BuyMoneyPackage(paymentData.Id);

		GameManager.GetGUIElement<GUIMoneyShop>().Close();
	}
}
