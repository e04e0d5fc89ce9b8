/*
 * Keeps a list of upgrade offers per building, which the server fills through SetValues. Methods
 * that open GUIUpgradeMenu look an offer up from this list for the selected building. Request
 * methods only send a NetworkRequests call, and the matching callbacks apply the result: money,
 * level, particle, sound and stock or booth menus. The static cash desk fields hold that
 * building's capacity and overflow data. Every method reaches its data through the instance
 * assigned in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeManager : MonoBehaviour
{
	[Serializable]
	public class Upgrade
	{
		public int BuildingID;

		public int Money;

		public int Coins;

		public List<ProductionManager.Item> Items;

		/// <summary>
		/// When null, the lookups for production and depot buildings skip this offer.
		/// </summary>
		public int? NewCapacity;

		/// <summary>
		/// Coin cost of the overflow upgrade; PremiumUpgradeCashDeskRequest compares it against the
		/// player's coins.
		/// </summary>
		public int OverflowCoins;
	}


	public static DateTime CashDeskFullDateTime { get; set; }
	
	public static int? CashDeskCapacity;
	
	public static int? CashDeskCurrentAmount;

	public static Upgrade CashDeskNextUpgrade;

	public static int? CashDeskOverflowAmount;

	public static float? CashDeskTimeTillFull;

	private static UpgradeManager instance;

	[SerializeField]
	private GameObject upgradeParticle;

	private List<Upgrade> upgrades;

	[SerializeField]
	private AudioClip upgradeSound;
	
	public static void CashDeskCollectCallback(int money, int coins)
	{
		// Money and coins are set to the values passed in, not added to.
		GameManager.SetMoney(money);
		GameManager.SetCoins(coins);
		
		GameManager.SelectedBuilding = null;
		GameManager.LastSelectedTransform = null;
	}

	public static void CashDeskCollectRequest()
	{
		NetworkRequests.CollectCashDesk();
	}

	/// <summary>
	/// For production and depot buildings, only an offer with a positive NewCapacity matches, and a
	/// null capacity fails that test. Other building types take the first offer with that building
	/// ID. The building must exist in BuildingManager, since its Type is read directly.
	/// </summary>
	public static Upgrade GetUpgrade(int buildingID)
	{
		Building tmpBuilding = BuildingManager.Buildings.Find(obj => obj.Data.ID == buildingID);

		if (tmpBuilding.Data.Type == Constants.Buildings.Types.Production)
		{
			return instance.upgrades.Find(obj => obj.BuildingID == buildingID && obj.NewCapacity > 0);
		}
		if (tmpBuilding.Data.Type == Constants.Buildings.Types.Depot)
		{
			return instance.upgrades.Find(obj => obj.BuildingID == buildingID && obj.NewCapacity > 0);
		}
		return instance.upgrades.Find(obj => obj.BuildingID == buildingID);

	}
	
	/// <summary>
	/// Matches on buildingID alone and returns the first offer for that building.
	/// </summary>
	public static Upgrade GetUpgrade(int buildingID, int recipeID)
	{
		return instance.upgrades.Find(obj => obj.BuildingID == buildingID);
	}
	
	public static void InitializeMenu()
	{
		if (GameManager.SelectedBuilding != null)
		{
			Upgrade tempUpgrade = GetUpgrade(GameManager.SelectedBuilding.Data.ID.Value);
		
			if (tempUpgrade != null)
			{
				((GUIUpgradeMenu)GameManager.GetGUIElement(typeof(GUIUpgradeMenu))).Initialize(tempUpgrade, GameManager.SelectedBuilding.Data, false);
			}
		}
	}
	
	public static void InitializeStorageUpgradeMenu()
	{
		// Targets the first storage building flagged as a silo and makes it the selected building
		// before it opens the menu.
		Building tempBuilding = BuildingManager.Buildings.Find(obj => obj.GetComponent<BuildingStorage>() != null && obj.GetComponent<BuildingStorage>().IsSilo);

		if (tempBuilding != null)
		{
			GameManager.SelectedBuilding = tempBuilding;

			Upgrade tempUpgrade = GetUpgrade(GameManager.SelectedBuilding.Data.ID.Value);

			if (tempUpgrade != null)
			{
				((GUIUpgradeMenu)GameManager.GetGUIElement(typeof(GUIUpgradeMenu))).Initialize(tempUpgrade, GameManager.SelectedBuilding.Data, false);
			}
		}
	}

	public static void PremiumUpgradeCashDeskRequest()
	{
		// For example, with OverflowCoins at 50 and 40 coins, the not-enough-currency dialog opens
		// and no request is sent.
		if (CashDeskNextUpgrade.OverflowCoins > GameManager.Player.Coins)
		{
			GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
		}
		else
		{
			NetworkRequests.UpgradeCashDeskWithOverflow();
		}
	}
	
	public static void RemoveUpgrade(int buildingID)
	{
		int tempIndex = instance.upgrades.FindIndex(obj => obj.BuildingID == buildingID);

		instance.upgrades.RemoveAt(tempIndex);
	}

	/// <summary>
	/// Replaces the whole list. The call is ignored when the manager has not woken yet or the list
	/// is null.
	/// </summary>
	public static void SetValues(List<Upgrade> upgrades)
	{
		if (instance == null || upgrades == null)
		{
			return;
		}
		
		instance.upgrades = upgrades;
	}

	/// <summary>
	/// Replaces the entry with the same building ID, or appends one when none exists.
	/// </summary>
	public static void SetValues(Upgrade upgrade)
	{
		int existingIndex = instance.upgrades.FindIndex(obj => obj.BuildingID == upgrade.BuildingID);

		if (existingIndex >= 0 && existingIndex < instance.upgrades.Count)
		{
			instance.upgrades[existingIndex] = upgrade;
		}
		else
		{
			instance.upgrades.Add(upgrade);
		}
	}

	public static void UpgradeBoothCapacity()
	{
		if (GameManager.SelectedBuilding != null)
		{
			ProductionManager.Booth tempBoothStorage = ProductionManager.BoothSetup[GameManager.SelectedBuilding.Data.ID.Value];

			// Builds a temporary offer from the booth's configured costs and capacity instead of
			// reading the stored list. The menu receives true as its third argument here.
			Upgrade tempUpgrade = new Upgrade
			{
				BuildingID = tempBoothStorage.ID,

				Coins = tempBoothStorage.UpradeCostCoins,

				Money = tempBoothStorage.UpgradeCostMoney,

				Items = tempBoothStorage.UpgradeCostItems,

				NewCapacity = tempBoothStorage.Capacity
			};

			if (tempUpgrade != null)
			{
				((GUIUpgradeMenu)GameManager.GetGUIElement(typeof(GUIUpgradeMenu))).Initialize(tempUpgrade, GameManager.SelectedBuilding.Data, true);
			}
		}
	}
	
	public static void UpgradeBuildingCallback(int buildingID, int level, int? newCapacity = null)
	{
		Building tempBuilding = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingID);
		if (tempBuilding != null)
		{
			tempBuilding.Data.Level = level;

			Instantiate(instance.upgradeParticle, tempBuilding.transform.position, instance.upgradeParticle.transform.rotation);

			if (tempBuilding is BuildingStorage)
			{
				CameraController.CenterOnPoint(tempBuilding.Data.Coords, 1.25f);
			}
		}
		
		AudioManager.PlaySound(instance.upgradeSound, 1.0f, false);

        // When a new capacity is given, the building must have been found and be a
        // BuildingStorage, because it is cast directly to read IsSilo.
        if (newCapacity.HasValue)
        {
            ProductionManager.SetStock(newCapacity.Value, ((BuildingStorage)tempBuilding).IsSilo);
            ProductionManager.InitializeStockMenu(((BuildingStorage)tempBuilding).IsSilo, false);
        }
        else
        {
            ProductionManager.InitializeRingMenu();
            ProductionManager.InitializeBoothMenu();
        }
	}

	public static void UpgradeBuildingRequest()
	{
		if (GameManager.SelectedBuilding != null && GameManager.SelectedBuilding.Data != null && GameManager.SelectedBuilding.Data.ID != null)
		{
			NetworkRequests.UpgradeBuilding(GameManager.SelectedBuilding.Data.ID.Value);
		}
	}

	public static void UpgradeSlotCallback()
	{
		
		AudioManager.PlaySound(instance.upgradeSound, 1.0f, false);
		
		// Uses the selected building, so the selection has to survive until the server replies.
		Instantiate(instance.upgradeParticle, GameManager.SelectedBuilding.transform.position, instance.upgradeParticle.transform.rotation);

		GameManager.SelectedBuilding.PlayTween();
	}

	public static void UpgradeSlotRequest()
	{
		NetworkRequests.UpgradeBoothSlot(GameManager.SelectedBuilding.Data.ID.Value);
	}

	private void Awake()
	{
		instance = this;
	}
}
