/*
 * Shows what the dolphin show renovation costs in a fixed set of cost slots and buys it on
 * confirm. All slots are hidden first; item costs then fill slots from the start, and money and
 * premium currency each take at most one of the following slots when their cost is above zero.
 * Each slot shows the player's current amount against the required amount.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIExtendDolphinShowArea : GUIBase
{
    [SerializeField]
    private List<GUIItemCost> itemsNeededDisplay = new List<GUIItemCost>();

    public void Initialize()
    {
        Open();

        bool moneyAdded = false;
        bool premiumCurrencyAdded = false;

        foreach(GUIItemCost itemCost in itemsNeededDisplay)
        {
            itemCost.gameObject.SetActive(false);
        }
        
        for (int i = 0; i < itemsNeededDisplay.Count; i++)
        {
            // E.g. 4 slots, 2 item costs, and both money and premium costs: slots 0 and 1 show
            // items, 2 money, 3 premium. With fewer slots, the later costs are not displayed.
            if (i < DolphinShowManager.Instance.RenovationItemCosts.Count)
            {
                itemsNeededDisplay[i].gameObject.SetActive(true);
                // The player's held amount comes from the ProductionManager item with the same ID.
                itemsNeededDisplay[i].Initialize("Icon_" + DolphinShowManager.Instance.RenovationItemCosts[i].ID, ProductionManager.Items.Find(obj => obj.ID == DolphinShowManager.Instance.RenovationItemCosts[i].ID).Amount, DolphinShowManager.Instance.RenovationItemCosts[i].Amount, ProductionManager.GetItemName(DolphinShowManager.Instance.RenovationItemCosts[i].ID));
            }
            else if (!moneyAdded && DolphinShowManager.Instance.RenovationMoney > 0)
            {
                itemsNeededDisplay[i].gameObject.SetActive(true);
                itemsNeededDisplay[i].Initialize("upcoin", GameManager.Player.Money, DolphinShowManager.Instance.RenovationMoney, "money");
                moneyAdded = true;
            }
            else if (!premiumCurrencyAdded && DolphinShowManager.Instance.RenovationPremiumCosts > 0)
            {
                itemsNeededDisplay[i].gameObject.SetActive(true);
                itemsNeededDisplay[i].Initialize("Diamant", GameManager.Player.Coins, DolphinShowManager.Instance.RenovationPremiumCosts, "vip_tickets");
                premiumCurrencyAdded = true;
            }
        }
    }

    public void OnClickBuy()
    {
        // The purchase is left to DolphinShowManager, and the popup closes whatever the result.
        DolphinShowManager.Instance.BuyRenovation();
        Close();
    }
}
