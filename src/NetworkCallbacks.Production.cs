using System.Collections.Generic;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// Production: the item catalogue and recipes, the silo with its boosters, fields, production
/// buildings, animals, booths and fruit trees. Replies about a building name it in "uniqueID" and
/// give its productions in "productions" ([{"id", "uniqueID", "itemID", "recipeID", "duration"
/// (seconds left), "started" (seconds since the start)}]); a production that was started comes in
/// "production". A refusal for missing items carries "missingItems", "missingMoney" and
/// "premiumCost", the coins that would stand in for them.
/// </summary>
public static partial class NetworkCallbacks
{
	/// <summary>
	/// The item catalogue and the circus tent's model by player level ("tentModels": [{"level",
	/// "model"}]); a player already loaded gets the tent of their level. The player's amounts are
	/// asked for next, since they belong to these items.
	/// </summary>
	public static void GetConfigCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		CircusShowManager.CircusTentModelConfig.Clear();
		foreach (JsonObject entry in data.GetArray("tentModels") ?? new JsonArray())
		{
			CircusShowManager.CircusTentModelConfig[entry.GetInt("level").Value] = entry.GetInt("model").Value;
		}
		if (GameManager.Player != null && !GameManager.ActualVisitedFriendID.HasValue)
		{
			CircusShowManager.UpdateCircusTentModel(GameManager.Player.Level);
		}
		List<ProductionManager.Item> items = new List<ProductionManager.Item>();
		foreach (JsonObject entry in data.GetArray("items") ?? new JsonArray())
		{
			items.Add(new ProductionManager.Item
			{
				ID = entry.GetInt("id").Value,
				Name = entry.GetString("name"),
				Category = entry.GetString("category"),
				Level = entry.GetInt("level") ?? 0,
				Value = entry.GetFloat("value") ?? 0f,
				HarvestExp = entry.GetInt("harvestExp") ?? 0,
				QuestType = entry.GetString("questType"),
				EventID = entry.GetInt("eventID") ?? 0
			});
		}
		ProductionManager.SetItems(items);
		NetworkRequests.GetItems();
	}

	/// <summary>
	/// The recipes, in their two groups: what fields and trees grow, and everything else.
	/// </summary>
	public static void GetProductionRecipesCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		List<ProductionManager.Recipe> grown = new List<ProductionManager.Recipe>();
		List<ProductionManager.Recipe> made = new List<ProductionManager.Recipe>();
		foreach (JsonObject entry in data.GetArray("recipes") ?? new JsonArray())
		{
			JsonArray output = new JsonArray();
			output.Add(entry.GetObject("item"));
			ProductionManager.Recipe recipe = new ProductionManager.Recipe
			{
				ID = entry.GetInt("id").Value,
				Item = ReturnItemList(output)[0],
				Ingredients = ReturnItemList(entry.GetArray("ingredients")),
				Duration = entry.GetInt("duration") ?? 0,
				BuildingID = entry.GetInt("buildingID") ?? 0,
				AnimalID = entry.GetInt("animalID") ?? 0,
				Level = entry.GetInt("level") ?? 0
			};
			if (recipe.Item.Category == "crop" || recipe.Item.Category == "fruit")
			{
				grown.Add(recipe);
			}
			else
			{
				made.Add(recipe);
			}
		}
		ProductionManager.SetRecipes(grown, true);
		ProductionManager.SetRecipes(made, false);
	}

	/// <summary>
	/// The stock: every item gets its amount ("items", missing ones have none), and the capacities
	/// of silo and shelter with the silo boost.
	/// </summary>
	public static void GetItemsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ProductionManager.Items == null)
		{
			Debug.LogWarning("Stock arrived before the item catalogue.");
			return;
		}
		Dictionary<int, int> amounts = new Dictionary<int, int>();
		foreach (JsonObject entry in data.GetArray("items") ?? new JsonArray())
		{
			amounts[entry.GetInt("item").Value] = entry.GetInt("amount") ?? 0;
		}
		foreach (ProductionManager.Item item in ProductionManager.Items)
		{
			int amount;
			ProductionManager.SetItemAmount(item.ID, amounts.TryGetValue(item.ID, out amount) ? amount : 0);
		}
		ProductionSetStorage(data);
		ProductionManager.ChangeSiloDisplay(0);
		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// The boosters on offer, with the boost as it stands. A request made to open the silo
	/// afterwards (the "openSilo" preference) opens it now.
	/// </summary>
	public static void GetAvailableSiloBoostersCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		List<ProductionManager.SiloBooster> boosters = new List<ProductionManager.SiloBooster>();
		foreach (JsonObject entry in data.GetArray("boosters") ?? new JsonArray())
		{
			boosters.Add(new ProductionManager.SiloBooster
			{
				ID = entry.GetInt("id").Value,
				Type = entry.GetString("type"),
				Price = entry.GetInt("price") ?? 0,
				Duration = entry.GetInt("duration") ?? 0,
				Discount = entry.GetInt("discount") ?? 0
			});
		}
		ProductionManager.SiloBoosters = boosters;
		ProductionSetStorage(data);
		if (PlayerPrefs.GetInt("openSilo", 0) == 1)
		{
			PlayerPrefs.DeleteKey("openSilo");
			ProductionManager.InitializeStockMenu(true, true);
		}
	}

	/// <summary>
	/// A bought booster: the silo holds more until the boost runs out, and the silo opens to
	/// show it.
	/// </summary>
	public static void BuySiloBoosterCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			UpdateRepeatingData(data, false, false, false);
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		ProductionSetStorage(data);
		ProductionManager.InitializeStockMenu(true);
	}

	public static void DonateItemCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		ProductionManager.DonateItemCallback(data.GetInt("itemID").Value, data.GetInt("amount").Value);
		UpdateRepeatingData(data, true, true, true);
	}

	public static void PlantFieldCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void PlantFieldForPremiumCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void ProduceItemCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void ProduceItemForPremiumCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void ProduceBoothItemCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void ProduceBoothItemForPremiumCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void FeedAnimalCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	public static void FeedAnimalForPremiumCallback(IJsonResult result)
	{
		ProductionStarted(result.ToObject());
	}

	/// <summary>
	/// What animals gave, taken into the stock; the stable keeps its other productions.
	/// </summary>
	public static void CollectAnimalCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ProductionRefused(data))
		{
			return;
		}
		HandleItemChanges(data);
		ProductionManager.SetProduction(data.GetInt("uniqueID").Value, ProductionList(data.GetArray("productions")), ProductionManager.ProductionType.Collect);
		UpdateRepeatingData(data, true, true, true);
		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// One booth production collected into the booth's stock; for one that still runs the reply
	/// is the price of finishing it at once, which the finish window offers.
	/// </summary>
	public static void CollectBoothItemCallback(IJsonResult result)
	{
		ProductionBoothCollected(result.ToObject(), ProductionManager.ProductionType.Collect);
	}

	/// <summary>
	/// All finished booth productions (or one finished at once) collected into the booth's stock.
	/// </summary>
	public static void CollectBoothItemsCallback(IJsonResult result)
	{
		ProductionBoothCollected(result.ToObject(), ProductionManager.ProductionType.Collect);
	}

	/// <summary>
	/// All of a booth's productions finished at once and put into its stock.
	/// </summary>
	public static void InstantFinishBoothProductionCallback(IJsonResult result)
	{
		ProductionBoothCollected(result.ToObject(), ProductionManager.ProductionType.InstantFinish);
	}

	/// <summary>
	/// A booth holds more: its new capacity, stock and next upgrade. Missing money or tools offer
	/// the upgrade for coins.
	/// </summary>
	public static void UpgradeBoothSlotCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		int buildingID = data.GetInt("uniqueID").Value;
		if (data.ContainsKey("premiumCost"))
		{
			UpdateRepeatingData(data, false, false, false);
			ProductionManager.GetProduceWithPremiumCostCallback(ReturnItemList(data.GetArray("missingItems")), data.GetInt("missingMoney") ?? 0, buildingID, data.GetInt("premiumCost").Value, GUIProduceWithPremium.PremiumProductionType.BoothSlotUpgrade);
			return;
		}
		if (ShowWarning(data))
		{
			UpdateRepeatingData(data, false, false, false);
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		ProductionManager.UpdateBoothSetup(buildingID, data.GetInt("capacity").Value, data.GetArray("inventory"), data.GetObject("upgrade"));
		if (GameManager.SelectedBuilding != null)
		{
			UpgradeManager.UpgradeSlotCallback();
		}
		ProductionManager.InitializeBoothMenu();
	}

	/// <summary>
	/// A production stopped; what it took stays spent unless the reply gives items back.
	/// </summary>
	public static void AbortProductionCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ProductionRefused(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, false, false, false);
		ProductionManager.AbortProductionCallback(data.GetInt("uniqueID").Value, data.GetInt("productionID").Value);
	}

	public static void GetInstantFinishCostForProductionCallback(IJsonResult result)
	{
		ProductionInstantCost(result.ToObject());
	}

	public static void GetInstantFinishCostForFieldCallback(IJsonResult result)
	{
		ProductionInstantCost(result.ToObject());
	}

	public static void GetInstantFinishCostForAnimalProductionCallback(IJsonResult result)
	{
		ProductionInstantCost(result.ToObject());
	}

	public static void InstantFinishProductionCallback(IJsonResult result)
	{
		ProductionInstantFinished(result.ToObject());
	}

	public static void InstantFinishFieldCallback(IJsonResult result)
	{
		ProductionInstantFinished(result.ToObject());
	}

	public static void InstantFinishAnimalProductionCallback(IJsonResult result)
	{
		ProductionInstantFinished(result.ToObject());
	}

	/// <summary>
	/// A picked fruit tree: the fruit fly to the silo and the tree ripens again ("duration").
	/// </summary>
	public static void HarvestBushCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ProductionShowWarning(data))
		{
			ProductionSetTree(data);
			UpdateRepeatingData(data, false, false, false);
			return;
		}
		DecorationManager.CollectDecorationItemCallback(data.GetInt("uniqueID").Value, data.GetDouble("duration") ?? 0, data.GetInt("cyclesRemaining") ?? 0, ReturnItemList(data.GetArray("itemChanges")));
		UpdateRepeatingData(data, true, true, true);
		VisitorManager.UpdateItemAvailability();
	}

	public static void GetInstantFinishCostForTreeCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		DecorationManager.GetInstantFinishProductionCostCallback(data.GetInt("price").Value, data.GetInt("uniqueID").Value);
	}

	public static void InstantFinishTreeCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			ProductionSetTree(data);
			UpdateRepeatingData(data, false, false, false);
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		DecorationManager.InstantFinishProductionCallback(data.GetInt("uniqueID").Value);
	}

	/// <summary>
	/// The production state of the whole farm, as the farm's load gives it (the server's
	/// "production" object): "productions" of all buildings, "animals" [{"id", "uniqueID",
	/// "amount"}], "booths" [{"uniqueID", "capacity", "inventory", "upgrade"}] and "trees"
	/// [{"uniqueID", "duration", "started", "cyclesRemaining"}]. The buildings must stand already.
	/// </summary>
	public static void ProductionSetFarmState(JsonObject state)
	{
		if (state == null)
		{
			return;
		}
		List<ProductionManager.Production> productions = ProductionList(state.GetArray("productions"));
		foreach (Building building in BuildingManager.Buildings)
		{
			if (building.Data.ID.HasValue && (building is BuildingField || building is BuildingProduction || building is BuildingBooth || building is BuildingStable))
			{
				int buildingID = building.Data.ID.Value;
				ProductionManager.SetProduction(buildingID, productions.FindAll(obj => obj.BuildingID == buildingID), ProductionManager.ProductionType.Initialization);
			}
		}
		List<ProductionManager.Animal> animals = new List<ProductionManager.Animal>();
		foreach (JsonObject entry in state.GetArray("animals") ?? new JsonArray())
		{
			animals.Add(new ProductionManager.Animal
			{
				ID = entry.GetInt("id").Value,
				BuildingID = entry.GetInt("uniqueID").Value,
				Amount = entry.GetInt("amount") ?? 0
			});
		}
		ProductionManager.SetAnimals(animals);
		foreach (JsonObject booth in state.GetArray("booths") ?? new JsonArray())
		{
			ProductionManager.UpdateBoothSetup(booth.GetInt("uniqueID").Value, booth.GetInt("capacity") ?? 0, booth.GetArray("inventory"), booth.GetObject("upgrade"));
		}
		foreach (JsonObject tree in state.GetArray("trees") ?? new JsonArray())
		{
			ProductionSetTree(tree);
		}
	}

	/// <summary>
	/// The results of the batched production calls (plant, harvest, produce, collect, feed). The
	/// client did them already: it took the ingredients, added the harvest and put a stand-in
	/// production (id -1) in place. So a result only swaps the stand-in for the server's
	/// production and takes the totals; a refusal puts the building's productions and the stock
	/// back as the server has them. False for a result that is not one of these.
	/// </summary>
	private static bool ProductionBatchResult(JsonObject entry)
	{
		JsonArray productions = entry.GetArray("productions");
		int? buildingID = entry.GetInt("uniqueID");
		if (productions == null || !buildingID.HasValue)
		{
			return false;
		}
		if (entry.ContainsKey("warning"))
		{
			ProductionManager.SetProduction(buildingID.Value, ProductionList(productions), ProductionManager.ProductionType.Initialization);
			NetworkRequests.GetItems();
			UpdateRepeatingData(entry, true, true, false);
			ProductionShowWarning(entry);
			return true;
		}
		JsonObject started = entry.GetObject("production");
		if (started != null)
		{
			ProductionManager.ChangeFakeToRealProductions(new List<ProductionManager.Production> { ProductionFromJson(started) });
		}
		UpdateRepeatingData(entry, true, true, true);
		VisitorManager.UpdateItemAvailability();
		return true;
	}

	/// <summary>
	/// A production started by a request of its own. If the client put a stand-in in place (and
	/// took the ingredients) it is swapped for the server's production; else the ingredients go
	/// and the building takes the server's productions. Missing items offer the recipe for coins.
	/// </summary>
	private static void ProductionStarted(JsonObject data)
	{
		if (ProductionRefused(data))
		{
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		ProductionManager.Production started = ProductionFromJson(data.GetObject("production"));
		if (ProductionManager.Productions.Exists(obj => obj.ID < 0 && obj.BuildingID == buildingID && obj.ItemID == started.ItemID))
		{
			ProductionManager.ChangeFakeToRealProductions(new List<ProductionManager.Production> { started });
			if (GameManager.ActualGameState == GameManager.GameState.Booth)
			{
				ProductionManager.InitializeBoothMenu();
			}
		}
		else
		{
			HandleItemChanges(data);
			ProductionManager.SetProduction(buildingID, ProductionList(data.GetArray("productions")), ProductionManager.ProductionType.Produce);
		}
		UpdateRepeatingData(data, true, true, true);
		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// Handles a refusal about a building's productions; false when the reply is none. Missing
	/// items open the offer to produce with coins; other refusals are shown, and a stand-in the
	/// client made for the refused production goes again, with the stock as the server has it.
	/// </summary>
	private static bool ProductionRefused(JsonObject data)
	{
		if (!data.ContainsKey("warning"))
		{
			return false;
		}
		UpdateRepeatingData(data, false, false, false);
		int? buildingID = data.GetInt("uniqueID");
		if (buildingID.HasValue && data.GetArray("productions") != null && ProductionManager.Productions.Exists(obj => obj.ID < 0 && obj.BuildingID == buildingID.Value))
		{
			ProductionManager.SetProduction(buildingID.Value, ProductionList(data.GetArray("productions")), ProductionManager.ProductionType.Initialization);
			NetworkRequests.GetItems();
		}
		if (data.ContainsKey("premiumCost") && data.ContainsKey("recipeID"))
		{
			ProductionManager.GetProduceWithPremiumCostCallback(ReturnItemList(data.GetArray("missingItems")), data.GetInt("missingMoney") ?? 0, data.GetInt("recipeID").Value, data.GetInt("premiumCost").Value, GUIProduceWithPremium.PremiumProductionType.Items);
			return true;
		}
		ProductionShowWarning(data);
		return true;
	}

	/// <summary>
	/// Shows a refusal; false when the reply is none. A full silo or shelter opens the window the
	/// client's own check opens for it.
	/// </summary>
	private static bool ProductionShowWarning(JsonObject data)
	{
		string warning = data.GetString("warning");
		if (warning == "siloFull" || warning == "shelterFull")
		{
			ProductionManager.ShowFullStorage(warning == "siloFull");
			return true;
		}
		return ShowWarning(data);
	}

	private static void ProductionBoothCollected(JsonObject data, ProductionManager.ProductionType productionType)
	{
		if (ProductionRefused(data))
		{
			return;
		}
		int buildingID = data.GetInt("uniqueID").Value;
		if (data.ContainsKey("price"))
		{
			ProductionManager.GetInstantFinishProductionCostCallback(data.GetInt("price").Value, data.GetInt("productionID").Value, data.GetInt("priceAll") ?? 0);
			return;
		}
		UpdateRepeatingData(data, true, true, true);
		ProductionManager.SetProduction(buildingID, ProductionList(data.GetArray("productions")), productionType);
		ProductionManager.UpdateBoothInventory(buildingID, data.GetArray("inventory"), true);
		VisitorManager.UpdateItemAvailability();
	}

	private static void ProductionInstantCost(JsonObject data)
	{
		if (ProductionRefused(data))
		{
			return;
		}
		ProductionManager.GetInstantFinishProductionCostCallback(data.GetInt("price").Value, data.GetInt("productionID").Value, data.GetInt("priceAll") ?? 0);
	}

	private static void ProductionInstantFinished(JsonObject data)
	{
		if (ProductionRefused(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		ProductionManager.SetProduction(data.GetInt("uniqueID").Value, ProductionList(data.GetArray("productions")), ProductionManager.ProductionType.InstantFinish);
	}

	/// <summary>
	/// The capacities of silo and shelter and the silo boost, where the reply has them. A boost
	/// first learnt of in its last six hours is marked, so its end is announced.
	/// </summary>
	private static void ProductionSetStorage(JsonObject data)
	{
		if (data.ContainsKey("siloCapacity") && data.ContainsKey("shelterCapacity"))
		{
			ProductionManager.SetStock(data.GetInt("siloCapacity").Value, data.GetInt("shelterCapacity").Value);
		}
		if (data.ContainsKey("siloBaseCapacity"))
		{
			ProductionManager.SiloAmountWithoutBooster = data.GetInt("siloBaseCapacity").Value;
		}
		if (data.ContainsKey("boostAmount"))
		{
			ProductionManager.SiloBoostAmount = data.GetInt("boostAmount").Value;
		}
		if (data.ContainsKey("boostTimeLeft"))
		{
			double boostTimeLeft = data.GetDouble("boostTimeLeft").Value;
			if (ProductionManager.SiloBoostEndTimer <= 0 && boostTimeLeft > 0 && boostTimeLeft <= 21600 && GameManager.Player != null)
			{
				PlayerPrefs.SetInt("storageBoost6HourTimer_" + GameManager.Player.ID, 1);
			}
			ProductionManager.SiloBoostEndTimer = boostTimeLeft;
		}
	}

	/// <summary>A fruit tree's timer and the harvests it has left.</summary>
	private static void ProductionSetTree(JsonObject tree)
	{
		if (tree.ContainsKey("uniqueID") && tree.ContainsKey("duration"))
		{
			DecorationManager.AddTreeDecoration(tree.GetInt("uniqueID").Value, tree.GetDouble("duration").Value, tree.GetDouble("started") ?? 0, tree.GetInt("cyclesRemaining") ?? 0);
		}
	}

	private static ProductionManager.Production ProductionFromJson(JsonObject entry)
	{
		int recipeID = entry.GetInt("recipeID") ?? 0;
		return new ProductionManager.Production
		{
			ID = entry.GetInt("id").Value,
			BuildingID = entry.GetInt("uniqueID").Value,
			ItemID = entry.GetInt("itemID").Value,
			Duration = entry.GetFloat("duration") ?? 0f,
			Started = entry.GetFloat("started"),
			ProductionRecipe = ProductionManager.Recipes != null ? ProductionManager.Recipes.Find(obj => obj.ID == recipeID) : null
		};
	}

	private static List<ProductionManager.Production> ProductionList(JsonArray array)
	{
		List<ProductionManager.Production> productions = new List<ProductionManager.Production>();
		foreach (JsonObject entry in array ?? new JsonArray())
		{
			productions.Add(ProductionFromJson(entry));
		}
		return productions;
	}
}
