// Stand-in for the game's server: the catalogue of items it hands out (user__getItemConf), the
// recipes of the production buildings (production__getRecipes), the fruit trees, the storage
// capacities and the silo boosters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	/// <summary>
	/// An item. Category is what the client sorts by: "crop" (grown on fields), "fruit" (from
	/// trees), "product" (made in buildings and booths), "animal" (from animals),
	/// "equipment" and "tool"; tools go to the shelter, all others to the silo.
	/// </summary>
	public class ItemConfig
	{
		public int ID;
		public string Name;
		public string Category;
		public int Level;
		public float Value;
		public int HarvestExp;
		/// <summary>How a quest asks for it: "harvest", "produce", "collect" or "purchase".</summary>
		public string QuestType;
		/// <summary>The event the item belongs to; 0 for none.</summary>
		public int EventID;

		public bool IsSilo
		{
			get { return Category != "tool"; }
		}
	}

	/// <summary>
	/// A recipe: BuildingType makes Amount of ItemID from the ingredients in Duration seconds.
	/// AnimalID is set for what animals give in their stable.
	/// </summary>
	public class RecipeConfig
	{
		public int ID;
		public int ItemID;
		public int Amount = 1;
		public Dictionary<int, int> Ingredients = new Dictionary<int, int>();
		public int Duration;
		public int BuildingType;
		public int AnimalID;
		public int Level = 1;
	}

	/// <summary>A fruit tree type: what it bears, how long it ripens and how often it bears.</summary>
	public class TreeConfig
	{
		public int BuildingType;
		public int ItemID;
		public int Growth;
		public int Cycles;
		public int Yield;
	}

	/// <summary>A silo booster: the silo holds BoostAmount more for Duration seconds.</summary>
	public class SiloBoosterConfig
	{
		public int ID;
		public string Type;
		public int Price;
		public int Duration;
	}

	public partial class PlayerState
	{
		/// <summary>Building type of the fields, as the client looks them up.</summary>
		public const int FieldType = 22;

		// The catalogues are made on first use: the building types (PlayerState.Buildings.cs) read
		// them while they are made, and the static fields of a class kept in several files start in
		// no set order.

		/// <summary>The items the game knows.</summary>
		public static List<ItemConfig> Items
		{
			get { return itemsMade ?? (itemsMade = CreateItems()); }
		}

		private static List<ItemConfig> itemsMade;

		private static List<ItemConfig> CreateItems()
		{
			return new List<ItemConfig>
			{
				new ItemConfig { ID = 1, Name = "wheat", Category = "crop", Level = 1, Value = 2f, HarvestExp = 1, QuestType = "harvest" },
				new ItemConfig { ID = 2, Name = "corn", Category = "crop", Level = 1, Value = 3f, HarvestExp = 1, QuestType = "harvest" },
				new ItemConfig { ID = 3, Name = "carrot", Category = "crop", Level = 2, Value = 4f, HarvestExp = 2, QuestType = "harvest" },
				new ItemConfig { ID = 4, Name = "popcorn", Category = "product", Level = 1, Value = 10f, HarvestExp = 3, QuestType = "produce" },
				new ItemConfig { ID = 5, Name = "bread", Category = "product", Level = 2, Value = 12f, HarvestExp = 4, QuestType = "produce" },
				new ItemConfig { ID = 6, Name = "ostrich_egg", Category = "animal", Level = 2, Value = 15f, HarvestExp = 4, QuestType = "collect" },
				new ItemConfig { ID = 7, Name = "milk", Category = "animal", Level = 3, Value = 8f, HarvestExp = 3, QuestType = "purchase" },
				new ItemConfig { ID = 8, Name = "pumpkin", Category = "crop", Level = 3, Value = 6f, HarvestExp = 3, QuestType = "harvest" },
				new ItemConfig { ID = 10, Name = "cherry", Category = "fruit", Level = 1, Value = 5f, HarvestExp = 2, QuestType = "harvest" },
				new ItemConfig { ID = 12, Name = "apple", Category = "fruit", Level = 2, Value = 5f, HarvestExp = 2, QuestType = "harvest" },
				new ItemConfig { ID = 13, Name = "lemon", Category = "fruit", Level = 3, Value = 6f, HarvestExp = 2, QuestType = "harvest" },
				new ItemConfig { ID = 14, Name = "orange", Category = "fruit", Level = 4, Value = 6f, HarvestExp = 3, QuestType = "harvest" },
				new ItemConfig { ID = 16, Name = "lemonade", Category = "product", Level = 3, Value = 18f, HarvestExp = 5, QuestType = "produce" },
				new ItemConfig { ID = 20, Name = "nail", Category = "tool", Level = 1, Value = 20f, HarvestExp = 0, QuestType = "purchase" },
				new ItemConfig { ID = 21, Name = "plank", Category = "tool", Level = 1, Value = 20f, HarvestExp = 0, QuestType = "purchase" },
				new ItemConfig { ID = 22, Name = "screw", Category = "tool", Level = 2, Value = 25f, HarvestExp = 0, QuestType = "purchase" },
				new ItemConfig { ID = 25, Name = "egg", Category = "animal", Level = 2, Value = 6f, HarvestExp = 2, QuestType = "produce" },
				new ItemConfig { ID = 30, Name = "juggling_balls", Category = "equipment", Level = 2, Value = 30f, HarvestExp = 0, QuestType = "purchase" },
				new ItemConfig { ID = 31, Name = "clown_nose", Category = "equipment", Level = 3, Value = 30f, HarvestExp = 0, QuestType = "purchase" }
			};
		}

		/// <summary>
		/// The recipes. A field's recipe has the id of its crop and takes one of it as seed; 23 is
		/// the bakery, 24 the henhouse, 26 the snack booth and 44 the ostrich enclosure, whose
		/// ostriches (animal 13, after the twelve performing animals) lay when fed.
		/// </summary>
		public static List<RecipeConfig> Recipes
		{
			get { return recipesMade ?? (recipesMade = CreateRecipes()); }
		}

		private static List<RecipeConfig> recipesMade;

		private static List<RecipeConfig> CreateRecipes()
		{
			return new List<RecipeConfig>
			{
				new RecipeConfig { ID = 1, ItemID = 1, Amount = 2, Ingredients = { { 1, 1 } }, Duration = 60, BuildingType = FieldType, Level = 1 },
				new RecipeConfig { ID = 2, ItemID = 2, Amount = 2, Ingredients = { { 2, 1 } }, Duration = 120, BuildingType = FieldType, Level = 1 },
				new RecipeConfig { ID = 3, ItemID = 3, Amount = 2, Ingredients = { { 3, 1 } }, Duration = 300, BuildingType = FieldType, Level = 2 },
				new RecipeConfig { ID = 8, ItemID = 8, Amount = 2, Ingredients = { { 8, 1 } }, Duration = 600, BuildingType = FieldType, Level = 3 },
				new RecipeConfig { ID = 101, ItemID = 5, Amount = 1, Ingredients = { { 1, 3 } }, Duration = 300, BuildingType = 23, Level = 2 },
				new RecipeConfig { ID = 102, ItemID = 25, Amount = 1, Ingredients = { { 1, 2 } }, Duration = 180, BuildingType = 24, Level = 2 },
				new RecipeConfig { ID = 103, ItemID = 4, Amount = 5, Ingredients = { { 2, 2 } }, Duration = 120, BuildingType = 26, Level = 1 },
				new RecipeConfig { ID = 104, ItemID = 16, Amount = 5, Ingredients = { { 13, 2 } }, Duration = 180, BuildingType = 26, Level = 3 },
				new RecipeConfig { ID = 105, ItemID = 6, Amount = 1, Ingredients = { { 2, 3 } }, Duration = 600, BuildingType = 44, AnimalID = 13, Level = 2 }
			};
		}

		/// <summary>The fruit trees, by the building types the client names (BuildingType.Tree...).</summary>
		public static List<TreeConfig> TreeTypes
		{
			get { return treeTypesMade ?? (treeTypesMade = CreateTreeTypes()); }
		}

		private static List<TreeConfig> treeTypesMade;

		private static List<TreeConfig> CreateTreeTypes()
		{
			return new List<TreeConfig>
			{
				new TreeConfig { BuildingType = 45, ItemID = 10, Growth = 1800, Cycles = 10, Yield = 3 },
				new TreeConfig { BuildingType = 46, ItemID = 12, Growth = 3600, Cycles = 10, Yield = 3 },
				new TreeConfig { BuildingType = 47, ItemID = 13, Growth = 5400, Cycles = 10, Yield = 2 },
				new TreeConfig { BuildingType = 48, ItemID = 14, Growth = 7200, Cycles = 10, Yield = 2 }
			};
		}

		/// <summary>The animal that lives in a stable type and gives its products there.</summary>
		public static Dictionary<int, int> StableAnimalKinds
		{
			get { return stableAnimalKindsMade ?? (stableAnimalKindsMade = new Dictionary<int, int> { { 44, 13 } }); }
		}

		private static Dictionary<int, int> stableAnimalKindsMade;

		/// <summary>Coins a booster costs per day at the full price.</summary>
		public const int SiloBoosterDailyPrice = 10;

		/// <summary>The silo boosters; longer ones are cheaper per day.</summary>
		public static List<SiloBoosterConfig> SiloBoosters
		{
			get { return siloBoostersMade ?? (siloBoostersMade = CreateSiloBoosters()); }
		}

		private static List<SiloBoosterConfig> siloBoostersMade;

		private static List<SiloBoosterConfig> CreateSiloBoosters()
		{
			return new List<SiloBoosterConfig>
			{
				new SiloBoosterConfig { ID = 1, Type = "small", Price = 10, Duration = 86400 },
				new SiloBoosterConfig { ID = 2, Type = "medium", Price = 25, Duration = 3 * 86400 },
				new SiloBoosterConfig { ID = 3, Type = "big", Price = 50, Duration = 7 * 86400 }
			};
		}

		/// <summary>Percent a booster saves against buying its days at the daily price.</summary>
		public static int SiloBoosterDiscount(SiloBoosterConfig booster)
		{
			double full = SiloBoosterDailyPrice * booster.Duration / 86400.0;
			return (int)Math.Round(100 * (1 - booster.Price / full));
		}

		/// <summary>
		/// What a storage holds at a level: the silo (depot, type 2) 50 and 25 more per level, the
		/// shelter for tools (type 3) 20 and 10 more per level.
		/// </summary>
		public static int StorageCapacity(bool silo, int level)
		{
			return silo ? 50 + 25 * (level - 1) : 20 + 10 * (level - 1);
		}

		/// <summary>A booth holds this much of each item at first, and more with each upgrade.</summary>
		public const int BoothBaseCapacity = 10;
		public const int BoothCapacityStep = 5;
		public const int BoothMaxUpgrades = 5;

		public static ItemConfig FindItem(int id)
		{
			return Items.FirstOrDefault(i => i.ID == id);
		}

		public static RecipeConfig FindRecipe(int id)
		{
			return Recipes.FirstOrDefault(r => r.ID == id);
		}

		public static TreeConfig FindTreeType(int buildingType)
		{
			return TreeTypes.FirstOrDefault(t => t.BuildingType == buildingType);
		}

		/// <summary>
		/// Coins that stand in for missing items and money: each missing unit costs a fifth of the
		/// item's value (at least one coin), and every 100 money one coin, rounded up.
		/// </summary>
		public static int CoinsFor(IDictionary<int, int> missingItems, int missingMoney)
		{
			int coins = 0;
			foreach (KeyValuePair<int, int> missing in missingItems)
			{
				ItemConfig item = FindItem(missing.Key);
				coins += missing.Value * Math.Max(1, (int)Math.Ceiling(item.Value / 5f));
			}
			coins += (int)Math.Ceiling(Math.Max(0, missingMoney) / 100.0);
			return coins;
		}

		/// <summary>Coins to finish a timer at once: one per started five minutes left.</summary>
		public static int CoinsForTime(double seconds)
		{
			return seconds <= 0 ? 0 : Math.Max(1, (int)Math.Ceiling(seconds / 300.0));
		}
	}
}
