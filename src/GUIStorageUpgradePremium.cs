using UnityEngine;

/// <summary>
/// Offer to upgrade the silo or the shelter twice at once for diamonds, shown when the storage
/// has been full again and again.
/// </summary>
public class GUIStorageUpgradePremium : GUIBase
{
	[SerializeField]
	private UILabel labelDescription;

	[SerializeField]
	private UILabel labelPrice;

	[SerializeField]
	private UISprite spriteStorage;

	private bool isSilo;

	private int price;

	public void Initialize(bool isSilo, int price)
	{
		this.isSilo = isSilo;
		this.price = price;

		string part = isSilo ? "Silo" : "Shelter";
		this.labelDescription.text = TranslationManager.GetTranslation("popup_doubleUpgrade" + part + "_desc");
		this.labelPrice.text = price.ToString();

		// The icon is the storage building of the matching kind, when one exists.
		Building storage = BuildingManager.Buildings.Find(obj => obj is BuildingStorage && ((BuildingStorage)obj).IsSilo == isSilo);
		if (storage != null)
		{
			this.spriteStorage.spriteName = "Icon_b_" + storage.Data.Type;
		}

		this.Open();
	}

	/// <summary>
	/// The price is compared with the player's diamonds (Coins) before the request is sent.
	/// </summary>
	public void OnClickUpgrade()
	{
		this.Close();
		if (GameManager.Player.Coins >= this.price)
		{
			NetworkRequests.UpgradeStorageDoublePremium(this.isSilo);
		}
		else
		{
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
		}
	}

	public void OnClickClose()
	{
		this.Close();
	}
}
