/*
 * Upgrade confirmation window. Initialize stores the upgrade and picks a storage layout (silo or
 * shelter, with capacity bar and increase) or the normal or booth-slot layout. It then fills a
 * fixed pool of cost elements: item costs first, then money, then diamonds, with the rest hidden.
 * OnClickUpgrade checks the diamond balance and sends a slot or a building upgrade request, or
 * opens the not-enough-currency window, then closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIUpgradeMenu : GUIBase
{
    [SerializeField]
    private UILabel labelHeader;

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UISprite spriteIconBuilding;

    [SerializeField]
    private UIButton buttonUpgrade;

    [SerializeField]
    private UILabel labelStorageIncrease;

    [SerializeField]
    private UILabel labelUpgradeButton;

    [SerializeField]
    private UISimpleBar barStorage;

    [SerializeField]
    private List<GUIItemCost> itemCostElements;

    [SerializeField]
    private UIGridCenter _grid;

    /// <summary>
    /// Set by Initialize; decides which request OnClickUpgrade sends.
    /// </summary>
    private bool upgradeIsBoothSlot;
    private UpgradeManager.Upgrade upgradeData;

    private void Awake()
    {
        // Shows the bar at start-up; Initialize hides it again for layouts other than storage.
        this.barStorage.gameObject.SetActive(true);
    }

    public void Initialize(UpgradeManager.Upgrade upgradeData, BuildingManager.BuildingData buildingData, bool upgradeBoothSlot = false)
    {
        this.Open();
        this.upgradeData = upgradeData;
        this.upgradeIsBoothSlot = upgradeBoothSlot;

        // Upgrade for Shelter/Silo? -> Different layout
        if ((GameManager.SelectedBuilding is BuildingStorage) && upgradeData.NewCapacity != null)
        {
            labelStorageIncrease.gameObject.SetActive(true);
            this.barStorage.gameObject.SetActive(true);
            bool isSilo = ((BuildingStorage)GameManager.SelectedBuilding).IsSilo;
            this.barStorage.MaxValue = (int)upgradeData.NewCapacity;
            this.barStorage.CurrentValue = ProductionManager.GetItemAmount(isSilo);
            // The label shows the capacity gain: a new capacity of 150 over a current silo
            // capacity of 100 gives "+50".
            int storageDiff = (int)upgradeData.NewCapacity - (isSilo ? ProductionManager.SiloCapacity : ProductionManager.ShelterCapacity);
            labelStorageIncrease.text = "+" + storageDiff;
            this.labelDescription.text = isSilo ? TranslationManager.GetTranslation("popup_upgradeSilo_desc") : TranslationManager.GetTranslation("popup_upgradeShelter_desc");
            this.labelUpgradeButton.text = TranslationManager.GetTranslation("popup_upgradeStorage_btn");
        }
        // Normal Upgrade:
        else
        {
            labelStorageIncrease.gameObject.SetActive(false);
            this.barStorage.gameObject.SetActive(false);
            this.labelDescription.text = this.upgradeIsBoothSlot ? TranslationManager.GetTranslation("popup_upgrade_booth_slot_desc") : TranslationManager.GetTranslation("popup_upgrade_desc");
            this.labelUpgradeButton.text = upgradeBoothSlot ? TranslationManager.GetTranslation("popup_upgrade_booth_slot_btn") : TranslationManager.GetTranslation("popup_upgrade_btn");
        }
        // Information about upgrade
        this.labelHeader.text = TranslationManager.GetTranslation("popup_upgrade").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(buildingData.Name));
        this.spriteIconBuilding.spriteName = "Icon_b_" + buildingData.Type;

        bool hasResources = true;
        bool hasMoneyCost = false;
        bool hasCoinCost = false;
        // Slots take the upgrade's items first, then one money slot if money is above 0, then one
        // diamond slot if diamonds are above 0. With 2 items, money, diamonds and 5 slots, slots
        // 0–1 are items, 2 is money, 3 is diamonds and 4 is hidden; costs beyond the slot count
        // are not shown.
        for (int i = 0; i < itemCostElements.Count; i++)
        {
            if (i < upgradeData.Items.Count)
            {
                itemCostElements[i].gameObject.SetActive(true);
                hasResources &= itemCostElements[i].Initialize("Icon_" + upgradeData.Items[i].ID, ProductionManager.GetItem(upgradeData.Items[i].ID).Amount, upgradeData.Items[i].Amount, ProductionManager.GetItemName(upgradeData.Items[i].ID));
            }
            else if (upgradeData.Money > 0 && !hasMoneyCost)
            {
                hasMoneyCost = true;
                itemCostElements[i].gameObject.SetActive(true);
                hasResources &= itemCostElements[i].Initialize("upcoin", GameManager.Player.Money, upgradeData.Money, "money");
            }
            else if (upgradeData.Coins > 0 && !hasCoinCost)
            {
                hasCoinCost = true;
                itemCostElements[i].gameObject.SetActive(true);
                hasResources &= itemCostElements[i].Initialize("Diamant", GameManager.Player.Coins, upgradeData.Coins, "vip_tickets");
            }
            else
            {
                itemCostElements[i].gameObject.SetActive(false);
            }
        }
        // Re-lays out the grid after the slots' visibility has changed.
        _grid.Reposition();
    }

    public void OnClickUpgrade()
    {
        // Only diamonds are compared here; money and item amounts are not checked in this method.
        if (upgradeData.Coins <= GameManager.Player.Coins)
        {
            if (this.upgradeIsBoothSlot)
            {
                UpgradeManager.UpgradeSlotRequest();
            }
            else
            {
                UpgradeManager.UpgradeBuildingRequest();
            }
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
        this.Close();
    }
}
