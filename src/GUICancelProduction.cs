using UnityEngine;

/// <summary>
/// Confirms aborting a running production; the item and its name are shown.
/// </summary>
public class GUICancelProduction : GUIBase
{
	[SerializeField]
	private UISprite spriteIcon;

	[SerializeField]
	private UILabel labelDescription;

	private ProductionManager.Production production;

	public void Initialize(ProductionManager.Production production)
	{
		this.production = production;
		this.spriteIcon.spriteName = "Icon_" + production.ItemID;
		// %%VARIABLE%% in the translation is replaced by the item's translated name.
		this.labelDescription.text = TranslationManager.GetTranslation("popup_cancelProduction_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(ProductionManager.GetItemName(production.ItemID)));
		this.Open();
	}

	/// <summary>
	/// ProductionManager decides whether the production may still be aborted.
	/// </summary>
	public void OnClickCancelProduction()
	{
		this.Close();
		ProductionManager.AbortProductionRequest(this.production);
	}

	public void OnClickClose()
	{
		this.Close();
	}
}
