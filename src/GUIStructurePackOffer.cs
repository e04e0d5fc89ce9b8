/*
 * Timed structure pack offer window. Initialize opens it, hides the action bar and HUDs, and fills
 * the cost, headline, structure icon and bonus percent. It then fills the icon and label slots,
 * first from the pack's items with amounts, then from extra structures with translated names.
 * Close brings the action bar and HUDs back, and a purchase or the offer timer leaving its running
 * range also closes it. FixedUpdate refreshes the countdown on every physics step.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIStructurePackOffer : GUIBase
{
	[SerializeField]
	UILabel labelCost;

	[SerializeField]
	UILabel labelHeadline;

	[SerializeField]
	UILabel labelBonus;

	[SerializeField]
	List<UILabel> labelItem;
	
	[SerializeField]
	UILabel labelTimer;

	[SerializeField]
	UISprite spriteStructure;

	[SerializeField]
	List<UISprite> spriteItem;

	public override void Close()
	{
		base.Close();
		GameManager.GetGUIElement(typeof(GUIActionBar)).Open();
		GameManager.ShowHUDs();
	}

	public void Initialize()
	{
		Open();
		GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
		GameManager.HideHUDs(true, true, true);
		labelCost.text = SpecialOfferManager.ActualStructurePackOffer.PremiumPrice.ToString();
		labelHeadline.text = TranslationManager.GetTranslation("structurePackOffer_Headline");
		spriteStructure.spriteName = "Icon_b_" + SpecialOfferManager.ActualStructurePackOffer.Structure;
		labelBonus.text = TranslationManager.GetTranslation("structurePackOffer_bonus").Replace("%%bonus%%", SpecialOfferManager.ActualStructurePackOffer.Bonus.ToString() + "%");
		// One running index is shared by both loops, so structures follow the items: 2 items and 1
		// structure fill slots 0, 1 and 2. Slots past the last one used are not touched.
		int count = 0;
        if (SpecialOfferManager.ActualStructurePackOffer.Items != null)
        {
            foreach (ProductionManager.Item item in SpecialOfferManager.ActualStructurePackOffer.Items)
            {
                spriteItem[count].spriteName = "Icon_" + item.ID;
                labelItem[count].text = "x" + item.Amount.ToString();
                count++;
            }
        }
        if (SpecialOfferManager.ActualStructurePackOffer.Structures != null)
        {
            foreach (int structureID in SpecialOfferManager.ActualStructurePackOffer.Structures)
            {
                spriteItem[count].spriteName = "Icon_b_" + structureID;
                // The label is empty when no shop entry has this building ID.
                labelItem[count].text = ShopManager.ShopEntries.Find(obj => obj.BuildingID == structureID) != null ? TranslationManager.GetTranslation(ShopManager.ShopEntries.Find(obj => obj.BuildingID == structureID).Name) : string.Empty;
                count++;
            }
        }
	}

	public void OnClickBuy()
	{
		// Buying only happens while an offer is current.
		if (SpecialOfferManager.ActualStructurePackOffer != null)
		{
			SpecialOfferManager.BuyCurrentStructurePack();
			Close();
		}
	}

	public void OnClickClose()
	{
		Close();
	}

	void FixedUpdate()
	{
		if (SpecialOfferManager.ActualStructurePackOffer != null)
		{
			labelTimer.text = TimeAddon.ConvertSecondsToTimeString((int)SpecialOfferManager.ActualStructurePackOffer.TimerOfferEnd, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
			// The window closes once the end timer reaches zero, or when the start timer is
			// positive again.
			if (SpecialOfferManager.ActualStructurePackOffer.TimerOfferEnd <= 0d || SpecialOfferManager.ActualStructurePackOffer.TimerOfferStart > 0d)
			{
				Close();
			}
		}
	}
}
