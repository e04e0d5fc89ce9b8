/*
 * Shows a trader warning popup for missing money, missing diamonds or a full storage, and sends
 * the confirm button to the matching follow-up. Initialize stores the code, fills the text, icon
 * and buy button, then opens the window. OnClickConfirm reads the stored code, so it acts on the
 * last Initialize call.
 */
using UnityEngine;

public class GUITraderWarning : GUIBase
{
	/// <summary>
	/// The warning codes Initialize takes.
	/// </summary>
	public enum Type
	{
		Money = 1,
		Coins = 2,
		StorageFull = 3
	}

	[SerializeField]
	private GUIOpenJavascriptWindowButton portalPaymentButton;

	[SerializeField]
	private UISprite warningSprite;

	[SerializeField]
	private UILabel labelMessage;

	private int warningCode;

	[SerializeField]
	private UIButton _btnBuyNow;

	[SerializeField]
	private UILabel _lblButtonBuyNow;

	public void Initialize(int warningCode)
	{
		this.warningCode = warningCode;
		// Codes other than 1 to 3 change no widget, but the window still opens.
		switch (warningCode)
		{
		case 1:
			labelMessage.text = TranslationManager.GetTranslation("popup_trader_warning_no_money");
			warningSprite.spriteName = "upcoin";
			_btnBuyNow.gameObject.SetActive(true);
			_btnBuyNow.isEnabled = true;
			_lblButtonBuyNow.text = TranslationManager.GetTranslation("Yes");
			break;
		case 2:
			labelMessage.text = TranslationManager.GetTranslation("popup_trader_warning_no_diamonds");
			warningSprite.spriteName = "Diamant";
			_btnBuyNow.gameObject.SetActive(true);
			_btnBuyNow.isEnabled = true;
			_lblButtonBuyNow.text = TranslationManager.GetTranslation("Yes");
			break;
		case 3:
			labelMessage.text = TranslationManager.GetTranslation("popup_trader_warning_no_storage");
			warningSprite.spriteName = "Icon_b_2";
			// Takes the first storage building found; the buy button stays clickable only when
			// UpgradeManager has an upgrade for its ID. Unlike the other codes, this case does not
			// activate the button object.
			Building storage = BuildingManager.Buildings.Find(b => b is BuildingStorage);
			_btnBuyNow.isEnabled = UpgradeManager.GetUpgrade(storage.Data.ID.Value) != null;
			_lblButtonBuyNow.text = TranslationManager.GetTranslation("popup_upgradeStorage_btn");
			ProductionManager.RecordFullSilo();
			break;
		}
		// The portal payment button works only for the diamond warning.
		portalPaymentButton.enabled = warningCode == 2;
		Open();
	}

	public void Initialize(Type warningType)
	{
		Initialize((int)warningType);
	}

	public void OnClickConfirm()
	{
		switch (warningCode)
		{
		case 1:
			GameManager.CloseOpenWindow();
			CoinConvertManager.InitializeRequest();
			break;
		case 2:
			GameManager.CloseOpenWindow();
			GameManager.OpenPaymentWindow();
			break;
		case 3:
			GameManager.CloseOpenWindow();
			UpgradeManager.InitializeStorageUpgradeMenu();
			break;
		}
		Close();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Closes when the app resumes from pause, not when it is paused.
		if (!pauseStatus)
		{
			Close();
		}
	}
}
