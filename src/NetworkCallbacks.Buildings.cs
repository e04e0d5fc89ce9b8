using System.Collections.Generic;
using Characters;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// The farm and its buildings: loading the farm (its buildings, then their state), the shop of
/// buildings, build mode (moving, upgrading, finishing construction, demolishing), the land plots,
/// obstacles and ruins, decorations and the hidden money visitor.
/// A building comes as {"uniqueID", "type", "name", "baseType", "x", "y", "rotation", "level",
/// "modelLevel", "sizeX", "sizeY", "constructionTime" (seconds left), "underConstruction",
/// "isOutside"} and, for a finished stable or trailer, its performer under "inhabitant". A
/// refusal for want of tools or money carries "missingItems", "missingMoney" and the coins that
/// stand in for them, "premiumCost".
/// </summary>
public static partial class NetworkCallbacks
{
	/// <summary>
	/// The farm was put in order: the totals and storages it answers are taken, and its buildings
	/// are asked for, so the farm loads while the game loads.
	/// </summary>
	public static void InitializeFarmCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, true, true, false);
		ProductionSetStorage(data);
		NetworkRequests.GetExtensionConfiguration();
		NetworkRequests.GetFarmBuildings();
	}

	/// <summary>
	/// The farm's buildings ("buildings") are built; the performers of stables and trailers move
	/// in; then the state of the buildings is asked for, and on the own farm what lives on it.
	/// </summary>
	public static void GetFarmBuildingsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		BuildingsAddMissing(data.GetArray("buildings"));
		NetworkRequests.GetFarmOverview();
		if (!GameManager.ActualVisitedFriendID.HasValue)
		{
			// What lives on the own farm beside its buildings: the orders and trucks of the
			// trading post, the special customer, tasks, story quests, pets and events.
			NetworkRequests.GetCustomers();
			NetworkRequests.GetTrucks();
			NetworkRequests.GetTruckRentPrices();
			NetworkRequests.GetWholesaleCustomer();
			NetworkRequests.GetCurrentTask();
			NetworkRequests.GetStoryQuestOverview();
			NetworkRequests.GetPetStatus();
			NetworkRequests.GetWildlifeQuest();
			EventManager.GetEventsRequest();
		}
	}

	/// <summary>
	/// The farm's state (see BuildingsSetFarmState), asked for once the buildings stand and again
	/// after purchases and rewards that change it. Buildings of "buildings" the farm does not
	/// show yet (a reward's) are built first.
	/// </summary>
	public static void GetFarmOverviewCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		BuildingsAddMissing(data.GetArray("buildings"));
		BuildingsSetFarmState(data);
		UpdateRepeatingData(data, true, true, false);
	}

	/// <summary>
	/// The farm's state as the game runs; the refresh ends here, so the next one may start.
	/// </summary>
	public static void RefreshGameStateCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (!ShowWarning(data))
		{
			BuildingsSetFarmState(data);
			UpdateRepeatingData(data, true, true, false);
		}
		GameManager.OnRefreshGameStateFinished();
	}

	/// <summary>
	/// The shop's entries ("entries"): buildings ("id" "b_" and the type) and tools (their item
	/// id), with prices, required level and how many the player has and may have.
	/// </summary>
	public static void GetShopInventoryCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<ShopManager.ShopEntry> entries = new List<ShopManager.ShopEntry>();
		foreach (JsonObject entry in data.GetArray("entries") ?? new JsonArray())
		{
			entries.Add(new ShopManager.ShopEntry
			{
				ID = entry.GetString("id"),
				Name = entry.GetString("name"),
				CategoryID = entry.GetInt("categoryID") ?? (int)ShopManager.ShopTab.Nothing,
				BuildingID = entry.GetInt("buildingID") ?? 0,
				Description = entry.GetString("description"),
				RequiredLevel = entry.GetInt("requiredLevel") ?? 0,
				RequiredBuilding = entry.GetInt("requiredBuilding") ?? 0,
				CostMoney = entry.GetInt("costMoney") ?? 0,
				CostCoins = entry.GetInt("costCoins") ?? 0,
				CostItems = ReturnItemList(entry.GetArray("costItems")),
				NextLevel = entry.GetInt("nextLevel"),
				MaxCount = entry.GetInt("maxCount"),
				CurrentCount = entry.GetInt("currentCount"),
				Discount = entry.GetInt("discount"),
				PurchaseableInShop = entry.GetBool("purchaseableInShop") ?? false,
				EventID = entry.GetInt("eventID") ?? 0,
				Cycles = entry.GetInt("cycles"),
				ShopHighlight = entry.GetInt("shopHighlight") ?? 0
			});
		}
		ShopManager.SetShopEntries(entries);
	}

	/// <summary>
	/// The info of a shop entry: the visitors a performer draws ("visitorGain"), what a building
	/// makes ("products", item ids, with "isStable" for animal icons), or items ("items"; none
	/// for a decoration, whose yields come from its configuration).
	/// </summary>
	public static void GetShopBuildingInfoCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		if (data.ContainsKey("visitorGain"))
		{
			ShopManager.ShowCharacterInfoCallback(data.GetInt("visitorGain").Value);
			return;
		}
		JsonArray products = data.GetArray("products");
		if (products != null)
		{
			List<int> ids = new List<int>();
			for (int i = 0; i < products.Count; i++)
			{
				ids.Add(products.GetInt(i).Value);
			}
			ShopManager.ShowInfoCallback(ids, data.GetBool("isStable") ?? false);
			return;
		}
		ShopManager.ShowInfoCallback(ReturnItemList(data.GetArray("items")));
	}

	/// <summary>
	/// A purchase: a tool goes to the stock ("itemChanges"), a building ("building") is placed on
	/// the nearest free spot and handed to build mode. A refusal drops the chosen entry.
	/// </summary>
	public static void BuyBuildingCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			ShopManager.CancelItem();
			UpdateRepeatingData(data, false, false, false);
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		JsonObject building = data.GetObject("building");
		if (building != null && BuildingManager.PlaceBuildingFromShop(BuildingsData(building)))
		{
			BuildingsLoadInhabitant(building);
		}
	}

	/// <summary>
	/// An upgrade (for tools and money, or for coins): the new "buildingLevel" (with a storage's
	/// "newCapacity") and the next upgrade ("nextUpgrade", none at the last level). Missing tools
	/// or money offer the upgrade for coins.
	/// </summary>
	public static void UpgradeBuildingCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (BuildingsPremiumOffer(data, GUIProduceWithPremium.PremiumProductionType.Upgrade, "uniqueID") || ShowWarning(data))
		{
			return;
		}
		BuildingsUpgraded(data);
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
	}

	/// <summary>What an animal of the selected enclosure sells for ("price").</summary>
	public static void GetSellAnimalInfoCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ProductionManager.InitializeSellAnimalCallback(data.GetInt("price").Value);
	}

	/// <summary>An animal was sold: it leaves its enclosure, its price is in the totals.</summary>
	public static void SellAnimalCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ProductionManager.RemoveAnimal(data.GetInt("uniqueID").Value);
		UpdateRepeatingData(data, true, true, false);
	}

	/// <summary>
	/// A building got its spot; the first spot of a new building gives its experience. A spot the
	/// server refuses puts the building back where the server keeps it ("x", "y", "dir").
	/// </summary>
	public static void MoveBuildingCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			BuildingMoveable moveable = BuildingManager.GetBuilding(data.GetInt("uniqueID") ?? 0) as BuildingMoveable;
			if (moveable != null && data.ContainsKey("x") && data.ContainsKey("y"))
			{
				moveable.Data.Rotation = data.GetInt("dir") ?? moveable.Data.Rotation;
				moveable.Translate(new Vector2(data.GetInt("x").Value, data.GetInt("y").Value));
				moveable.transform.position = new Vector3(moveable.transform.position.x, 0f, moveable.transform.position.z);
			}
			return;
		}
		UpdateRepeatingData(data, true, true, true);
	}

	/// <summary>What demolishing the selected building gives back; the demolish window shows it.</summary>
	public static void GetDestroyBuildingRefundAmountCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		BuildingManager.GetDeleteRefundAmountCallback(data.GetInt("refundMoney") ?? 0, data.GetInt("refundCoins") ?? 0);
	}

	/// <summary>
	/// The building is demolished (build mode has taken it off the farm already); what it held as
	/// a decoration goes with it, the refund is in the totals.
	/// </summary>
	public static void DestroyBuildingCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		if (DecorationManager.Decorations != null)
		{
			DecorationManager.Decorations.RemoveAll(obj => obj.BuildingID == buildingID);
		}
		UpdateRepeatingData(data, true, true, false);
	}

	/// <summary>The building that found no spot was taken back; its price is in the totals again.</summary>
	public static void InformServerThatThereIsNoSpaceToPlaceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ShopManager.CancelItem();
		UpdateRepeatingData(data, false, false, false);
	}

	/// <summary>The decoration types ("decorations"): cooldown, yields and their chances, refill price.</summary>
	public static void GetDecorationConfigCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<DecorationManager.DecorationType> types = new List<DecorationManager.DecorationType>();
		foreach (JsonObject entry in data.GetArray("decorations") ?? new JsonArray())
		{
			List<DecorationManager.DropChance> dropChances = new List<DecorationManager.DropChance>();
			foreach (JsonObject drop in entry.GetArray("dropChances") ?? new JsonArray())
			{
				dropChances.Add(new DecorationManager.DropChance { ItemID = drop.GetInt("itemID").Value, Chance = drop.GetInt("chance") ?? 0 });
			}
			types.Add(new DecorationManager.DecorationType
			{
				ID = entry.GetInt("id").Value,
				Exp = entry.GetInt("exp") ?? 0,
				Cooldown = entry.GetInt("cooldown") ?? 0,
				Amount = entry.GetInt("amount") ?? 0,
				Confetti = entry.GetInt("confetti") ?? 0,
				DropChances = dropChances,
				RefillMoneyCost = entry.GetInt("refillMoneyCost") ?? 0
			});
		}
		DecorationManager.InitializeDecorationTypes(types);
	}

	/// <summary>
	/// A decoration yielded: its items ("itemChanges") fly from it, its next "duration" and used
	/// "cycles" are taken, with experience and confetti. A refusal puts the farm's timers back as
	/// the server has them.
	/// </summary>
	public static void WorkDecorationCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			NetworkRequests.GetFarmOverview();
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		DecorationManager.CollectDecorationItemCallback(buildingID, data.GetDouble("duration") ?? 0, data.GetInt("cycles") ?? 0, ReturnItemList(data.GetArray("itemChanges")));
		UpdateRepeatingData(data, true, true, true);
		Building building = BuildingManager.GetBuilding(buildingID);
		if (building != null)
		{
			GameManager.AddConfetti(data.GetInt("confetti") ?? 0, building.transform);
		}
	}

	/// <summary>A refillable decoration was filled again; its info window shows it.</summary>
	public static void RefillDecorationCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		DecorationManager.RefillDecorationCallback(data.GetInt("uniqueID").Value, data.GetDouble("duration") ?? 0, data.GetInt("cycles") ?? 0, data.GetInt("cyclesMax") ?? 0);
		UpdateRepeatingData(data, false, false, false);
	}

	/// <summary>
	/// The land plots ("extensions": "id", "x", "y", "sizeX", "sizeY", "owned", "purchasable",
	/// "ruinIndex").
	/// </summary>
	public static void GetExtensionConfigurationCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<ExtensionManager.ExtensionData> extensions = new List<ExtensionManager.ExtensionData>();
		foreach (JsonObject entry in data.GetArray("extensions") ?? new JsonArray())
		{
			extensions.Add(new ExtensionManager.ExtensionData
			{
				ID = entry.GetInt("id").Value,
				StartPos = new Vector2(entry.GetInt("x") ?? 0, entry.GetInt("y") ?? 0),
				Size = new Vector2(entry.GetInt("sizeX") ?? 0, entry.GetInt("sizeY") ?? 0),
				Owned = entry.GetBool("owned") ?? false,
				Purchasable = entry.GetBool("purchasable") ?? false,
				RuinIndex = entry.GetInt("ruinIndex") ?? 0
			});
		}
		ExtensionManager.SetValues(extensions);
	}

	/// <summary>The next plot's price ("priceItems", "priceMoney", "priceCoins"); the buy menu opens.</summary>
	public static void GetExtensionPriceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ExtensionManager.InitializeExtensionMenuCallback(ReturnItemList(data.GetArray("priceItems")), data.GetInt("priceMoney") ?? 0, data.GetInt("priceCoins") ?? 0);
	}

	/// <summary>
	/// A plot was bought ("extensionID"); the plots beside it may now be bought, so the plots are
	/// asked for again. Missing tools or money offer the plot for coins.
	/// </summary>
	public static void BuyExtensionCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (BuildingsPremiumOffer(data, GUIProduceWithPremium.PremiumProductionType.Extension, "extensionID") || ShowWarning(data))
		{
			return;
		}
		ExtensionManager.BuyAreaCallback(data.GetInt("extensionID").Value);
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		NetworkRequests.GetExtensionConfiguration();
	}

	/// <summary>The hidden money visitor paid out; the money flies in with the totals.</summary>
	public static void ClickEasterEggCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, true, true, false);
	}

	/// <summary>
	/// The obstacle and ruin types ("obstacles": "id", "coinCost", "moneyCost", "items", and the
	/// type a ruin becomes, "newID").
	/// </summary>
	public static void GetObstaclePriceCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<ObstacleManager.ObstacleType> types = new List<ObstacleManager.ObstacleType>();
		foreach (JsonObject entry in data.GetArray("obstacles") ?? new JsonArray())
		{
			types.Add(new ObstacleManager.ObstacleType
			{
				ID = entry.GetInt("id").Value,
				CoinCost = entry.GetInt("coinCost") ?? 0,
				MoneyCost = entry.GetInt("moneyCost") ?? 0,
				Items = ReturnItemList(entry.GetArray("items")),
				NewID = entry.GetInt("newID") ?? 0
			});
		}
		ObstacleManager.SetTypeValues(types);
	}

	/// <summary>
	/// Clearing an obstacle began: it is paid and counts down its "duration". Missing tools or
	/// money offer the clearing for coins.
	/// </summary>
	public static void DestroyObstacleCallback(IJsonResult result)
	{
		BuildingsClearingStarted(result.ToObject(), GUIProduceWithPremium.PremiumProductionType.Obstacle);
	}

	/// <summary>The obstacle is cleared: it goes, leaving what it yields and its experience.</summary>
	public static void FinishObstacleCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			NetworkRequests.GetFarmOverview();
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		ObstacleManager.RemoveObstacleInDisplay(data.GetInt("uniqueID").Value);
	}

	/// <summary>
	/// A ruin's renovation began: it is paid and counts down its "duration". Missing tools or
	/// money offer the renovation for coins.
	/// </summary>
	public static void StartRuinRenovationCallback(IJsonResult result)
	{
		BuildingsClearingStarted(result.ToObject(), GUIProduceWithPremium.PremiumProductionType.SpecialEventBuildings);
	}

	/// <summary>
	/// The ruin is renovated (when its time ran out, or at once for coins): it becomes the
	/// building of "building" on the same spot, a stable or trailer with its performer.
	/// </summary>
	public static void FinishRuinRenovationCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			NetworkRequests.GetFarmOverview();
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		ObstacleManager.RemoveEvent(buildingID);
		JsonObject entry = data.GetObject("building");
		Building ruin = BuildingManager.GetBuilding(buildingID);
		if (entry == null || ruin == null)
		{
			UpdateRepeatingData(data, true, true, true);
			return;
		}
		BuildingManager.BuildingData renovated = BuildingsData(entry);
		BuildingManager.BuildingData buildingData = ruin.Data;
		buildingData.Name = renovated.Name;
		buildingData.BaseType = renovated.BaseType;
		buildingData.Size = renovated.Size;
		buildingData.Level = renovated.Level;
		buildingData.ModelLevel = renovated.ModelLevel;
		buildingData.UnderConstruction = renovated.UnderConstruction;
		buildingData.ConstructionTime = renovated.ConstructionTime;
		buildingData.ConstructionStartTime = renovated.ConstructionStartTime;
		BuildingManager.ChangeBuilding(buildingID, renovated.Type);
		BuildingsLoadInhabitant(entry);
		UpdateRepeatingData(data, true, true, true);
	}

	/// <summary>The coins ("price") that finish clearing the selected obstacle at once.</summary>
	public static void GetInstantFinishCostForObstacleCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ObstacleManager.InitializeInstantFinishWindow(data.GetInt("price").Value, false, data.GetInt("uniqueID").Value);
	}

	/// <summary>The clearing was finished for coins: the obstacle waits to be collected.</summary>
	public static void InstantFinishObstacleCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			NetworkRequests.GetFarmOverview();
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		ObstacleManager.SetEventValues(new ObstacleManager.ObstacleEvent(buildingID) { Duration = data.GetFloat("duration") ?? 0f });
		Building building = BuildingManager.GetBuilding(buildingID);
		if (building != null)
		{
			building.ChangeState(Building.BuildingActionState.Production);
		}
		UpdateRepeatingData(data, false, false, false);
	}

	/// <summary>The coins ("price") that finish renovating the selected ruin at once.</summary>
	public static void GetInstantFinishCostForRuinCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ObstacleManager.InitializeInstantFinishWindow(data.GetInt("price").Value, true, data.GetInt("uniqueID").Value);
	}

	/// <summary>The coins ("doubleUpgradePrice") that raise the silo by two levels; its offer opens.</summary>
	public static void OnGetSiloUpgradeTwiceCosts(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ProductionManager.ShowDoubleUpgradePopupCallback(data, true);
	}

	/// <summary>The coins ("doubleUpgradePrice") that raise the tool shed by two levels; its offer opens.</summary>
	public static void OnGetToolChestUpgradeTwiceCosts(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ProductionManager.ShowDoubleUpgradePopupCallback(data, false);
	}

	/// <summary>A storage rose two levels for coins: as an upgrade.</summary>
	public static void OnUpgradeStorageDouble(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		BuildingsUpgraded(data);
		UpdateRepeatingData(data, true, true, true);
	}

	/// <summary>
	/// The player finished a building whose work was done: its experience, and a stable's or
	/// trailer's performer ("inhabitant") moves in.
	/// </summary>
	public static void OnFinishConstruction(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		Building building = BuildingManager.GetBuilding(data.GetInt("uniqueID").Value);
		if (building != null)
		{
			building.Data.UnderConstruction = false;
		}
		UpdateRepeatingData(data, true, true, true);
		BuildingsLoadInhabitant(data);
	}

	/// <summary>The coins ("price") that end the building work at once; the finish window opens.</summary>
	public static void OnGetInstantFinishConstCoinAmount(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		BuildingManager.GetInstantFinishAmountCallback(data.GetInt("price").Value, BuildingManager.GetBuilding(data.GetInt("uniqueID").Value));
	}

	/// <summary>
	/// The building work ended for coins: the building shows its finish pin, and its data count the
	/// work as done, so the next tap finishes it.
	/// </summary>
	public static void OnInstantFinishConstruction(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		Building building = BuildingManager.GetBuilding(data.GetInt("uniqueID").Value);
		if (building != null)
		{
			building.ConstructionTimerExpired = true;
			building.Data.ConstructionTime = 0f;
		}
		UpdateRepeatingData(data, false, false, false);
	}

	/// <summary>A building of a reply as BuildingManager takes it; its building work counts from now.</summary>
	private static BuildingManager.BuildingData BuildingsData(JsonObject entry)
	{
		return new BuildingManager.BuildingData
		{
			ID = entry.GetInt("uniqueID"),
			Name = entry.GetString("name"),
			Coords = new Vector2(entry.GetInt("x") ?? 0, entry.GetInt("y") ?? 0),
			Rotation = entry.GetInt("rotation") ?? 0,
			Level = entry.GetInt("level") ?? 1,
			ModelLevel = entry.GetInt("modelLevel") ?? 1,
			Type = entry.GetInt("type").Value,
			BaseType = entry.GetString("baseType"),
			ConstructionTime = entry.GetFloat("constructionTime") ?? 0f,
			ConstructionStartTime = Time.realtimeSinceStartup,
			UnderConstruction = entry.GetBool("underConstruction") ?? false,
			Size = new Vector2(entry.GetInt("sizeX") ?? 1, entry.GetInt("sizeY") ?? 1),
			IsOutside = entry.GetBool("isOutside") ?? false,
			SubCategory = entry.GetString("subCategory")
		};
	}

	/// <summary>
	/// Builds the buildings of a list that the farm does not show yet, and lets the performers of
	/// their stables and trailers move in.
	/// </summary>
	private static void BuildingsAddMissing(JsonArray entries)
	{
		List<JsonObject> added = new List<JsonObject>();
		foreach (JsonObject entry in entries ?? new JsonArray())
		{
			if (BuildingManager.GetBuilding(entry.GetInt("uniqueID").Value) == null)
			{
				added.Add(entry);
			}
		}
		BuildingManager.InstantiateBuildings(added.ConvertAll(BuildingsData));
		added.ForEach(BuildingsLoadInhabitant);
	}

	/// <summary>
	/// The performer of a stable or trailer ("inhabitant") moves in, once the care actions of
	/// its kind are known (else the show overview brings it later).
	/// </summary>
	private static void BuildingsLoadInhabitant(JsonObject entry)
	{
		JsonObject inhabitant = entry.GetObject("inhabitant");
		if (inhabitant != null)
		{
			CircusCharacterManager.LoadInhabitant(inhabitant);
		}
	}

	/// <summary>
	/// The state of the farm: what the production area keeps (productions, animals, booths,
	/// trees) and the storages, the next "upgrades" of the buildings, the "decorations" (uniqueID,
	/// duration, cycles, cyclesMax, refillable) and the obstacles and ruins being cleared
	/// ("obstacleEvents": uniqueID, duration).
	/// </summary>
	private static void BuildingsSetFarmState(JsonObject data)
	{
		ProductionSetFarmState(data);
		ProductionSetStorage(data);
		JsonArray upgrades = data.GetArray("upgrades");
		if (upgrades != null)
		{
			List<UpgradeManager.Upgrade> list = new List<UpgradeManager.Upgrade>();
			foreach (JsonObject upgrade in upgrades)
			{
				list.Add(BuildingsUpgrade(upgrade));
			}
			UpgradeManager.SetValues(list);
		}
		foreach (JsonObject decoration in data.GetArray("decorations") ?? new JsonArray())
		{
			int buildingID = decoration.GetInt("uniqueID").Value;
			double duration = decoration.GetDouble("duration") ?? 0;
			int cycles = decoration.GetInt("cycles") ?? 0;
			int cyclesMax = decoration.GetInt("cyclesMax") ?? 0;
			if (decoration.GetBool("refillable") ?? false)
			{
				DecorationManager.AddRefillableDecoration(buildingID, duration, cycles, cyclesMax);
			}
			else
			{
				DecorationManager.AddDecoration(buildingID, duration, cycles, cyclesMax);
			}
			Building building = BuildingManager.GetBuilding(buildingID);
			if (building != null)
			{
				building.ChangeState(Building.BuildingActionState.Production);
			}
		}
		JsonArray obstacleEvents = data.GetArray("obstacleEvents");
		if (obstacleEvents != null)
		{
			List<ObstacleManager.ObstacleEvent> events = new List<ObstacleManager.ObstacleEvent>();
			foreach (JsonObject obstacleEvent in obstacleEvents)
			{
				events.Add(new ObstacleManager.ObstacleEvent(obstacleEvent.GetInt("uniqueID").Value) { Duration = obstacleEvent.GetFloat("duration") ?? 0f });
			}
			ObstacleManager.SetEventValues(events);
		}
	}

	/// <summary>An upgrade offer: "uniqueID", "money", "coins", "items", a storage's "newCapacity".</summary>
	private static UpgradeManager.Upgrade BuildingsUpgrade(JsonObject upgrade)
	{
		return new UpgradeManager.Upgrade
		{
			BuildingID = upgrade.GetInt("uniqueID").Value,
			Money = upgrade.GetInt("money") ?? 0,
			Coins = upgrade.GetInt("coins") ?? 0,
			Items = ReturnItemList(upgrade.GetArray("items")),
			NewCapacity = upgrade.GetInt("newCapacity"),
			OverflowCoins = upgrade.GetInt("overflowCoins") ?? 0
		};
	}

	/// <summary>
	/// A building rose in level: its model follows, the upgrade manager shows it, and the next
	/// upgrade replaces the one done (none left at the last level).
	/// </summary>
	private static void BuildingsUpgraded(JsonObject data)
	{
		int buildingID = data.GetInt("uniqueID").Value;
		Building building = BuildingManager.GetBuilding(buildingID);
		if (building != null && data.ContainsKey("modelLevel"))
		{
			building.Data.ModelLevel = data.GetInt("modelLevel").Value;
			building.ExpansionLevel = building.Data.ModelLevel;
		}
		UpgradeManager.UpgradeBuildingCallback(buildingID, data.GetInt("buildingLevel").Value, data.GetInt("newCapacity"));
		JsonObject next = data.GetObject("nextUpgrade");
		if (next != null)
		{
			UpgradeManager.SetValues(BuildingsUpgrade(next));
		}
		else if (UpgradeManager.GetUpgrade(buildingID, 0) != null)
		{
			UpgradeManager.RemoveUpgrade(buildingID);
		}
	}

	/// <summary>
	/// A refusal for want of tools or money that names the coins standing in for them
	/// ("premiumCost") opens the offer to do it for coins; idKey names what it is done to.
	/// True when the reply was such a refusal.
	/// </summary>
	private static bool BuildingsPremiumOffer(JsonObject data, GUIProduceWithPremium.PremiumProductionType type, string idKey)
	{
		if (!data.ContainsKey("warning") || !data.ContainsKey("premiumCost") || !data.ContainsKey(idKey))
		{
			return false;
		}
		ProductionManager.GetProduceWithPremiumCostCallback(ReturnItemList(data.GetArray("missingItems")), data.GetInt("missingMoney") ?? 0, data.GetInt(idKey).Value, data.GetInt("premiumCost").Value, type);
		return true;
	}

	/// <summary>
	/// Clearing an obstacle or renovating a ruin began ("uniqueID", "duration"): its price leaves
	/// the stock and the totals, and its countdown starts. Other refusals put the farm's timers
	/// back as the server has them.
	/// </summary>
	private static void BuildingsClearingStarted(JsonObject data, GUIProduceWithPremium.PremiumProductionType premiumType)
	{
		if (BuildingsPremiumOffer(data, premiumType, "uniqueID"))
		{
			return;
		}
		if (ShowWarning(data))
		{
			NetworkRequests.GetFarmOverview();
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		ObstacleManager.AddEvent(new ObstacleManager.ObstacleEvent(buildingID) { Duration = data.GetFloat("duration") ?? 0f });
		Building building = BuildingManager.GetBuilding(buildingID);
		if (building != null)
		{
			building.ChangeState(Building.BuildingActionState.Production);
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, false);
	}
}
