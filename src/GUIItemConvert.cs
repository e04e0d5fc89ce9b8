/*
 * A dialog that offers to hand in some of a stored item. Initialize opens it, closes the action
 * bar, hides HUDs and fills the labels from the item's amount and per-unit value. It then sets up
 * the count input. Each change of the input runs OnChangeValue, which shows the floored total for
 * the chosen count. OnClickDonate sends that count through ProductionManager.DonateItemRequest and
 * closes the dialog.
 */
using UnityEngine;

public class GUIItemConvert : GUIBase
{
	[SerializeField]
	private UILabel labelHeader;
	[SerializeField]
	private UISprite spriteInfoIcon;
	[SerializeField]
	private UILabel labelInfoHead;
	[SerializeField]
	private UILabel labelItemCount;
	[SerializeField]
	private UILabel labelInfoValueOneItem;
	[SerializeField]
	private UILabel labelInfoValueAllItems;
	[SerializeField]
	private UILabel labelInfoItemCount;
	[SerializeField]
	private UILabel labelConvertHead;
	[SerializeField]
	private UISprite spriteConvertIcon;
	[SerializeField]
	private UIChangeValue inputConvertItemCount;
	[SerializeField]
	private UILabel labelConvertExpCount;

	public ProductionManager.Item Data { get; private set; }

	public void Initialize(ProductionManager.Item item)
	{
		base.Open();
		GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
		GameManager.HideHUDs(false, true, true);
		this.Data = item;
		this.spriteInfoIcon.spriteName = "Icon_" + item.ID;
		this.spriteConvertIcon.spriteName = "Icon_" + item.ID;
		this.labelHeader.text = TranslationManager.GetTranslation(item.IsSilo ? "itemConvert_headSilo" : "itemConvert_head");
		this.labelItemCount.text = TranslationManager.GetTranslation(item.Name) + " (" + item.Amount + "x)";
		this.labelInfoHead.text = TranslationManager.GetTranslation(item.IsSilo ? "itemConvert_infoSilo" : "itemConvert_info");
		this.labelConvertHead.text = TranslationManager.GetTranslation(item.IsSilo ? "itemConvert_convertSilo" : "itemConvert_convert");
		this.labelInfoItemCount.text = item.Amount + "x";
		// Value is a float and is floored only for display, so 3 items at 2.5 each show 2 per item
		// and floor(7.5) = 7 in all.
		this.labelInfoValueOneItem.text = Mathf.Floor(item.Value).ToString();
		this.labelInfoValueAllItems.text = Mathf.Floor(item.Value * (float)item.Amount).ToString();
		// The EventDelegate names its target method by string, so OnChangeValue must keep this
		// exact name.
		this.inputConvertItemCount.OnChange = new EventDelegate(this, "OnChangeValue");
		// A crop that no current production uses gets Amount - 1 as the second argument instead of
		// Amount: Amount 5 gives (1, 4, 1), and an Amount of 1 or less gives (0, 0, 0).
		if (this.Data.Category == "crop" && !ProductionManager.Productions.Exists((ProductionManager.Production obj) => obj.ItemID == item.ID))
		{
			if (item.Amount <= 1)
			{
				this.inputConvertItemCount.Initialize(0, 0, 0);
				return;
			}
			this.inputConvertItemCount.Initialize(1, item.Amount - 1, 1);
			return;
		}
		else
		{
			this.inputConvertItemCount.Initialize(1, item.Amount, 1);
		}
	}

	private void OnChangeValue()
	{
		// Recomputed from the current input value, so choosing 4 units at Value 2.5 shows 10.
		this.labelConvertExpCount.text = Mathf.Floor((float)this.inputConvertItemCount.Value * this.Data.Value).ToString();
	}

	public void OnClickDonate()
	{
		ProductionManager.DonateItemRequest(this.Data.ID, this.inputConvertItemCount.Value);
		base.Close();
	}
}
