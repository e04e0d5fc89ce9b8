// Stand-in for the game's server: the farm and its buildings. Loading the farm (its buildings and
// its state), the shop of buildings, build mode (moving, upgrading, finishing construction,
// demolishing), the land plots, obstacles and ruins, decorations and the hidden money visitor.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		/// <summary>The base types of the buildings the player may move on the grid.</summary>
		private static readonly string[] BuildingsMoveableTypes = { "field", "production", "storage", "stable", "trailer", "decoration", "tree" };

		/// <summary>The base types the player may demolish (the storages stay).</summary>
		private static readonly string[] BuildingsDestroyableTypes = { "field", "production", "stable", "trailer", "decoration", "tree" };

		/// <summary>Base types the shop never lists.</summary>
		private static readonly string[] BuildingsUnsoldTypes = { "main", "storage", "obstacle", "blocker", "easteregg", "circus", "cashbox", "tradingpost", "trader", "wholesale" };

		/// <summary>Seconds the hidden money visitor waits before paying out again.</summary>
		private const int BuildingsEasterEggPause = 3600;

		/// <summary>
		/// Puts the farm in order before it loads: a building bought but never given a spot (the
		/// game closed first) is taken back and paid back. Answers the storages and the farm's size.
		/// </summary>
		[Function("user__initializeFarm")]
		private JToken BuildingsInitializeFarm(JObject request)
		{
			JObject reply = new JObject();
			JArray returned = new JArray();
			foreach (BuildingState building in Player.Buildings.Where(b => !b.Placed).ToList())
			{
				Player.Money += building.PaidMoney;
				Player.Coins += building.PaidCoins;
				Player.Buildings.Remove(building);
				returned.Add(building.ID);
			}
			reply["returned"] = returned;
			reply["buildingCount"] = Player.Buildings.Count;
			reply["extensionCount"] = Player.Extensions.Count(e => e.Owned);
			Player.StorageJson(reply, Now);
			return Player.Totals(reply);
		}

		/// <summary>Every building that stands on the farm, as the client's BuildingData takes it.</summary>
		[Function("user__initFarm")]
		private JToken BuildingsInitFarm(JObject request)
		{
			return new JObject { { "buildings", new JArray(Player.Buildings.Where(b => b.Placed).Select(BuildingsJson)) } };
		}

		/// <summary>
		/// The farm's state (timers, upgrades, storages; see BuildingsFarmState) with its buildings,
		/// so that buildings that came to the farm otherwise (as a reward) are built too.
		/// </summary>
		[Function("user__initOverview")]
		private JToken BuildingsOverview(JObject request)
		{
			JObject reply = BuildingsFarmState();
			reply["buildings"] = new JArray(Player.Buildings.Where(b => b.Placed).Select(BuildingsJson));
			return Player.Totals(reply);
		}

		/// <summary>The same state, asked for again and again while the game runs.</summary>
		[Function("user__refreshGamestate")]
		private JToken BuildingsRefreshGamestate(JObject request)
		{
			return Player.Totals(BuildingsFarmState());
		}

		[Function("shop__getShopInventory")]
		private JToken BuildingsShopInventory(JObject request)
		{
			JArray entries = new JArray();
			foreach (BuildingConfig config in PlayerState.BuildingTypes.Where(c => !BuildingsUnsoldTypes.Contains(c.BaseType)))
			{
				entries.Add(BuildingsShopEntry(config));
			}
			foreach (ItemConfig tool in PlayerState.Items.Where(i => i.Category == "tool"))
			{
				entries.Add(new JObject
				{
					{ "id", tool.ID.ToString() },
					{ "name", tool.Name },
					{ "categoryID", 99 },
					{ "buildingID", 0 },
					{ "description", tool.Name + "_desc" },
					{ "requiredLevel", tool.Level },
					{ "requiredBuilding", 0 },
					{ "costMoney", 0 },
					{ "costCoins", BuildingsToolPrice(tool) },
					{ "costItems", new JArray() },
					{ "purchaseableInShop", true },
					{ "eventID", tool.EventID },
					{ "shopHighlight", 0 }
				});
			}
			return new JObject { { "entries", entries } };
		}

		/// <summary>
		/// What the shop's info window shows of an entry: a performer's building the visitors it
		/// draws, a field, tree or production building what it makes, a tool itself; decorations
		/// answer no items, the client shows their yields from the decoration configuration.
		/// </summary>
		[Function("shop__getInfo")]
		private JToken BuildingsShopInfo(JObject request)
		{
			string id = Text(request, "id");
			JObject reply = new JObject { { "id", id } };
			ItemConfig tool = BuildingsShopTool(id);
			if (tool != null)
			{
				reply["items"] = BuildingsItemsJson(new Dictionary<int, int> { { tool.ID, 1 } });
				return reply;
			}
			BuildingConfig config = BuildingsShopType(id);
			if (PlayerState.IsShowBuildingType(config.Type))
			{
				reply["visitorGain"] = config.VisitorGain;
				return reply;
			}
			List<int> products = BuildingsProducts(config);
			if (products.Count > 0)
			{
				reply["products"] = new JArray(products);
				reply["isStable"] = false;
				return reply;
			}
			reply["items"] = new JArray();
			return reply;
		}

		/// <summary>
		/// Buys a shop entry: a tool goes to the shelter; a building is paid and stands apart until
		/// the client gives it a spot (buildmode__moveObject), booths stand at their own spot at
		/// once. A building without building work gives its experience when it gets its spot, one
		/// with building work when it is finished.
		/// </summary>
		[Function("shop__buyShopItem")]
		private JToken BuildingsBuyShopItem(JObject request)
		{
			string id = Text(request, "id");
			JObject reply = new JObject { { "id", id } };
			ItemConfig tool = BuildingsShopTool(id);
			if (tool != null)
			{
				if (Player.Level < tool.Level)
				{
					return Player.Warning("notEnoughLevel");
				}
				if (!Player.Pay(0, BuildingsToolPrice(tool)))
				{
					return Player.Warning("notEnoughCoins");
				}
				Player.ChangeItem(reply, tool.ID, 1);
				return Player.Totals(reply);
			}
			BuildingConfig config = BuildingsShopType(id);
			Require(config.InShop, "building type " + config.Type + " is not sold in the shop");
			if (Player.Level < config.Level)
			{
				return Player.Warning("notEnoughLevel");
			}
			int? maxCount = config.MaxCountAt(Player.Level);
			if (maxCount.HasValue && Player.Buildings.Count(b => b.Type == config.Type) >= maxCount.Value)
			{
				return Player.Warning("maxCountReached");
			}
			if (!Player.Pay(config.Money, config.Coins))
			{
				return Player.Warning(config.Coins > 0 ? "notEnoughCoins" : "notEnoughMoney");
			}
			BuildingState building = new BuildingState
			{
				ID = Player.NextBuildingID(),
				Type = config.Type,
				Placed = config.IsOutside,
				PaidMoney = config.Money,
				PaidCoins = config.Coins,
				ConstructionEnd = config.ConstructionTime > 0 ? Now + config.ConstructionTime : 0,
				Constructed = config.ConstructionTime <= 0
			};
			Player.Buildings.Add(building);
			if (building.Placed && building.Constructed)
			{
				Player.AddPoints(reply, config.Exp);
			}
			reply["uniqueID"] = building.ID;
			reply["building"] = BuildingsJson(building);
			return Player.Totals(reply);
		}

		/// <summary>
		/// Gives a building its spot and turn (dir 0-3): it must lie on owned land and on no other
		/// building. Booths keep their own spot.
		/// </summary>
		[Function("buildmode__moveObject")]
		private JToken BuildingsMoveObject(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "id"));
			int x = Int(request, "x");
			int y = Int(request, "y");
			int dir = Int(request, "dir");
			Require(dir >= 0 && dir <= 3, "dir must be 0 to 3");
			BuildingConfig config = building.Config;
			Require(config.IsOutside || BuildingsMoveableTypes.Contains(config.BaseType), "building " + building.ID + " cannot be moved");
			JObject reply = new JObject { { "uniqueID", building.ID } };
			if (!config.IsOutside)
			{
				int sizeX = dir % 2 == 0 ? config.SizeX : config.SizeY;
				int sizeY = dir % 2 == 0 ? config.SizeY : config.SizeX;
				if (!Player.IsFreeSpot(x, y, sizeX, sizeY, building))
				{
					JObject refused = BuildingsRefusal("invalidPosition", building);
					if (building.Placed)
					{
						// Where the building stays.
						refused["x"] = building.X;
						refused["y"] = building.Y;
						refused["dir"] = building.Rotation;
					}
					return refused;
				}
				building.X = x;
				building.Y = y;
				building.Rotation = dir;
			}
			if (!building.Placed)
			{
				building.Placed = true;
				if (building.Constructed)
				{
					Player.AddPoints(reply, config.Exp);
				}
			}
			reply["x"] = building.X;
			reply["y"] = building.Y;
			reply["dir"] = building.Rotation;
			return Player.Totals(reply);
		}

		/// <summary>
		/// What demolishing a building gives back: half the money its type costs, also for the
		/// buildings the farm started with, which were never paid for.
		/// </summary>
		[Function("decoration__getRefundAmount")]
		private JToken BuildingsGetRefundAmount(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			if (!BuildingsDestroyableTypes.Contains(building.Config.BaseType))
			{
				JObject refused = Player.Warning("notDestroyable");
				refused["uniqueID"] = building.ID;
				return refused;
			}
			return new JObject { { "uniqueID", building.ID }, { "refundMoney", building.Config.Money / 2 }, { "refundCoins", 0 } };
		}

		[Function("decoration__destroy")]
		private JToken BuildingsDestroy(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			if (!BuildingsDestroyableTypes.Contains(building.Config.BaseType))
			{
				JObject refused = Player.Warning("notDestroyable");
				refused["uniqueID"] = building.ID;
				return refused;
			}
			int refund = building.Config.Money / 2;
			Player.Money += refund;
			Player.Buildings.Remove(building);
			return Player.Totals(new JObject { { "uniqueID", building.ID }, { "refundMoney", refund } });
		}

		/// <summary>
		/// The client found no free spot for the building just bought: it is taken back and paid
		/// back.
		/// </summary>
		[Function("buildmode__noSpaceToPlace")]
		private JToken BuildingsNoSpaceToPlace(JObject request)
		{
			JArray returned = new JArray();
			foreach (BuildingState building in Player.Buildings.Where(b => !b.Placed).ToList())
			{
				Player.Money += building.PaidMoney;
				Player.Coins += building.PaidCoins;
				Player.Buildings.Remove(building);
				returned.Add(building.ID);
			}
			return Player.Totals(new JObject { { "returned", returned } });
		}

		[Function("user__decorationConfig")]
		private JToken BuildingsDecorationConfig(JObject request)
		{
			JArray decorations = new JArray();
			foreach (BuildingConfig config in PlayerState.BuildingTypes.Where(c => c.BaseType == "decoration"))
			{
				decorations.Add(new JObject
				{
					{ "id", config.Type },
					{ "exp", config.Exp },
					{ "cooldown", config.Cooldown },
					{ "amount", config.DropAmount },
					{ "confetti", config.Confetti },
					{ "cycles", config.CyclesMax },
					{ "refillable", config.Refillable },
					{ "dropChances", new JArray(config.DropChances.Select(d => new JObject { { "itemID", d.Key }, { "chance", d.Value } })) },
					{ "refillMoneyCost", config.RefillMoney }
				});
			}
			return new JObject { { "decorations", decorations } };
		}

		[Function("decoration__work")]
		private JToken BuildingsWorkDecoration(JObject request)
		{
			return BuildingsWork(request, false);
		}

		[Function("decoration__workRefillable")]
		private JToken BuildingsWorkRefillableDecoration(JObject request)
		{
			return BuildingsWork(request, true);
		}

		/// <summary>Fills a used-up refillable decoration again, for money.</summary>
		[Function("decoration__refill")]
		private JToken BuildingsRefillDecoration(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			BuildingConfig config = building.Config;
			Require(config.BaseType == "decoration" && config.Refillable, "building " + building.ID + " is no refillable decoration");
			if (building.Cycles == 0)
			{
				return BuildingsRefusal("stillFull", building);
			}
			if (!Player.Pay(config.RefillMoney, 0))
			{
				return BuildingsRefusal("notEnoughMoney", building);
			}
			building.Cycles = 0;
			building.WorkEnd = Now;
			JObject reply = BuildingsDecorationJson(building);
			return Player.Totals(reply);
		}

		/// <summary>The plots with their place, size and whether the player owns or may buy them.</summary>
		[Function("extension__getExtensionConf")]
		private JToken BuildingsExtensionConf(JObject request)
		{
			JArray extensions = new JArray();
			foreach (ExtensionState plot in Player.Extensions)
			{
				extensions.Add(new JObject
				{
					{ "id", plot.ID },
					{ "x", plot.X },
					{ "y", plot.Y },
					{ "sizeX", plot.SizeX },
					{ "sizeY", plot.SizeY },
					{ "owned", plot.Owned },
					{ "purchasable", BuildingsPurchasable(plot) },
					{ "ruinIndex", plot.RuinIndex }
				});
			}
			return new JObject { { "extensions", extensions } };
		}

		/// <summary>The next plot's price: tools and money, growing with the plots owned.</summary>
		[Function("extension__getExtensionPrice")]
		private JToken BuildingsExtensionPrice(JObject request)
		{
			return new JObject
			{
				{ "priceMoney", Player.ExtensionMoney() },
				{ "priceCoins", 0 },
				{ "priceItems", BuildingsItemsJson(Player.ExtensionItems()) }
			};
		}

		[Function("extension__buyExtension")]
		private JToken BuildingsBuyExtension(JObject request)
		{
			return BuildingsBuyPlot(request, false);
		}

		[Function("extension__buyForCoins")]
		private JToken BuildingsBuyExtensionForCoins(JObject request)
		{
			return BuildingsBuyPlot(request, true);
		}

		/// <summary>The hidden money visitor pays a reward by the player's level, once an hour.</summary>
		[Function("egg__moneyClick")]
		private JToken BuildingsEasterEgg(JObject request)
		{
			if (Now < Player.EasterEggNext)
			{
				JObject refused = Player.Warning("eggNotReady");
				refused["timeLeft"] = (int)Math.Ceiling(Player.EasterEggNext - Now);
				return refused;
			}
			int reward = 25 * Player.Level;
			Player.Money += reward;
			Player.EasterEggNext = Now + BuildingsEasterEggPause;
			return Player.Totals(new JObject { { "reward", reward } });
		}

		/// <summary>What clearing each obstacle and renovating each ruin costs, and what a ruin becomes.</summary>
		[Function("user__obstacleConfig")]
		private JToken BuildingsObstacleConfig(JObject request)
		{
			JArray obstacles = new JArray();
			foreach (BuildingConfig config in PlayerState.BuildingTypes.Where(c => c.BaseType == "obstacle" || c.BaseType == "ruin"))
			{
				obstacles.Add(new JObject
				{
					{ "id", config.Type },
					{ "coinCost", config.ClearCoins },
					{ "moneyCost", config.ClearMoney },
					{ "items", BuildingsItemsJson(config.ClearItems) },
					{ "newID", config.NewType },
					{ "duration", config.ClearTime }
				});
			}
			return new JObject { { "obstacles", obstacles } };
		}

		[Function("obstacles__destroyObstacle")]
		private JToken BuildingsDestroyObstacle(JObject request)
		{
			return BuildingsStartClearing(request, "obstacle", false);
		}

		[Function("obstacles__destroyObstacleForCoins")]
		private JToken BuildingsDestroyObstacleForCoins(JObject request)
		{
			return BuildingsStartClearing(request, "obstacle", true);
		}

		[Function("obstacles__renovate")]
		private JToken BuildingsRenovate(JObject request)
		{
			return BuildingsStartClearing(request, "ruin", false);
		}

		[Function("obstacles__renovateForCoins")]
		private JToken BuildingsRenovateForCoins(JObject request)
		{
			return BuildingsStartClearing(request, "ruin", true);
		}

		/// <summary>A cleared obstacle goes and leaves what it yields and its experience.</summary>
		[Function("obstacles__finishObstacle")]
		private JToken BuildingsFinishObstacle(JObject request)
		{
			BuildingState building = BuildingsOfBase(request, "obstacle");
			string refusal = BuildingsClearingRefusal(building);
			if (refusal != null)
			{
				return BuildingsRefusal(refusal, building);
			}
			JObject reply = new JObject { { "uniqueID", building.ID } };
			Player.Buildings.Remove(building);
			foreach (KeyValuePair<int, int> reward in building.Config.ClearReward)
			{
				Player.ChangeItem(reply, reward.Key, reward.Value);
			}
			Player.AddPoints(reply, building.Config.Exp);
			return Player.Totals(reply);
		}

		/// <summary>The coins that finish an obstacle's clearing at once.</summary>
		[Function("obstacles__getCooldownPrice")]
		private JToken BuildingsObstacleCooldownPrice(JObject request)
		{
			return BuildingsClearingPrice(BuildingsOfBase(request, "obstacle"));
		}

		[Function("obstacles__skipCooldown")]
		private JToken BuildingsSkipObstacleCooldown(JObject request)
		{
			BuildingState building = BuildingsOfBase(request, "obstacle");
			if (building.ClearEnd <= 0)
			{
				return BuildingsRefusal("notStarted", building);
			}
			if (!Player.Pay(0, PlayerState.CoinsForTime(building.ClearEnd - Now)))
			{
				return BuildingsRefusal("notEnoughCoins", building);
			}
			building.ClearEnd = Math.Min(building.ClearEnd, Now);
			return Player.Totals(new JObject { { "uniqueID", building.ID }, { "duration", 0 } });
		}

		[Function("obstacles__finishRenovation")]
		private JToken BuildingsFinishRenovation(JObject request)
		{
			BuildingState building = BuildingsOfBase(request, "ruin");
			string refusal = BuildingsClearingRefusal(building);
			return refusal != null ? BuildingsRefusal(refusal, building) : BuildingsRenovated(building);
		}

		/// <summary>Pays the coins for the renovation's time left and finishes it.</summary>
		[Function("obstacles__renovationSkip")]
		private JToken BuildingsRenovationSkip(JObject request)
		{
			BuildingState building = BuildingsOfBase(request, "ruin");
			if (building.ClearEnd <= 0)
			{
				return BuildingsRefusal("notStarted", building);
			}
			if (!Player.Pay(0, PlayerState.CoinsForTime(building.ClearEnd - Now)))
			{
				return BuildingsRefusal("notEnoughCoins", building);
			}
			building.ClearEnd = Math.Min(building.ClearEnd, Now);
			return BuildingsRenovated(building);
		}

		[Function("obstacles__renovationSkipPrice")]
		private JToken BuildingsRenovationSkipPrice(JObject request)
		{
			return BuildingsClearingPrice(BuildingsOfBase(request, "ruin"));
		}

		[Function("buildmode__upgrade")]
		private JToken BuildingsUpgrade(JObject request)
		{
			return BuildingsUpgradeBy(Player.Building(Int(request, "id")), false);
		}

		[Function("buildmode__upgradeForCoins")]
		private JToken BuildingsUpgradeForCoins(JObject request)
		{
			return BuildingsUpgradeBy(Player.Building(Int(request, "id")), true);
		}

		/// <summary>The coins that raise a storage by two levels at once: what both levels cost, in coins.</summary>
		[Function("buildmode__getDoubleUpgradePrice")]
		private JToken BuildingsDoubleUpgradePrice(JObject request)
		{
			BuildingState storage = BuildingsStorage(request);
			if (storage.Level + 2 > storage.Config.MaxLevel)
			{
				return BuildingsRefusal("maxLevel", storage);
			}
			return new JObject { { "uniqueID", storage.ID }, { "doubleUpgradePrice", BuildingsDoubleUpgradeCoins(storage) } };
		}

		[Function("buildmode__doubleUpgrade")]
		private JToken BuildingsDoubleUpgrade(JObject request)
		{
			BuildingState storage = BuildingsStorage(request);
			if (storage.Level + 2 > storage.Config.MaxLevel)
			{
				return BuildingsRefusal("maxLevel", storage);
			}
			if (!Player.Pay(0, BuildingsDoubleUpgradeCoins(storage)))
			{
				return BuildingsRefusal("notEnoughCoins", storage);
			}
			JObject reply = new JObject();
			storage.Level += 2;
			Player.AddPoints(reply, 2 * storage.Level);
			return Player.Totals(BuildingsUpgraded(reply, storage));
		}

		/// <summary>
		/// The player finishes a building whose work is done: it gives its experience (once), and a
		/// stable or trailer its performer.
		/// </summary>
		[Function("buildmode__finishConstruction")]
		private JToken BuildingsFinishConstruction(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			JObject reply = new JObject { { "uniqueID", building.ID } };
			if (!building.Constructed)
			{
				// A little leeway: the client's clock runs from its own start.
				if (building.ConstructionEnd > Now + 2)
				{
					JObject refused = BuildingsRefusal("notReady", building);
					refused["duration"] = building.ConstructionEnd - Now;
					return refused;
				}
				building.Constructed = true;
				building.ConstructionEnd = Math.Min(building.ConstructionEnd, Now);
				if (building.Placed)
				{
					Player.AddPoints(reply, building.Config.Exp);
				}
			}
			BuildingsAddInhabitant(reply, building);
			return Player.Totals(reply);
		}

		[Function("buildmode__getConstructionFinishPrice")]
		private JToken BuildingsConstructionFinishPrice(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			if (building.Constructed || building.ConstructionEnd <= Now)
			{
				return BuildingsRefusal("notUnderConstruction", building);
			}
			return new JObject { { "uniqueID", building.ID }, { "price", PlayerState.CoinsForTime(building.ConstructionEnd - Now) } };
		}

		/// <summary>Coins end the building work at once; the player then finishes the building.</summary>
		[Function("buildmode__finishConstructionForCoins")]
		private JToken BuildingsFinishConstructionForCoins(JObject request)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			if (building.Constructed || building.ConstructionEnd <= Now)
			{
				return BuildingsRefusal("notUnderConstruction", building);
			}
			if (!Player.Pay(0, PlayerState.CoinsForTime(building.ConstructionEnd - Now)))
			{
				return BuildingsRefusal("notEnoughCoins", building);
			}
			building.ConstructionEnd = Now;
			return Player.Totals(new JObject { { "uniqueID", building.ID }, { "duration", 0 } });
		}

		/// <summary>What one animal of an enclosure sells for: a quarter of the enclosure's price.</summary>
		[Function("shop__sellAnimalInfo")]
		private JToken BuildingsSellAnimalInfo(JObject request)
		{
			BuildingState stable = BuildingsAnimalStable(request);
			if (Player.AnimalCount(stable) <= 0)
			{
				return BuildingsRefusal("noAnimal", stable);
			}
			return new JObject { { "uniqueID", stable.ID }, { "price", BuildingsAnimalPrice(stable) } };
		}

		[Function("shop__sellAnimal")]
		private JToken BuildingsSellAnimal(JObject request)
		{
			BuildingState stable = BuildingsAnimalStable(request);
			int animals = Player.AnimalCount(stable);
			if (animals <= 0)
			{
				return BuildingsRefusal("noAnimal", stable);
			}
			int price = BuildingsAnimalPrice(stable);
			Player.StableAnimalCounts[stable.ID] = animals - 1;
			Player.Money += price;
			return Player.Totals(new JObject { { "uniqueID", stable.ID }, { "price", price }, { "animals", animals - 1 } });
		}

		/// <summary>
		/// A building as the client's BuildingManager.BuildingData takes it; seconds of building work
		/// left in "constructionTime"; a finished stable or trailer carries its performer, the circus
		/// the tent model of the player's level.
		/// </summary>
		private JObject BuildingsJson(BuildingState building)
		{
			BuildingConfig config = building.Config;
			JObject json = new JObject
			{
				{ "uniqueID", building.ID },
				{ "type", building.Type },
				{ "name", config.Name },
				{ "baseType", config.BaseType },
				{ "x", building.X },
				{ "y", building.Y },
				{ "rotation", building.Rotation },
				{ "level", building.Level },
				{ "modelLevel", config.BaseType == "circus" ? PlayerState.TentModels.Where(m => m.Key <= Player.Level).Max(m => m.Value) : Math.Min(3, building.Level) },
				{ "sizeX", config.SizeX },
				{ "sizeY", config.SizeY },
				{ "constructionTime", building.Constructed ? 0 : Math.Max(0, building.ConstructionEnd - Now) },
				{ "underConstruction", !building.Constructed },
				{ "isOutside", config.IsOutside }
			};
			BuildingsAddInhabitant(json, building);
			return json;
		}

		/// <summary>The performer of a finished stable or trailer, under "inhabitant".</summary>
		private void BuildingsAddInhabitant(JObject json, BuildingState building)
		{
			if (!building.Constructed || !PlayerState.IsShowBuildingType(building.Type))
			{
				return;
			}
			Inhabitant inhabitant = Player.GetInhabitant(building.ID, Now);
			json["inhabitant"] = Player.InhabitantJson(inhabitant, Now);
			json["modelLevel"] = PlayerState.BuildingModel(inhabitant);
		}

		/// <summary>
		/// The farm's state when it loads and while it runs: what the production area keeps
		/// ("productions", "animals", "booths", "trees", see PlayerState.ProductionFarmJson), the
		/// storages ("siloCapacity", "shelterCapacity"...), "upgrades" (the next upgrade of each
		/// building that has one, see BuildingsUpgradeJson), "decorations" (see
		/// BuildingsDecorationJson) and "obstacleEvents" [{"uniqueID", "duration"}] of the
		/// obstacles and ruins being cleared, "duration" the seconds left.
		/// </summary>
		private JObject BuildingsFarmState()
		{
			JObject reply = Player.ProductionFarmJson(Now);
			Player.StorageJson(reply, Now);
			reply["upgrades"] = new JArray(Player.Buildings.Select(BuildingsUpgradeJson).Where(u => u != null));
			reply["decorations"] = new JArray(Player.Buildings.Where(b => b.Config.BaseType == "decoration").Select(BuildingsDecorationJson));
			reply["obstacleEvents"] = new JArray(Player.Buildings
				.Where(b => (b.Config.BaseType == "obstacle" || b.Config.BaseType == "ruin") && b.ClearEnd > 0)
				.Select(b => new JObject { { "uniqueID", b.ID }, { "duration", Math.Max(0, b.ClearEnd - Now) } }));
			return reply;
		}

		/// <summary>
		/// A decoration's state: "duration" seconds until it yields again, "cycles" yields used of
		/// "cyclesMax", and whether it is "refillable".
		/// </summary>
		private JObject BuildingsDecorationJson(BuildingState building)
		{
			return new JObject
			{
				{ "uniqueID", building.ID },
				{ "duration", Math.Max(0, building.WorkEnd - Now) },
				{ "cycles", building.Cycles },
				{ "cyclesMax", building.Config.CyclesMax },
				{ "refillable", building.Config.Refillable }
			};
		}

		/// <summary>
		/// A decoration yields: each of its drops comes with its chance, with experience and
		/// confetti; then it rests for its cooldown. A used-up one yields no more (a refillable
		/// one until it is refilled).
		/// </summary>
		private JObject BuildingsWork(JObject request, bool refillable)
		{
			BuildingState building = Player.Building(Int(request, "uniqueID"));
			BuildingConfig config = building.Config;
			Require(config.BaseType == "decoration" && config.Refillable == refillable, "building " + building.ID + " is no " + (refillable ? "refillable " : string.Empty) + "decoration");
			if (building.Cycles >= config.CyclesMax)
			{
				return BuildingsRefusal("usedUp", building);
			}
			if (building.WorkEnd > Now + 1)
			{
				JObject refused = BuildingsRefusal("notReady", building);
				refused["duration"] = building.WorkEnd - Now;
				return refused;
			}
			JObject reply = new JObject();
			foreach (KeyValuePair<int, int> drop in config.DropChances)
			{
				if (Player.Dice.Next(100) < drop.Value)
				{
					Player.ChangeItem(reply, drop.Key, config.DropAmount);
				}
			}
			building.Cycles++;
			building.WorkEnd = Now + config.Cooldown;
			Player.AddPoints(reply, config.Exp);
			foreach (KeyValuePair<string, JToken> value in BuildingsDecorationJson(building))
			{
				reply[value.Key] = value.Value;
			}
			reply["confetti"] = config.Confetti;
			return Player.Totals(reply);
		}

		private bool BuildingsPurchasable(ExtensionState plot)
		{
			return !plot.Owned && Player.Extensions.Any(other => other.Owned && other.Touches(plot));
		}

		/// <summary>
		/// Buys a plot next to an owned one for its tools and money; what is missing refuses it
		/// with "notEnoughResources" and the coins that stand in for it, which forCoins pays.
		/// </summary>
		private JObject BuildingsBuyPlot(JObject request, bool forCoins)
		{
			int extensionID = Int(request, "extensionID");
			ExtensionState plot = Player.Extensions.FirstOrDefault(e => e.ID == extensionID);
			Require(plot != null, "no plot " + extensionID);
			if (!BuildingsPurchasable(plot))
			{
				JObject refused = Player.Warning(plot.Owned ? "alreadyOwned" : "notPurchasable");
				refused["extensionID"] = plot.ID;
				return refused;
			}
			JObject reply = new JObject { { "extensionID", plot.ID } };
			JObject missing = BuildingsPay(reply, Player.ExtensionMoney(), 0, Player.ExtensionItems(), forCoins);
			if (missing != null)
			{
				missing["extensionID"] = plot.ID;
				return missing;
			}
			plot.Owned = true;
			Player.AddPoints(reply, 5 * Player.Extensions.Count(e => e.Owned));
			return Player.Totals(reply);
		}

		/// <summary>
		/// Takes a price in money, coins and items. When something is missing the refusal is
		/// returned: "notEnoughResources" with "missingItems", "missingMoney" and the coins
		/// ("premiumCost") that stand in for them. forCoins pays those coins and uses what the
		/// player has; without the coins "notEnoughCoins". Null once paid.
		/// </summary>
		private JObject BuildingsPay(JObject reply, int money, int coins, IDictionary<int, int> items, bool forCoins)
		{
			Dictionary<int, int> missingItems = items.Where(i => Player.Amount(i.Key) < i.Value).ToDictionary(i => i.Key, i => i.Value - Player.Amount(i.Key));
			int missingMoney = Math.Max(0, money - Player.Money);
			int premium = PlayerState.CoinsFor(missingItems, missingMoney);
			if (premium > 0 && !forCoins)
			{
				JObject refused = Player.Warning("notEnoughResources");
				refused["missingItems"] = BuildingsItemsJson(missingItems);
				refused["missingMoney"] = missingMoney;
				refused["premiumCost"] = premium + coins;
				return refused;
			}
			if (!Player.Pay(money - missingMoney, coins + premium))
			{
				return Player.Warning("notEnoughCoins");
			}
			foreach (KeyValuePair<int, int> item in items)
			{
				int used = Math.Min(Player.Amount(item.Key), item.Value);
				if (used > 0)
				{
					Player.ChangeItem(reply, item.Key, -used);
				}
			}
			return null;
		}

		/// <summary>Starts clearing an obstacle or renovating a ruin, for its price; "duration" the seconds it takes.</summary>
		private JObject BuildingsStartClearing(JObject request, string baseType, bool forCoins)
		{
			BuildingState building = BuildingsOfBase(request, baseType);
			BuildingConfig config = building.Config;
			if (building.ClearEnd > 0)
			{
				return BuildingsRefusal("alreadyStarted", building);
			}
			if (Player.Level < config.Level)
			{
				return BuildingsRefusal("notEnoughLevel", building);
			}
			if (!Player.Extensions.Any(e => e.Contains(building.X, building.Y) && (e.Owned || BuildingsPurchasable(e))))
			{
				return BuildingsRefusal("notReachable", building);
			}
			JObject reply = new JObject { { "uniqueID", building.ID } };
			JObject missing = BuildingsPay(reply, config.ClearMoney, config.ClearCoins, config.ClearItems, forCoins);
			if (missing != null)
			{
				missing["uniqueID"] = building.ID;
				return missing;
			}
			building.ClearEnd = Now + config.ClearTime;
			reply["duration"] = config.ClearTime;
			return Player.Totals(reply);
		}

		/// <summary>Why an obstacle or ruin cannot be finished yet; null when it can.</summary>
		private string BuildingsClearingRefusal(BuildingState building)
		{
			if (building.ClearEnd <= 0)
			{
				return "notStarted";
			}
			return building.ClearEnd > Now + 1 ? "notReady" : null;
		}

		private JObject BuildingsClearingPrice(BuildingState building)
		{
			if (building.ClearEnd <= Now)
			{
				return BuildingsRefusal(building.ClearEnd <= 0 ? "notStarted" : "alreadyDone", building);
			}
			return new JObject { { "uniqueID", building.ID }, { "price", PlayerState.CoinsForTime(building.ClearEnd - Now) } };
		}

		/// <summary>The renovated ruin becomes its building, on the same spot, under "building".</summary>
		private JObject BuildingsRenovated(BuildingState ruin)
		{
			BuildingConfig config = ruin.Config;
			JObject reply = new JObject { { "uniqueID", ruin.ID } };
			ruin.Type = config.NewType;
			ruin.ClearEnd = 0;
			ruin.Constructed = true;
			ruin.ConstructionEnd = 0;
			Player.AddPoints(reply, config.Exp);
			reply["newType"] = ruin.Type;
			reply["building"] = BuildingsJson(ruin);
			return Player.Totals(reply);
		}

		/// <summary>
		/// The next upgrade of a building, as the client's UpgradeManager.Upgrade takes it: money,
		/// coins, tools, and for a storage its capacity afterwards; null at the building's last level.
		/// </summary>
		private JObject BuildingsUpgradeJson(BuildingState building)
		{
			BuildingConfig config = building.Config;
			if (config == null || building.Level >= config.MaxLevel)
			{
				return null;
			}
			JObject upgrade = new JObject
			{
				{ "uniqueID", building.ID },
				{ "money", config.UpgradeMoney(building.Level + 1) },
				{ "coins", 0 },
				{ "items", BuildingsItemsJson(config.UpgradeItems(building.Level + 1)) },
				{ "overflowCoins", 0 }
			};
			if (config.BaseType == "storage")
			{
				upgrade["newCapacity"] = PlayerState.StorageCapacity(building.Type == 2, building.Level + 1);
			}
			return upgrade;
		}

		private JObject BuildingsUpgradeBy(BuildingState building, bool forCoins)
		{
			JObject next = BuildingsUpgradeJson(building);
			if (next == null)
			{
				return BuildingsRefusal("maxLevel", building);
			}
			if (!building.Constructed)
			{
				return BuildingsRefusal("underConstruction", building);
			}
			BuildingConfig config = building.Config;
			JObject reply = new JObject();
			JObject missing = BuildingsPay(reply, config.UpgradeMoney(building.Level + 1), 0, config.UpgradeItems(building.Level + 1), forCoins);
			if (missing != null)
			{
				missing["uniqueID"] = building.ID;
				return missing;
			}
			building.Level++;
			Player.AddPoints(reply, 2 * building.Level);
			return Player.Totals(BuildingsUpgraded(reply, building));
		}

		/// <summary>
		/// An upgrade's reply: the building's new level ("buildingLevel"; "level" is the player's),
		/// a storage's capacity (the silo's with a running boost) and the next upgrade if there is one.
		/// </summary>
		private JObject BuildingsUpgraded(JObject reply, BuildingState building)
		{
			reply["uniqueID"] = building.ID;
			reply["buildingLevel"] = building.Level;
			reply["modelLevel"] = Math.Min(3, building.Level);
			if (building.Config.BaseType == "storage")
			{
				reply["newCapacity"] = building.Type == 2 ? Player.SiloCapacity(Now) : Player.ShelterCapacity;
			}
			JObject next = BuildingsUpgradeJson(building);
			if (next != null)
			{
				reply["nextUpgrade"] = next;
			}
			return reply;
		}

		private int BuildingsDoubleUpgradeCoins(BuildingState storage)
		{
			BuildingConfig config = storage.Config;
			Dictionary<int, int> items = new Dictionary<int, int>();
			int money = 0;
			for (int level = storage.Level + 1; level <= storage.Level + 2; level++)
			{
				money += config.UpgradeMoney(level);
				foreach (KeyValuePair<int, int> item in config.UpgradeItems(level))
				{
					items[item.Key] = (items.ContainsKey(item.Key) ? items[item.Key] : 0) + item.Value;
				}
			}
			return PlayerState.CoinsFor(items, money);
		}

		private BuildingState BuildingsStorage(JObject request)
		{
			return BuildingsOfBase(request, "storage", "id");
		}

		/// <summary>The building named by the request, which must be of the base type.</summary>
		private BuildingState BuildingsOfBase(JObject request, string baseType, string key = "uniqueID")
		{
			BuildingState building = Player.Building(Int(request, key));
			Require(building.Config.BaseType == baseType, "building " + building.ID + " is no " + baseType);
			return building;
		}

		/// <summary>An enclosure whose animals give products (PlayerState.StableAnimalKinds).</summary>
		private BuildingState BuildingsAnimalStable(JObject request)
		{
			BuildingState stable = Player.Building(Int(request, "uniqueID"));
			Require(PlayerState.StableAnimalKinds.ContainsKey(stable.Type), "building " + stable.ID + " keeps no animals for sale");
			return stable;
		}

		private int BuildingsAnimalPrice(BuildingState stable)
		{
			return stable.Config.Money / 4;
		}

		/// <summary>A refusal that names the building.</summary>
		private JObject BuildingsRefusal(string code, BuildingState building)
		{
			JObject refused = Player.Warning(code);
			refused["uniqueID"] = building.ID;
			return refused;
		}

		/// <summary>What a type makes: a field's crops, a tree's fruit, a building's recipes.</summary>
		private static List<int> BuildingsProducts(BuildingConfig config)
		{
			List<int> products = PlayerState.Recipes.Where(r => r.BuildingType == config.Type).Select(r => r.ItemID).Distinct().ToList();
			TreeConfig tree = PlayerState.FindTreeType(config.Type);
			if (tree != null)
			{
				products.Add(tree.ItemID);
			}
			return products;
		}

		/// <summary>A building type as a shop entry, with how many the player has and may have.</summary>
		private JObject BuildingsShopEntry(BuildingConfig config)
		{
			int count = Player.Buildings.Count(b => b.Type == config.Type);
			int? maxCount = config.MaxCountAt(Player.Level);
			JObject entry = new JObject
			{
				{ "id", "b_" + config.Type },
				{ "name", config.Name },
				{ "categoryID", config.Category },
				{ "buildingID", config.Type },
				{ "description", config.Name + "_desc" },
				{ "requiredLevel", config.Level },
				{ "requiredBuilding", 0 },
				{ "costMoney", config.Money },
				{ "costCoins", config.Coins },
				{ "costItems", new JArray() },
				{ "currentCount", count },
				{ "purchaseableInShop", config.InShop },
				{ "eventID", 0 },
				{ "shopHighlight", config.Coins > 0 ? 1 : 0 }
			};
			if (maxCount.HasValue)
			{
				entry["maxCount"] = maxCount.Value;
				// The level that allows one more; 0 when no level does.
				entry["nextLevel"] = config.MaxCountPerLevel > 0 && Player.Level < PlayerState.LevelThresholds.Length ? Player.Level + 1 : 0;
			}
			if (config.BaseType == "decoration")
			{
				entry["cycles"] = config.CyclesMax;
			}
			return entry;
		}

		/// <summary>The building type of a shop id ("b_" and the type); an unknown one answers badValue.</summary>
		private static BuildingConfig BuildingsShopType(string id)
		{
			int type;
			BuildingConfig config = id.StartsWith("b_", StringComparison.Ordinal) && int.TryParse(id.Substring(2), out type) ? PlayerState.BuildingType(type) : null;
			Require(config != null, "no shop entry " + id);
			return config;
		}

		/// <summary>The tool a shop id (its item id) names; null for a building's id.</summary>
		private static ItemConfig BuildingsShopTool(string id)
		{
			int itemID;
			return int.TryParse(id, out itemID) ? PlayerState.Items.FirstOrDefault(i => i.ID == itemID && i.Category == "tool") : null;
		}

		/// <summary>A tool costs a coin per ten money of its value.</summary>
		private static int BuildingsToolPrice(ItemConfig tool)
		{
			return Math.Max(1, (int)Math.Ceiling(tool.Value / 10f));
		}

		private static JArray BuildingsItemsJson(IEnumerable<KeyValuePair<int, int>> items)
		{
			return new JArray(items.Select(i => new JObject { { "item", i.Key }, { "amount", i.Value } }));
		}
	}
}
