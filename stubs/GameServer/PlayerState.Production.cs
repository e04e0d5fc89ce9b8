// Stand-in for the game's server: the player's productions (on fields, in production buildings,
// booths and stables), the booths' stock and capacity, the animals in the stables, the fruit trees
// and the silo boost, with the capacities of the silo and the shelter.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	/// <summary>One production: a recipe running in a building from Start until End (Unix seconds).</summary>
	public class ProductionState
	{
		public int ID;
		public int BuildingID;
		public int RecipeID;
		public int ItemID;
		public double Start;
		public double End;
	}

	/// <summary>A booth: what it holds of each item and how often its capacity was raised.</summary>
	public class BoothState
	{
		public int Upgrades;
		public readonly Dictionary<int, int> Inventory = new Dictionary<int, int>();

		/// <summary>How much of each item the booth holds.</summary>
		public int Capacity
		{
			get { return PlayerState.BoothBaseCapacity + PlayerState.BoothCapacityStep * Upgrades; }
		}

		public int Amount(int itemID)
		{
			int amount;
			return Inventory.TryGetValue(itemID, out amount) ? amount : 0;
		}
	}

	/// <summary>A fruit tree: ripe at End; it bears CyclesRemaining more times.</summary>
	public class TreeState
	{
		public double Start;
		public double End;
		public int CyclesRemaining;
	}

	public partial class PlayerState
	{
		public readonly List<ProductionState> Productions = new List<ProductionState>();
		public readonly Dictionary<int, BoothState> Booths = new Dictionary<int, BoothState>();
		public readonly Dictionary<int, TreeState> TreeStates = new Dictionary<int, TreeState>();

		/// <summary>Animals per stable (building id); a stable not listed has the one it came with.</summary>
		public readonly Dictionary<int, int> StableAnimalCounts = new Dictionary<int, int>();

		/// <summary>When the silo boost ends (Unix seconds); before then the silo holds more.</summary>
		public double SiloBoostEnd;

		private int lastProductionID;

		public int NextProductionID()
		{
			return ++lastProductionID;
		}

		/// <summary>The client class a building has ("field", "production", "booth", "stable"...).</summary>
		public static string BaseTypeOf(BuildingState building)
		{
			BuildingConfig config = BuildingType(building.Type);
			return config != null ? config.BaseType : null;
		}

		public List<ProductionState> ProductionsOf(int buildingID)
		{
			return Productions.Where(p => p.BuildingID == buildingID).OrderBy(p => p.ID).ToList();
		}

		/// <summary>The animals living in a stable; only stables of an animal kind have any.</summary>
		public int AnimalCount(BuildingState building)
		{
			if (!StableAnimalKinds.ContainsKey(building.Type))
			{
				return 0;
			}
			int amount;
			return StableAnimalCounts.TryGetValue(building.ID, out amount) ? amount : 1;
		}

		/// <summary>
		/// How many productions a building runs at once: four on a field, one per animal in a stable,
		/// else the building's level.
		/// </summary>
		public int ProductionSlots(BuildingState building)
		{
			switch (BaseTypeOf(building))
			{
				case "field":
					return 4;
				case "stable":
					return AnimalCount(building);
				default:
					return building.Level;
			}
		}

		public BoothState BoothOf(int buildingID)
		{
			BoothState booth;
			if (!Booths.TryGetValue(buildingID, out booth))
			{
				booth = new BoothState();
				Booths[buildingID] = booth;
			}
			return booth;
		}

		/// <summary>A tree's state; a tree not seen before starts to ripen now.</summary>
		public TreeState TreeOf(BuildingState building, double now)
		{
			TreeState tree;
			if (!TreeStates.TryGetValue(building.ID, out tree))
			{
				TreeConfig config = FindTreeType(building.Type);
				tree = new TreeState { Start = now, End = now + config.Growth, CyclesRemaining = config.Cycles };
				TreeStates[building.ID] = tree;
			}
			return tree;
		}

		/// <summary>The money, items and coins the next capacity upgrade of a booth costs; null when none is left.</summary>
		public static JObject BoothUpgradeCost(BoothState booth, out int money, out Dictionary<int, int> items)
		{
			int step = booth.Upgrades + 1;
			money = 100 * step;
			items = new Dictionary<int, int> { { 20, step }, { 21, step } };
			if (booth.Upgrades >= BoothMaxUpgrades)
			{
				return null;
			}
			return new JObject
			{
				{ "money", money },
				{ "coins", 0 },
				{ "items", new JArray(items.Select(i => new JObject { { "itemID", i.Key }, { "amount", i.Value } })) }
			};
		}

		private int StorageLevel(int type)
		{
			BuildingState storage = Buildings.FirstOrDefault(b => b.Type == type);
			return storage != null ? storage.Level : 1;
		}

		/// <summary>What the silo holds without a boost, by the level of the depot (type 2).</summary>
		public int SiloBaseCapacity
		{
			get { return StorageCapacity(true, StorageLevel(2)); }
		}

		/// <summary>What the shelter holds, by the level of the tool shed (type 3).</summary>
		public int ShelterCapacity
		{
			get { return StorageCapacity(false, StorageLevel(3)); }
		}

		/// <summary>How much more a boosted silo holds: half its base capacity.</summary>
		public int SiloBoostAmount
		{
			get { return SiloBaseCapacity / 2; }
		}

		public double SiloBoostLeft(double now)
		{
			return Math.Max(0, SiloBoostEnd - now);
		}

		public int SiloCapacity(double now)
		{
			return SiloBaseCapacity + (SiloBoostLeft(now) > 0 ? SiloBoostAmount : 0);
		}

		/// <summary>All the silo (or shelter) holds.</summary>
		public int StoredAmount(bool silo)
		{
			return Stock.Where(s => FindItem(s.Key) != null && FindItem(s.Key).IsSilo == silo).Sum(s => s.Value);
		}

		/// <summary>The storages' capacities and the boost, as user__getSilo and the booster replies give them.</summary>
		public JObject StorageJson(JObject reply, double now)
		{
			reply["siloCapacity"] = SiloCapacity(now);
			reply["siloBaseCapacity"] = SiloBaseCapacity;
			reply["shelterCapacity"] = ShelterCapacity;
			reply["boostAmount"] = SiloBoostAmount;
			reply["boostTimeLeft"] = (int)Math.Ceiling(SiloBoostLeft(now));
			return reply;
		}

		/// <summary>
		/// A production as the client's ProductionManager.Production takes it: seconds left in
		/// "duration" (0 once finished) and seconds since it started in "started".
		/// </summary>
		public static JObject ProductionJson(ProductionState production, double now)
		{
			return new JObject
			{
				{ "id", production.ID },
				{ "uniqueID", production.BuildingID },
				{ "itemID", production.ItemID },
				{ "recipeID", production.RecipeID },
				{ "duration", Math.Max(0, production.End - now) },
				{ "started", Math.Max(0, now - production.Start) }
			};
		}

		public JArray ProductionsJson(int buildingID, double now)
		{
			return new JArray(ProductionsOf(buildingID).Select(p => ProductionJson(p, now)));
		}

		public JArray BoothInventoryJson(int buildingID)
		{
			return new JArray(BoothOf(buildingID).Inventory.Where(i => i.Value > 0).Select(i => new JObject { { "itemID", i.Key }, { "amount", i.Value } }));
		}

		/// <summary>A booth's capacity, stock and next upgrade.</summary>
		public JObject BoothJson(int buildingID)
		{
			BoothState booth = BoothOf(buildingID);
			int money;
			Dictionary<int, int> items;
			JObject json = new JObject
			{
				{ "uniqueID", buildingID },
				{ "capacity", booth.Capacity },
				{ "inventory", BoothInventoryJson(buildingID) }
			};
			JObject upgrade = BoothUpgradeCost(booth, out money, out items);
			if (upgrade != null)
			{
				json["upgrade"] = upgrade;
			}
			return json;
		}

		public JObject TreeJson(BuildingState building, double now)
		{
			TreeState tree = TreeOf(building, now);
			return new JObject
			{
				{ "uniqueID", building.ID },
				{ "duration", Math.Max(0, tree.End - now) },
				{ "started", Math.Max(0, now - tree.Start) },
				{ "cyclesRemaining", tree.CyclesRemaining }
			};
		}

		/// <summary>
		/// Everything of this area the farm shows when it loads: "productions" of all buildings,
		/// "animals" [{"id" (animal kind), "uniqueID", "amount"}], "booths" (see BoothJson) and
		/// "trees" (see TreeJson). The client applies it with NetworkCallbacks.ProductionSetFarmState.
		/// </summary>
		public JObject ProductionFarmJson(double now)
		{
			JArray animals = new JArray();
			JArray booths = new JArray();
			JArray trees = new JArray();
			foreach (BuildingState building in Buildings)
			{
				int kind;
				if (StableAnimalKinds.TryGetValue(building.Type, out kind) && AnimalCount(building) > 0)
				{
					animals.Add(new JObject { { "id", kind }, { "uniqueID", building.ID }, { "amount", AnimalCount(building) } });
				}
				if (BaseTypeOf(building) == "booth")
				{
					booths.Add(BoothJson(building.ID));
				}
				if (FindTreeType(building.Type) != null)
				{
					trees.Add(TreeJson(building, now));
				}
			}
			return new JObject
			{
				{ "productions", new JArray(Productions.Where(p => Buildings.Any(b => b.ID == p.BuildingID)).OrderBy(p => p.ID).Select(p => ProductionJson(p, now))) },
				{ "animals", animals },
				{ "booths", booths },
				{ "trees", trees }
			};
		}
	}
}
