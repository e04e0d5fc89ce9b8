/*
 * Offers to serve a waiting visitor at once for a diamond cost. Initialize checks the main item
 * first and the topping second, then shows the icon, translated name and description of the one
 * that is missing before opening. If neither is missing, it returns without opening. OnClickServe
 * closes the popup and then sends the stored visitor and cost to VisitorManager.
 */
using UnityEngine;

public class GUIServeImmediately : GUIBase
{
	[SerializeField]
	private UILabel labelDiamondAmount;

	[SerializeField]
	private UILabel labelHeader;

	[SerializeField]
	private UILabel labelDescription;

	[SerializeField]
	private UILabel labelName;

	private int diamondCost;

	private BuildingCharacter visitor;

	[SerializeField]
	private UISprite spriteProductIcon;

	public void Initialize(BuildingCharacter character, int diamondCost)
	{
		this.diamondCost = diamondCost;
		visitor = character;
		if (!character.IsItemAvailable())
		{
			spriteProductIcon.spriteName = "Icon_" + visitor.ItemNeeded.ID;
			// The name comes from the ProductionManager item whose ID matches the needed item. If
			// none matches, string.Empty is passed to the translation instead.
			labelName.text = TranslationManager.GetTranslation(ProductionManager.Items.Find((ProductionManager.Item obj) => obj.ID == visitor.ItemNeeded.ID) != null ? ProductionManager.Items.Find((ProductionManager.Item obj) => obj.ID == visitor.ItemNeeded.ID).Name : string.Empty);
            labelDescription.text = TranslationManager.GetTranslation("popup_serve_desc");

		}
		else if (visitor.ToppingItemNeeded != null && !character.IsToppingAvailable())
		{
			spriteProductIcon.spriteName = "Icon_" + visitor.ToppingItemNeeded.ID;
			labelName.text = TranslationManager.GetTranslation(ProductionManager.Items.Find((ProductionManager.Item obj) => obj.ID == visitor.ToppingItemNeeded.ID) != null ? ProductionManager.Items.Find((ProductionManager.Item obj) => obj.ID == visitor.ToppingItemNeeded.ID).Name : string.Empty);
			labelDescription.text = TranslationManager.GetTranslation("popup_serve_topping_desc");
		}
		else
		{
			// With nothing missing, the cost label is left as it was and the popup stays closed.
			return;
		}

		labelDiamondAmount.text = diamondCost.ToString();
		Open();
	}

	public void OnClickServe()
	{
		Close();
		VisitorManager.InstantServeRequest(visitor, diamondCost);
	}

	/// <summary>
	/// On resume (pauseStatus false) the popup is closed.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			Close();
		}
	}
}
