using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Upgrade of the cash desk to its next level: the capacity gain and the costs. When money has
/// overflowed the full desk, the upgrade can also keep that overflow for extra diamonds.
/// </summary>
public class GUICashDeskUpgradeMenu : GUIBase
{
    [SerializeField]
    private UISprite spriteCashDesk;

    [SerializeField]
    private UISimpleBar barCapacity;

    [SerializeField]
    private UILabel labelCapacityIncrease;

    [SerializeField]
    private List<GUIItemCost> itemCostElements;

    [SerializeField]
    private UIGridCenter grid;

    [SerializeField]
    private GameObject overflowContainer;

    [SerializeField]
    private UILabel labelOverflowAmount;

    [SerializeField]
    private UILabel labelOverflowCost;

    private UpgradeManager.Upgrade upgradeData;

    /// <summary>
    /// Does nothing when the desk has no next level.
    /// </summary>
    public void Initialize()
    {
        upgradeData = UpgradeManager.CashDeskNextUpgrade;
        if (upgradeData == null)
        {
            return;
        }
        Open();

        // The next level's picture, e.g. level 2 shows "icon_building_cash_box_lv3".
        spriteCashDesk.spriteName = "icon_building_cash_box_lv" + (BuildingCashBox.Instance.ExpansionLevel + 1);

        int capacity = UpgradeManager.CashDeskCapacity ?? 0;
        int newCapacity = upgradeData.NewCapacity ?? capacity;
        barCapacity.MaxValue = newCapacity;
        barCapacity.CurrentValue = UpgradeManager.CashDeskCurrentAmount ?? 0;
        // The gain is new minus current capacity, e.g. 1500 - 1000 shows "+500".
        labelCapacityIncrease.text = "+" + (newCapacity - capacity);

        // Cost slots are filled like in the building upgrade menu: items first, then one money
        // slot, then one diamond slot; unused slots are hidden.
        List<ProductionManager.Item> items = upgradeData.Items ?? new List<ProductionManager.Item>();
        bool hasMoneyCost = false;
        bool hasCoinCost = false;
        for (int i = 0; i < itemCostElements.Count; i++)
        {
            if (i < items.Count)
            {
                itemCostElements[i].gameObject.SetActive(true);
                ProductionManager.Item owned = ProductionManager.GetItem(items[i].ID);
                itemCostElements[i].Initialize("Icon_" + items[i].ID, owned != null ? owned.Amount : 0, items[i].Amount, ProductionManager.GetItemName(items[i].ID));
            }
            else if (upgradeData.Money > 0 && !hasMoneyCost)
            {
                hasMoneyCost = true;
                itemCostElements[i].gameObject.SetActive(true);
                itemCostElements[i].Initialize("upcoin", GameManager.Player.Money, upgradeData.Money, "money");
            }
            else if (upgradeData.Coins > 0 && !hasCoinCost)
            {
                hasCoinCost = true;
                itemCostElements[i].gameObject.SetActive(true);
                itemCostElements[i].Initialize("Diamant", GameManager.Player.Coins, upgradeData.Coins, "vip_tickets");
            }
            else
            {
                itemCostElements[i].gameObject.SetActive(false);
            }
        }
        grid.Reposition();

        int overflow = UpgradeManager.CashDeskOverflowAmount ?? 0;
        overflowContainer.SetActive(overflow > 0);
        if (overflow > 0)
        {
            labelOverflowAmount.text = overflow.ToString();
            labelOverflowCost.text = upgradeData.OverflowCoins.ToString();
        }
    }

    /// <summary>
    /// Upgrades without keeping the overflow. Money and diamonds are checked first; the server
    /// checks the items.
    /// </summary>
    public void OnClickUpgrade()
    {
        Close();
        if (upgradeData.Money <= GameManager.Player.Money && upgradeData.Coins <= GameManager.Player.Coins)
        {
            NetworkRequests.UpgradeCashDesk(false);
        }
        else if (upgradeData.Money > GameManager.Player.Money)
        {
            CoinConvertManager.InitializeRequest();
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    /// <summary>
    /// Upgrades and keeps the overflowed money, for OverflowCoins diamonds.
    /// </summary>
    public void OnClickUpgradeKeepOverflow()
    {
        Close();
        UpgradeManager.PremiumUpgradeCashDeskRequest();
    }

    public void OnClickClose()
    {
        Close();
    }
}
