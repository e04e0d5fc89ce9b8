// Stand-in for the game's server: production. The item catalogue and recipes, the silo and its
// boosters, planting and harvesting fields, producing and collecting in production buildings,
// feeding animals and taking what they give, booths (producing into their stock, collecting,
// capacity upgrades), fruit trees, aborting and finishing productions at once for coins.
// Replies that concern a building carry its id in "uniqueID" and its productions in "productions";
// a production that was started comes in "production".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		/// <summary>The item catalogue, and the circus tent's model from each player level on.</summary>
		[Function("user__getItemConf")]
		private JToken GetItemConf(JObject request)
		{
			JArray items = new JArray();
			foreach (ItemConfig item in PlayerState.Items)
			{
				items.Add(new JObject
				{
					{ "id", item.ID },
					{ "name", item.Name },
					{ "category", item.Category },
					{ "level", item.Level },
					{ "value", item.Value },
					{ "harvestExp", item.HarvestExp },
					{ "questType", item.QuestType },
					{ "eventID", item.EventID }
				});
			}
			JArray tentModels = new JArray(PlayerState.TentModels.Select(m => new JObject { { "level", m.Key }, { "model", m.Value } }));
			return new JObject { { "items", items }, { "tentModels", tentModels } };
		}

		/// <summary>
		/// The recipes: "item" is what one production gives ({"item", "amount"}), "ingredients" what
		/// it takes, "buildingID" the building type that makes it.
		/// </summary>
		[Function("production__getRecipes")]
		private JToken GetRecipes(JObject request)
		{
			JArray recipes = new JArray();
			foreach (RecipeConfig recipe in PlayerState.Recipes)
			{
				recipes.Add(new JObject
				{
					{ "id", recipe.ID },
					{ "item", new JObject { { "item", recipe.ItemID }, { "amount", recipe.Amount } } },
					{ "ingredients", new JArray(recipe.Ingredients.Select(i => new JObject { { "item", i.Key }, { "amount", i.Value } })) },
					{ "duration", recipe.Duration },
					{ "buildingID", recipe.BuildingType },
					{ "animalID", recipe.AnimalID },
					{ "level", recipe.Level }
				});
			}
			return new JObject { { "recipes", recipes } };
		}

		/// <summary>The stock ("items") with the capacities of silo and shelter and the silo boost.</summary>
		[Function("user__getSilo")]
		private JToken GetSilo(JObject request)
		{
			JObject reply = new JObject { { "items", Player.StockJson() } };
			return Player.StorageJson(reply, Now);
		}

		[Function("user__getAvailableInventoryBoosters")]
		private JToken GetInventoryBoosters(JObject request)
		{
			JArray boosters = new JArray();
			foreach (SiloBoosterConfig booster in PlayerState.SiloBoosters)
			{
				boosters.Add(new JObject
				{
					{ "id", booster.ID },
					{ "type", booster.Type },
					{ "price", booster.Price },
					{ "duration", booster.Duration },
					{ "discount", PlayerState.SiloBoosterDiscount(booster) }
				});
			}
			return Player.StorageJson(new JObject { { "boosters", boosters } }, Now);
		}

		/// <summary>A booster raises the silo for its time; bought while one runs, the times add up.</summary>
		[Function("user__buyInventoryBooster")]
		private JToken BuyInventoryBooster(JObject request)
		{
			int boosterID = Int(request, "boosterID");
			SiloBoosterConfig booster = PlayerState.SiloBoosters.FirstOrDefault(b => b.ID == boosterID);
			Require(booster != null, "no booster " + boosterID);
			if (!Player.Pay(0, booster.Price))
			{
				return Player.Warning("notEnoughCoins");
			}
			Player.SiloBoostEnd = Math.Max(Now, Player.SiloBoostEnd) + booster.Duration;
			JObject reply = new JObject { { "boosterID", booster.ID } };
			Player.StorageJson(reply, Now);
			return Player.Totals(reply);
		}

		/// <summary>
		/// Donates items from the stock: each gives its value in experience, the whole rounded down,
		/// as the donation window shows it.
		/// </summary>
		[Function("user__trashItem")]
		private JToken TrashItem(JObject request)
		{
			int itemID = Int(request, "itemID");
			int amount = Int(request, "amount");
			ItemConfig item = PlayerState.FindItem(itemID);
			Require(item != null, "unknown item " + itemID);
			Require(amount > 0, "amount must be positive");
			if (Player.Amount(itemID) < amount)
			{
				return Player.Warning("notEnoughItems");
			}
			JObject reply = new JObject { { "itemID", itemID }, { "amount", amount } };
			Player.ChangeItem(reply, itemID, -amount);
			Player.AddPoints(reply, (int)Math.Floor(item.Value * amount));
			return Player.Totals(reply);
		}

		// Fields

		[Function("production__plantField")]
		private JToken PlantField(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "id", "field"), Int(request, "itemID"), false);
		}

		[Function("production__plantFieldForCoins")]
		private JToken PlantFieldForCoins(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "id", "field"), Int(request, "itemID"), true);
		}

		/// <summary>Harvests the crop "plantID", or every ripe one when none is named.</summary>
		[Function("production__harvestSeeds")]
		private JToken HarvestSeeds(JObject request)
		{
			return ProductionHarvest(ProductionBuilding(request, "id", "field"), request, "plantID");
		}

		[Function("production__growthPrice")]
		private JToken GrowthPrice(JObject request)
		{
			return ProductionInstantCost(ProductionBuilding(request, "uniqueID", "field"), Int(request, "id"));
		}

		[Function("production__giantGrowth")]
		private JToken GiantGrowth(JObject request)
		{
			return ProductionInstantFinish(ProductionBuilding(request, "uniqueID", "field"), Int(request, "id"), false);
		}

		[Function("production__giantGrowthAll")]
		private JToken GiantGrowthAll(JObject request)
		{
			return ProductionInstantFinish(ProductionBuilding(request, "uniqueID", "field"), Int(request, "id"), true);
		}

		// Production buildings

		[Function("production__produce")]
		private JToken Produce(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "uniqueID", "production"), Int(request, "recipeID"), false);
		}

		[Function("production__produceForCoins")]
		private JToken ProduceForCoins(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "uniqueID", "production"), Int(request, "recipeID"), true);
		}

		/// <summary>Collects the production "productionID", or every finished one when none is named.</summary>
		[Function("production__collect")]
		private JToken CollectProduction(JObject request)
		{
			return ProductionHarvest(ProductionBuilding(request, "uniqueID", "production"), request, "productionID");
		}

		[Function("production__getInstantCost")]
		private JToken InstantCost(JObject request)
		{
			return ProductionInstantCost(ProductionBuilding(request, "uniqueID", "production"), Int(request, "productID"));
		}

		[Function("production__instantProduction")]
		private JToken InstantProduction(JObject request)
		{
			return ProductionInstantFinish(ProductionBuilding(request, "uniqueID", "production"), Int(request, "productID"), false);
		}

		[Function("production__instantProductionAll")]
		private JToken InstantProductionAll(JObject request)
		{
			return ProductionInstantFinish(ProductionBuilding(request, "uniqueID", "production"), Int(request, "productID"), true);
		}

		// Animals in their stables

		[Function("production__feed")]
		private JToken Feed(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "uniqueID", "stable"), Int(request, "recipeID"), false);
		}

		[Function("production__feedForCoins")]
		private JToken FeedForCoins(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "uniqueID", "stable"), Int(request, "recipeID"), true);
		}

		/// <summary>Takes what the animals gave: "productionID", or all that is ready when none is named.</summary>
		[Function("production__take")]
		private JToken TakeAnimalProducts(JObject request)
		{
			return ProductionHarvest(ProductionBuilding(request, "uniqueID", "stable"), request, "productionID");
		}

		[Function("production__getMakefatCost")]
		private JToken MakefatCost(JObject request)
		{
			return ProductionInstantCost(ProductionBuilding(request, "uniqueID", "stable"), Int(request, "productionID"));
		}

		[Function("production__makeFat")]
		private JToken MakeFat(JObject request)
		{
			return ProductionInstantFinish(ProductionBuilding(request, "uniqueID", "stable"), Int(request, "productionID"), false);
		}

		/// <summary>Stops a running production; what it took is not given back.</summary>
		[Function("production__abortProduction")]
		private JToken AbortProduction(JObject request)
		{
			return ProductionAbort(ProductionBuilding(request, "uniqueID", "field", "production", "stable"), Int(request, "productionID"));
		}

		// Booths

		[Function("booth__produce")]
		private JToken BoothProduce(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "uniqueID", "booth"), Int(request, "recipeID"), false);
		}

		[Function("booth__produceForCoins")]
		private JToken BoothProduceForCoins(JObject request)
		{
			return ProductionStart(ProductionBuilding(request, "uniqueID", "booth"), Int(request, "recipeID"), true);
		}

		/// <summary>
		/// Puts finished productions into the booth's stock: "productionID", or all finished ones when
		/// none is named. A named production that still runs is not collected: the reply then gives
		/// what finishing it at once costs ("price", "priceAll").
		/// </summary>
		[Function("booth__addToInventory")]
		private JToken BoothAddToInventory(JObject request)
		{
			BuildingState building = ProductionBuilding(request, "uniqueID", "booth");
			List<ProductionState> productions = Player.ProductionsOf(building.ID);
			List<ProductionState> collect;
			if (request["productionID"] != null)
			{
				int productionID = Int(request, "productionID");
				ProductionState production = productions.FirstOrDefault(p => p.ID == productionID);
				Require(production != null, "no production " + productionID + " in booth " + building.ID);
				if (production.End > Now)
				{
					return ProductionInstantCost(building, productionID);
				}
				collect = new List<ProductionState> { production };
			}
			else
			{
				collect = productions.Where(p => p.End <= Now).ToList();
				if (collect.Count == 0)
				{
					return ProductionWarning("notFinished", building);
				}
			}
			JObject reply = new JObject();
			ProductionIntoBooth(reply, building, collect);
			return ProductionBoothReply(reply, building);
		}

		/// <summary>Finishes a running booth production for coins and puts it into the booth's stock.</summary>
		[Function("booth__instantFinish")]
		private JToken BoothInstantFinish(JObject request)
		{
			BuildingState building = ProductionBuilding(request, "uniqueID", "booth");
			int productionID = Int(request, "productionID");
			ProductionState production = Player.ProductionsOf(building.ID).FirstOrDefault(p => p.ID == productionID);
			Require(production != null, "no production " + productionID + " in booth " + building.ID);
			if (!Player.Pay(0, PlayerState.CoinsForTime(production.End - Now)))
			{
				return ProductionWarning("notEnoughCoins", building);
			}
			JObject reply = new JObject();
			ProductionIntoBooth(reply, building, new List<ProductionState> { production });
			return ProductionBoothReply(reply, building);
		}

		/// <summary>Finishes all of a booth's productions for coins and puts them into its stock.</summary>
		[Function("booth__completeInstantFinish")]
		private JToken BoothCompleteInstantFinish(JObject request)
		{
			BuildingState building = ProductionBuilding(request, "uniqueID", "booth");
			int productionID = Int(request, "productID");
			List<ProductionState> productions = Player.ProductionsOf(building.ID);
			Require(productions.Any(p => p.ID == productionID), "no production " + productionID + " in booth " + building.ID);
			int coins = productions.Sum(p => PlayerState.CoinsForTime(p.End - Now));
			if (!Player.Pay(0, coins))
			{
				return ProductionWarning("notEnoughCoins", building);
			}
			JObject reply = new JObject();
			ProductionIntoBooth(reply, building, productions);
			return ProductionBoothReply(reply, building);
		}

		[Function("booth__abortProduction")]
		private JToken BoothAbortProduction(JObject request)
		{
			return ProductionAbort(ProductionBuilding(request, "uniqueID", "booth"), Int(request, "productionID"));
		}

		/// <summary>
		/// Raises what a booth holds for money and tools. Missing ones are refused with what they
		/// would cost in coins ("missingItems", "missingMoney", "premiumCost").
		/// </summary>
		[Function("booth__capacityUpgrade")]
		private JToken BoothCapacityUpgrade(JObject request)
		{
			return ProductionBoothUpgrade(ProductionBuilding(request, "uniqueID", "booth"), false);
		}

		/// <summary>The booth upgrade with coins standing in for the missing money and tools.</summary>
		[Function("booth__capacityUpgradeForCoins")]
		private JToken BoothCapacityUpgradeForCoins(JObject request)
		{
			return ProductionBoothUpgrade(ProductionBuilding(request, "uniqueID", "booth"), true);
		}

		// Fruit trees

		/// <summary>Picks a ripe tree: its fruit go to the silo and it ripens again.</summary>
		[Function("production__harvestBush")]
		private JToken HarvestBush(JObject request)
		{
			BuildingState building = ProductionTree(request);
			TreeConfig config = PlayerState.FindTreeType(building.Type);
			TreeState tree = Player.TreeOf(building, Now);
			if (tree.CyclesRemaining <= 0)
			{
				return ProductionTreeWarning("noCyclesLeft", building);
			}
			if (tree.End > Now)
			{
				return ProductionTreeWarning("notRipe", building);
			}
			ItemConfig fruit = PlayerState.FindItem(config.ItemID);
			if (!ProductionFits(new Dictionary<int, int> { { fruit.ID, config.Yield } }))
			{
				return ProductionTreeWarning(fruit.IsSilo ? "siloFull" : "shelterFull", building);
			}
			JObject reply = new JObject { { "uniqueID", building.ID } };
			Player.ChangeItem(reply, fruit.ID, config.Yield);
			Player.AddPoints(reply, fruit.HarvestExp);
			tree.CyclesRemaining--;
			tree.Start = Now;
			tree.End = Now + config.Growth;
			reply["duration"] = config.Growth;
			reply["cyclesRemaining"] = tree.CyclesRemaining;
			return Player.Totals(reply);
		}

		[Function("production__getSkipTreePrice")]
		private JToken SkipTreePrice(JObject request)
		{
			BuildingState building = ProductionTree(request);
			TreeState tree = Player.TreeOf(building, Now);
			return new JObject { { "uniqueID", building.ID }, { "price", PlayerState.CoinsForTime(tree.End - Now) } };
		}

		/// <summary>Lets a tree ripen at once for coins.</summary>
		[Function("production__skipTreeCooldown")]
		private JToken SkipTreeCooldown(JObject request)
		{
			BuildingState building = ProductionTree(request);
			TreeState tree = Player.TreeOf(building, Now);
			if (tree.End <= Now)
			{
				return ProductionTreeWarning("alreadyRipe", building);
			}
			if (!Player.Pay(0, PlayerState.CoinsForTime(tree.End - Now)))
			{
				return ProductionTreeWarning("notEnoughCoins", building);
			}
			tree.End = Now;
			JObject reply = new JObject { { "uniqueID", building.ID }, { "duration", 0 }, { "cyclesRemaining", tree.CyclesRemaining } };
			return Player.Totals(reply);
		}

		// The common steps

		/// <summary>
		/// The player's building named by the key; it must be of one of the client classes given,
		/// else the request is a bad one.
		/// </summary>
		private BuildingState ProductionBuilding(JObject request, string key, params string[] baseTypes)
		{
			BuildingState building = Player.Building(Int(request, key));
			Require(baseTypes.Contains(PlayerState.BaseTypeOf(building)), "building " + building.ID + " is no " + string.Join(" or ", baseTypes));
			return building;
		}

		private BuildingState ProductionTree(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			Require(PlayerState.FindTreeType(building.Type) != null, "building " + building.ID + " is no fruit tree");
			return building;
		}

		/// <summary>A refusal that also gives the building's productions as they stand.</summary>
		private JObject ProductionWarning(string code, BuildingState building)
		{
			JObject reply = Player.Warning(code);
			reply["uniqueID"] = building.ID;
			reply["productions"] = Player.ProductionsJson(building.ID, Now);
			return reply;
		}

		private JObject ProductionTreeWarning(string code, BuildingState building)
		{
			JObject reply = Player.Warning(code);
			foreach (KeyValuePair<string, JToken> value in Player.TreeJson(building, Now))
			{
				reply[value.Key] = value.Value;
			}
			return reply;
		}

		/// <summary>True when the silo and the shelter have room for the items.</summary>
		private bool ProductionFits(IDictionary<int, int> gains)
		{
			int silo = gains.Where(g => PlayerState.FindItem(g.Key).IsSilo).Sum(g => g.Value);
			int shelter = gains.Where(g => !PlayerState.FindItem(g.Key).IsSilo).Sum(g => g.Value);
			return (silo == 0 || Player.StoredAmount(true) + silo <= Player.SiloCapacity(Now))
				&& (shelter == 0 || Player.StoredAmount(false) + shelter <= Player.ShelterCapacity);
		}

		/// <summary>
		/// Starts a recipe in a building. What the player lacks refuses it with "notEnoughItems" and
		/// the coins that would stand in for it; forCoins pays those coins and uses what the player
		/// has.
		/// </summary>
		private JObject ProductionStart(BuildingState building, int recipeID, bool forCoins)
		{
			RecipeConfig recipe = PlayerState.FindRecipe(recipeID);
			Require(recipe != null && recipe.BuildingType == building.Type, "recipe " + recipeID + " is not made in building " + building.ID);
			List<ProductionState> running = Player.ProductionsOf(building.ID);
			string refusal = null;
			if (building.ConstructionEnd > Now)
			{
				refusal = "underConstruction";
			}
			else if (recipe.Level > Player.Level)
			{
				refusal = "notEnoughLevel";
			}
			else if (running.Count >= Player.ProductionSlots(building))
			{
				refusal = "noFreeSlot";
			}
			else if (PlayerState.BaseTypeOf(building) == "booth"
				&& Player.BoothOf(building.ID).Amount(recipe.ItemID) + running.Count(p => p.ItemID == recipe.ItemID) * recipe.Amount >= Player.BoothOf(building.ID).Capacity)
			{
				refusal = "boothFull";
			}
			if (refusal != null)
			{
				JObject refused = ProductionWarning(refusal, building);
				refused["recipeID"] = recipe.ID;
				return refused;
			}
			Dictionary<int, int> missing = recipe.Ingredients.Where(i => Player.Amount(i.Key) < i.Value).ToDictionary(i => i.Key, i => i.Value - Player.Amount(i.Key));
			int coins = PlayerState.CoinsFor(missing, 0);
			if (missing.Count > 0)
			{
				if (!forCoins)
				{
					JObject refused = ProductionWarning("notEnoughItems", building);
					refused["recipeID"] = recipe.ID;
					refused["missingItems"] = new JArray(missing.Select(m => new JObject { { "item", m.Key }, { "amount", m.Value } }));
					refused["missingMoney"] = 0;
					refused["premiumCost"] = coins;
					return refused;
				}
				if (!Player.Pay(0, coins))
				{
					JObject refused = ProductionWarning("notEnoughCoins", building);
					refused["recipeID"] = recipe.ID;
					return refused;
				}
			}
			JObject reply = new JObject { { "uniqueID", building.ID }, { "recipeID", recipe.ID } };
			foreach (KeyValuePair<int, int> ingredient in recipe.Ingredients)
			{
				int used = Math.Min(Player.Amount(ingredient.Key), ingredient.Value);
				if (used > 0)
				{
					Player.ChangeItem(reply, ingredient.Key, -used);
				}
			}
			ProductionState production = new ProductionState
			{
				ID = Player.NextProductionID(),
				BuildingID = building.ID,
				RecipeID = recipe.ID,
				ItemID = recipe.ItemID,
				Start = Now,
				End = Now + recipe.Duration
			};
			Player.Productions.Add(production);
			reply["production"] = PlayerState.ProductionJson(production, Now);
			reply["productions"] = Player.ProductionsJson(building.ID, Now);
			return Player.Totals(reply);
		}

		/// <summary>
		/// The finished productions a harvest or collect names: the one with the id under key, the
		/// first finished one for an id the client has not learnt yet (0 or less), or all finished
		/// ones when the key is missing. Null when the named one still runs or none is finished.
		/// </summary>
		private List<ProductionState> ProductionFinished(BuildingState building, JObject request, string key)
		{
			List<ProductionState> finished = Player.ProductionsOf(building.ID).Where(p => p.End <= Now).OrderBy(p => p.End).ToList();
			if (request[key] == null)
			{
				return finished.Count > 0 ? finished : null;
			}
			int productionID = Int(request, key);
			if (productionID <= 0)
			{
				return finished.Count > 0 ? finished.Take(1).ToList() : null;
			}
			ProductionState production = Player.ProductionsOf(building.ID).FirstOrDefault(p => p.ID == productionID);
			Require(production != null, "no production " + productionID + " in building " + building.ID);
			return production.End <= Now ? new List<ProductionState> { production } : null;
		}

		/// <summary>Harvests or collects finished productions into the stock, with their experience.</summary>
		private JObject ProductionHarvest(BuildingState building, JObject request, string key)
		{
			List<ProductionState> harvest = ProductionFinished(building, request, key);
			if (harvest == null)
			{
				return ProductionWarning("notFinished", building);
			}
			Dictionary<int, int> gains = new Dictionary<int, int>();
			foreach (ProductionState production in harvest)
			{
				RecipeConfig recipe = PlayerState.FindRecipe(production.RecipeID);
				gains[recipe.ItemID] = (gains.ContainsKey(recipe.ItemID) ? gains[recipe.ItemID] : 0) + recipe.Amount;
			}
			if (!ProductionFits(gains))
			{
				return ProductionWarning(gains.Keys.Any(i => PlayerState.FindItem(i).IsSilo) ? "siloFull" : "shelterFull", building);
			}
			JObject reply = new JObject { { "uniqueID", building.ID } };
			foreach (KeyValuePair<int, int> gain in gains)
			{
				Player.ChangeItem(reply, gain.Key, gain.Value);
			}
			int points = 0;
			foreach (ProductionState production in harvest)
			{
				Player.Productions.Remove(production);
				points += PlayerState.FindItem(production.ItemID).HarvestExp;
			}
			Player.AddPoints(reply, points);
			reply["productions"] = Player.ProductionsJson(building.ID, Now);
			return Player.Totals(reply);
		}

		/// <summary>
		/// What finishing a production at once costs ("price"), and finishing all running ones of
		/// the building ("priceAll", 0 when only one runs). A finished one costs nothing.
		/// </summary>
		private JObject ProductionInstantCost(BuildingState building, int productionID)
		{
			List<ProductionState> productions = Player.ProductionsOf(building.ID);
			ProductionState production = productions.FirstOrDefault(p => p.ID == productionID);
			Require(production != null, "no production " + productionID + " in building " + building.ID);
			List<ProductionState> running = productions.Where(p => p.End > Now).ToList();
			return new JObject
			{
				{ "uniqueID", building.ID },
				{ "productionID", production.ID },
				{ "price", PlayerState.CoinsForTime(production.End - Now) },
				{ "priceAll", running.Count > 1 ? running.Sum(p => PlayerState.CoinsForTime(p.End - Now)) : 0 },
				{ "productions", Player.ProductionsJson(building.ID, Now) }
			};
		}

		/// <summary>Finishes a running production (with all, every running one of the building) for coins.</summary>
		private JObject ProductionInstantFinish(BuildingState building, int productionID, bool all)
		{
			List<ProductionState> productions = Player.ProductionsOf(building.ID);
			ProductionState production = productions.FirstOrDefault(p => p.ID == productionID);
			Require(production != null, "no production " + productionID + " in building " + building.ID);
			List<ProductionState> finish = all ? productions.Where(p => p.End > Now).ToList() : new List<ProductionState> { production };
			finish.RemoveAll(p => p.End <= Now);
			if (finish.Count == 0)
			{
				return ProductionWarning("alreadyFinished", building);
			}
			if (!Player.Pay(0, finish.Sum(p => PlayerState.CoinsForTime(p.End - Now))))
			{
				return ProductionWarning("notEnoughCoins", building);
			}
			foreach (ProductionState finished in finish)
			{
				finished.End = Now;
			}
			JObject reply = new JObject
			{
				{ "uniqueID", building.ID },
				{ "productionID", production.ID },
				{ "productions", Player.ProductionsJson(building.ID, Now) }
			};
			return Player.Totals(reply);
		}

		private JObject ProductionAbort(BuildingState building, int productionID)
		{
			ProductionState production = Player.ProductionsOf(building.ID).FirstOrDefault(p => p.ID == productionID);
			Require(production != null, "no production " + productionID + " in building " + building.ID);
			if (production.End <= Now)
			{
				return ProductionWarning("alreadyFinished", building);
			}
			Player.Productions.Remove(production);
			JObject reply = new JObject
			{
				{ "uniqueID", building.ID },
				{ "productionID", production.ID },
				{ "productions", Player.ProductionsJson(building.ID, Now) }
			};
			return Player.Totals(reply);
		}

		/// <summary>Puts productions into a booth's stock, with their experience, and ends them.</summary>
		private void ProductionIntoBooth(JObject reply, BuildingState building, List<ProductionState> productions)
		{
			BoothState booth = Player.BoothOf(building.ID);
			int points = 0;
			foreach (ProductionState production in productions)
			{
				RecipeConfig recipe = PlayerState.FindRecipe(production.RecipeID);
				booth.Inventory[recipe.ItemID] = booth.Amount(recipe.ItemID) + recipe.Amount;
				points += PlayerState.FindItem(recipe.ItemID).HarvestExp;
				Player.Productions.Remove(production);
			}
			Player.AddPoints(reply, points);
		}

		/// <summary>A booth's state for the client: "capacity", "inventory", "upgrade" and its productions.</summary>
		private JObject ProductionBoothReply(JObject reply, BuildingState building)
		{
			foreach (KeyValuePair<string, JToken> value in Player.BoothJson(building.ID))
			{
				reply[value.Key] = value.Value;
			}
			reply["productions"] = Player.ProductionsJson(building.ID, Now);
			return Player.Totals(reply);
		}

		private JObject ProductionBoothUpgrade(BuildingState building, bool forCoins)
		{
			BoothState booth = Player.BoothOf(building.ID);
			int money;
			Dictionary<int, int> items;
			if (PlayerState.BoothUpgradeCost(booth, out money, out items) == null)
			{
				return ProductionWarning("maxLevel", building);
			}
			Dictionary<int, int> missing = items.Where(i => Player.Amount(i.Key) < i.Value).ToDictionary(i => i.Key, i => i.Value - Player.Amount(i.Key));
			int missingMoney = Math.Max(0, money - Player.Money);
			int coins = PlayerState.CoinsFor(missing, missingMoney);
			if (!forCoins && coins > 0)
			{
				JObject refused = ProductionWarning("notEnoughItems", building);
				refused["missingItems"] = new JArray(missing.Select(m => new JObject { { "item", m.Key }, { "amount", m.Value } }));
				refused["missingMoney"] = missingMoney;
				refused["premiumCost"] = coins;
				return refused;
			}
			if (!Player.Pay(money - missingMoney, coins))
			{
				return ProductionWarning("notEnoughCoins", building);
			}
			JObject reply = new JObject();
			foreach (KeyValuePair<int, int> item in items)
			{
				int used = Math.Min(Player.Amount(item.Key), item.Value);
				if (used > 0)
				{
					Player.ChangeItem(reply, item.Key, -used);
				}
			}
			booth.Upgrades++;
			return ProductionBoothReply(reply, building);
		}
	}
}
