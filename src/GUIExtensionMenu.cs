/*
 * Shows the cost of extending an area in a fixed set of slots and sends the buy request on
 * confirm. Tool items fill slots from the start, then money and premium currency take one slot
 * each when above zero, and the remaining slots are hidden. Both the close and extend buttons
 * close through GameManager.CloseOpenWindow.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIExtensionMenu : GUIBase
{
    [SerializeField]
    private UIButton buttonExtend;

    [SerializeField]
    private List<GUIItemCost> itemCost;
		
	public void Initialize(List<ProductionManager.Item> toolCost, int moneyCost, int coinCost)
	{
	    var allItemsAffordable = true;
        for (int i = 0; i < itemCost.Count; i++)
		{
			if(i < toolCost.Count)
			{
				itemCost[i].gameObject.SetActive(true);
			    ProductionManager.Item productionItem = ProductionManager.Items.Find(obj => obj.ID == toolCost[i].ID);
				// The player's held amount and the item name come from the ProductionManager item
				// with the same ID.
				allItemsAffordable &= itemCost[i].Initialize("Icon_" + toolCost[i].ID, productionItem.Amount, toolCost[i].Amount, productionItem.Name);
			}
			else if(moneyCost > 0)
			{
				itemCost[i].gameObject.SetActive(true);
				allItemsAffordable &= itemCost[i].Initialize("upcoin", GameManager.Player.Money, moneyCost, "money");
			    // Zeroing the parameter makes later slots skip to the coin cost or be hidden, so
			    // money is shown once.
			    moneyCost = 0;
			}
			else if(coinCost > 0)
			{
				itemCost[i].gameObject.SetActive(true);
				allItemsAffordable &= itemCost[i].Initialize("Diamant", GameManager.Player.Coins, coinCost, "vip_tickets");
                coinCost = 0;
			}
			else
			{
				itemCost[i].gameObject.SetActive(false);
			}
		}
	}
	
	public void OnClickClose()
	{
		GameManager.CloseOpenWindow();
	}
	
	public void OnClickExtend()
	{
		ExtensionManager.BuyAreaRequest();
		// The extend button sends the request and then closes the same way as the close button.
		OnClickClose();
	}
}
