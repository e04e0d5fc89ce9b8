/*
 * Draws one cost row: the icon, an optional tooltip key, a valid or invalid marker and a coloured
 * "have / need" label. It returns whether the amount held covers the cost, so a caller can combine
 * several rows into one check.
 */
using Circus.Dialogs;
using UnityEngine;

public class GUIItemCost : MonoBehaviour
{
	[SerializeField]
	private UISprite spriteIcon;
	[SerializeField]
	private UISprite spriteValid;
	[SerializeField]
	private UISprite spriteInvalid;
	[SerializeField]
	private UILabel labelCost;
	[SerializeField]
	private Color colorValid;
	[SerializeField]
	private Color colorInvalid;

	public bool Initialize(string iconName, int amount, int cost, string itemName = "")
	{
		this.spriteIcon.spriteName = iconName;
		var tooltipCaster = base.GetComponent<TooltipCaster>();
		// The tooltip key is set only when both a name and a TooltipCaster exist, otherwise any
		// earlier key stays.
		if (!string.IsNullOrEmpty(itemName) && tooltipCaster != null)
		{
			tooltipCaster.TranslationKey = itemName;
		}
		// Once the amount is enough, the label caps at the cost: holding 12 against a cost of 5
		// shows "5 / 5", while holding 3 shows "3 / 5".
		if (amount >= cost)
		{
			this.spriteValid.gameObject.SetActive(true);
			this.spriteInvalid.gameObject.SetActive(false);
			this.labelCost.color = this.colorValid;
			this.labelCost.text = cost + " / " + cost;
			return true;
		}
		this.spriteValid.gameObject.SetActive(false);
		this.spriteInvalid.gameObject.SetActive(true);
		this.labelCost.color = this.colorInvalid;
		this.labelCost.text = amount + " / " + cost;
		return false;
	}
}
