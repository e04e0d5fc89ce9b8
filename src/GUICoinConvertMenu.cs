using UnityEngine;

/// <summary>
/// Exchanges diamonds for money at CoinConvertManager.ExchangeRate. The player picks the diamond
/// amount in steps; CoinConvertManager closes the window when the exchange is done.
/// </summary>
public class GUICoinConvertMenu : GUIBase
{
	[SerializeField]
	private UILabel labelPremium;

	[SerializeField]
	private UILabel labelMoney;

	[SerializeField]
	private UILabel labelExchangeRate;

	[SerializeField]
	private UIButton buttonDecrease;

	[SerializeField]
	private UIButton buttonIncrease;

	[SerializeField]
	private int step = 1;

	private int premiumAmount;

	public override void Open()
	{
		premiumAmount = step;
		UpdateDisplay();
		base.Open();
	}

	/// <summary>
	/// The amount goes up to the diamonds the player has, but never below one step.
	/// </summary>
	public void OnClickIncrease()
	{
		premiumAmount = Mathf.Min(premiumAmount + step, MaxPremiumAmount);
		UpdateDisplay();
	}

	public void OnClickDecrease()
	{
		premiumAmount = Mathf.Max(premiumAmount - step, step);
		UpdateDisplay();
	}

	public void OnClickConvert()
	{
		CoinConvertManager.ConvertPremiumRequest(premiumAmount);
	}

	public void OnClickClose()
	{
		Close();
	}

	private int MaxPremiumAmount
	{
		get
		{
			// Whole steps only, e.g. 23 diamonds at step 5 allow 20.
			return Mathf.Max(step, GameManager.Player.Coins / step * step);
		}
	}

	private void UpdateDisplay()
	{
		labelPremium.text = premiumAmount.ToString();
		labelMoney.text = (premiumAmount * CoinConvertManager.ExchangeRate).ToString();
		labelExchangeRate.text = "1 = " + CoinConvertManager.ExchangeRate;
		buttonDecrease.isEnabled = premiumAmount > step;
		buttonIncrease.isEnabled = premiumAmount < MaxPremiumAmount;
	}
}
