/*
 * An item slot that shows an icon, a count mirrored onto an optional shadow label, and a tooltip
 * key. It has three Initialize overloads: one for an item object, one for a nullable numeric
 * amount, and one for free text. Only the text overload stores infoText. OnClickShowItemInfo then
 * starts SwitchInfo, which replays the TweenScale and at half its duration swaps the icon for the
 * info label, or swaps back, so repeated clicks toggle between the two sides.
 */
using System.Collections;
using System.Collections.Generic;
using Circus.Dialogs;
using UnityEngine;

public class GUIItemCount : MonoBehaviour
{
	public UISprite spriteIcon;
	public UILabel labelCount;
	public UILabel shadowLabelCount;
	public UILabel labelInfoText;
	private string infoText;

	/// <summary>
	/// A null item hides only the count labels; the icon keeps whatever state and sprite it had.
	/// </summary>
	public void Initialize(ProductionManager.Item item, float iconScale = 1f)
	{
		if (item != null)
		{
			this.spriteIcon.gameObject.SetActive(true);
			// The scale is applied uniformly on all three axes, so 0.8 shrinks the icon to 80
			// percent.
			this.spriteIcon.transform.localScale = new Vector3(iconScale, iconScale, iconScale);
			this.spriteIcon.spriteName = "Icon_" + item.ID;
			this.labelCount.gameObject.SetActive(true);
			this.labelCount.text = item.Amount.ToString();
			if (this.shadowLabelCount != null)
			{
				this.shadowLabelCount.gameObject.SetActive(true);
				this.shadowLabelCount.text = item.Amount.ToString();
			}
			var tooltipCaster = base.gameObject.GetComponent<TooltipCaster>();
			// Returning here also skips hiding labelInfoText further down when the slot has no
			// TooltipCaster.
			if (!(tooltipCaster != null))
			{
				return;
			}
			// A null Name falls back to a name looked up by the item's ID.
			string text = item.Name ?? ProductionManager.GetItemName(item.ID);
			tooltipCaster.TranslationKey = text;
		}
		else
		{
			this.labelCount.gameObject.SetActive(false);
			if (this.shadowLabelCount != null)
			{
				this.shadowLabelCount.gameObject.SetActive(false);
			}
		}
		if (this.labelInfoText != null)
		{
			this.labelInfoText.gameObject.SetActive(false);
		}
	}

	public void Initialize(string iconName, int? itemAmount = null, float iconScale = 1f, string itemName = "")
	{
		// An empty icon name or a missing sprite leaves the icon exactly as it was.
		if (!string.IsNullOrEmpty(iconName) && this.spriteIcon != null)
		{
			this.spriteIcon.gameObject.SetActive(true);
			this.spriteIcon.transform.localScale = new Vector3(iconScale, iconScale, iconScale);
			this.spriteIcon.spriteName = iconName;
		}
		// A null amount hides both count labels instead of showing a number.
		if (itemAmount.HasValue)
		{
			this.labelCount.gameObject.SetActive(true);
			this.labelCount.text = itemAmount.Value.ToString();
			if (this.shadowLabelCount != null)
			{
				this.shadowLabelCount.gameObject.SetActive(true);
				this.shadowLabelCount.text = itemAmount.Value.ToString();
			}
		}
		else
		{
			if (this.labelCount != null)
			{
				this.labelCount.gameObject.SetActive(false);
			}
			if (this.shadowLabelCount != null)
			{
				this.shadowLabelCount.gameObject.SetActive(false);
			}
		}
		if (this.labelInfoText != null)
		{
			this.labelInfoText.gameObject.SetActive(false);
		}
		var tooltipCaster = base.gameObject.GetComponent<TooltipCaster>();
		if (tooltipCaster == null || string.IsNullOrEmpty(itemName))
		{
			return;
		}
		tooltipCaster.TranslationKey = itemName;
	}

	public void Initialize(string iconName, string text, string itemName = "", string infoText = "")
	{
		// This value feeds OnClickShowItemInfo. This overload does not reactivate the count
		// labels, so they stay as earlier calls left them.
		this.infoText = infoText;
		this.spriteIcon.gameObject.SetActive(true);
		if (!string.IsNullOrEmpty(iconName))
		{
			this.spriteIcon.spriteName = iconName;
		}
		this.labelCount.text = text;
		if (this.shadowLabelCount != null)
		{
			this.shadowLabelCount.text = text;
		}
		if (this.labelInfoText != null)
		{
			this.labelInfoText.gameObject.SetActive(false);
		}
		var tooltipCaster = base.gameObject.GetComponent<TooltipCaster>();
		if (tooltipCaster == null || string.IsNullOrEmpty(itemName))
		{
			return;
		}
		tooltipCaster.TranslationKey = itemName;
	}

	public void OnClickShowItemInfo()
	{
		// The info only flips when labelInfoText exists and a non-empty infoText was stored by the
		// text overload.
		if (this.labelInfoText != null && this.infoText.Length > 0)
		{
			this.labelInfoText.text = this.infoText;
			base.StartCoroutine(this.SwitchInfo());
		}
	}

	private IEnumerator SwitchInfo()
	{
		base.GetComponent<TweenScale>().ResetToBeginning();
		base.GetComponent<TweenScale>().PlayForward();
		// The swap happens at the tween's midpoint, so a 0.4 second tween switches sides after 0.2
		// seconds.
		yield return new WaitForSeconds(base.GetComponent<TweenScale>().duration * 0.5f);
		// The choice depends on which side is currently active, so a second click returns to the
		// icon.
		if (this.spriteIcon.gameObject.activeSelf)
		{
			this.spriteIcon.gameObject.SetActive(false);
			this.labelInfoText.gameObject.SetActive(true);
		}
		else
		{
			this.spriteIcon.gameObject.SetActive(true);
			this.labelInfoText.gameObject.SetActive(false);
		}
	}
}
