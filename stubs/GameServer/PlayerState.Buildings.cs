// Stand-in for the game's server: the building types it knows, the land plots and the player's
// buildings on the farm, with what each of them holds (level, construction, decoration and
// obstacle timers). Productions, booths, trees and the stables' animals are kept in
// PlayerState.Production.cs, the performers of stables and trailers in PlayerState.Show.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	/// <summary>A building type: its class on the client (BaseType), size, price and level.</summary>
	public class BuildingConfig
	{
		/// <summary>The client's shop tabs (ShopManager.ShopTab): where a type is sold.</summary>
		public const int ShopFields = 0, ShopTrees = 1, ShopBuildings = 2, ShopArtists = 5, ShopBooth = 6, ShopDecoration = 7, ShopAnimals = 8, ShopNothing = 9;

		public int Type;
		public string Name;
		public string BaseType;
		public int SizeX = 2;
		public int SizeY = 2;

		/// <summary>The player level the type needs.</summary>
		public int Level = 1;
		public int Money;
		public int Coins;

		/// <summary>The shop tab the type is sold in; ShopNothing: not sold.</summary>
		public int Category = ShopNothing;

		/// <summary>Seconds of building work after the purchase; 0 stands at once.</summary>
		public int ConstructionTime;

		/// <summary>Experience for a new building, given when it stands.</summary>
		public int Exp;
		public int MaxLevel = 1;

		/// <summary>Stands at a fixed spot of its own, off the grid (booths).</summary>
		public bool IsOutside;

		/// <summary>How many the player may own at level 1, and how many more each level allows; 0: no limit.</summary>
		public int MaxCount;
		public int MaxCountPerLevel;

		/// <summary>Stables and trailers: the visitors their performer draws to the circus.</summary>
		public int VisitorGain;

		/// <summary>Obstacles and ruins: the work's price and seconds, and for a ruin the type it becomes.</summary>
		public int ClearMoney;
		public int ClearCoins;
		public Dictionary<int, int> ClearItems = new Dictionary<int, int>();
		public int ClearTime;
		public int NewType;

		/// <summary>Obstacles: what clearing one yields.</summary>
		public Dictionary<int, int> ClearReward = new Dictionary<int, int>();

		/// <summary>Decorations: seconds between two yields, the yields before the decoration is used up.</summary>
		public int Cooldown;
		public int CyclesMax;
		public bool Refillable;
		public int RefillMoney;
		public int Confetti;
		public int DropAmount = 1;

		/// <summary>Decorations: item id and chance in percent of each yield.</summary>
		public Dictionary<int, int> DropChances = new Dictionary<int, int>();

		public bool InShop
		{
			get { return Category != ShopNothing; }
		}

		/// <summary>The most the player may own at a level; null when there is no limit.</summary>
		public int? MaxCountAt(int level)
		{
			return MaxCount > 0 ? MaxCount + MaxCountPerLevel * (level - 1) : (int?)null;
		}

		/// <summary>Money for the upgrade to a level: the higher, the dearer.</summary>
		public int UpgradeMoney(int toLevel)
		{
			return Math.Max(Money, 100) * (toLevel - 1);
		}

		/// <summary>Tools for the upgrade to a level: nails and planks, and screws from level 3 on.</summary>
		public Dictionary<int, int> UpgradeItems(int toLevel)
		{
			Dictionary<int, int> items = new Dictionary<int, int> { { 20, toLevel - 1 }, { 21, toLevel - 1 } };
			if (toLevel >= 3)
			{
				items[22] = toLevel - 2;
			}
			return items;
		}
	}

	/// <summary>One land plot; Owned plots carry the park.</summary>
	public class ExtensionState
	{
		public int ID;
		public int X;
		public int Y;
		public int SizeX;
		public int SizeY;
		public bool Owned;
		public int RuinIndex;

		public bool Touches(ExtensionState other)
		{
			bool sideX = (other.X + other.SizeX == X || X + SizeX == other.X) && other.Y < Y + SizeY && other.Y + other.SizeY > Y;
			bool sideY = (other.Y + other.SizeY == Y || Y + SizeY == other.Y) && other.X < X + SizeX && other.X + other.SizeX > X;
			return sideX || sideY;
		}

		public bool Contains(int x, int y)
		{
			return x >= X && x < X + SizeX && y >= Y && y < Y + SizeY;
		}
	}

	/// <summary>One building the player has.</summary>
	public class BuildingState
	{
		public int ID;
		public int Type;
		public int X;
		public int Y;
		public int Rotation;
		public int Level = 1;

		/// <summary>When the building work ends; Constructed once the player has finished it.</summary>
		public double ConstructionEnd;
		public bool Constructed = true;

		/// <summary>False for a building just bought that has no spot on the farm yet.</summary>
		public bool Placed = true;

		/// <summary>What was paid for it, given back when it never got a spot.</summary>
		public int PaidMoney;
		public int PaidCoins;

		/// <summary>Decorations: when the running cooldown ends, and the yields used up.</summary>
		public double WorkEnd;
		public int Cycles;

		/// <summary>Obstacles and ruins: when the clearing or renovation ends; 0 while not started.</summary>
		public double ClearEnd;

		public BuildingConfig Config
		{
			get { return PlayerState.BuildingType(Type); }
		}
	}

	public partial class PlayerState
	{
		/// <summary>
		/// The building types. Type 1 is the main building; 2 and 3 the two storages (depot and
		/// tool shed, as the client's Constants name them); 4-11 decorations; 12-21, 31 and 32 the
		/// performers' stables and 33-40 and 114 the artists' trailers, as the client's show code
		/// numbers them; 22 the fields, 23 and 24 production buildings, 26 a booth and 44 the
		/// ostrich enclosure, as the recipes name them (PlayerState.Items.cs); 28-30 obstacles and
		/// 41, 42 ruins; 45-48 the trees; 50-54 the single buildings the scene holds.
		/// </summary>
		public static readonly List<BuildingConfig> BuildingTypes = CreateBuildingTypes();

		private static List<BuildingConfig> CreateBuildingTypes()
		{
			List<BuildingConfig> types = new List<BuildingConfig>
			{
				new BuildingConfig { Type = 1, Name = "main", BaseType = "main", SizeX = 4, SizeY = 4 },
				new BuildingConfig { Type = 2, Name = "silo", BaseType = "storage", MaxLevel = 10 },
				new BuildingConfig { Type = 3, Name = "toolshed", BaseType = "storage", MaxLevel = 10 },
				new BuildingConfig { Type = 4, Name = "flower_bed", BaseType = "decoration", SizeX = 1, SizeY = 1, Money = 50, Category = BuildingConfig.ShopDecoration, Exp = 1, Cooldown = 300, CyclesMax = 5, DropChances = new Dictionary<int, int> { { 1, 50 }, { 2, 50 } } },
				new BuildingConfig { Type = 5, Name = "fountain", BaseType = "decoration", Coins = 5, Category = BuildingConfig.ShopDecoration, Exp = 3, Cooldown = 600, CyclesMax = 3, Refillable = true, RefillMoney = 100, Confetti = 2, DropChances = new Dictionary<int, int> { { 20, 30 }, { 21, 30 }, { 3, 40 } } },
				new BuildingConfig { Type = 6, Name = "blossom_tree", BaseType = "decoration", SizeX = 1, SizeY = 1, Level = 2, Money = 80, Category = BuildingConfig.ShopDecoration, Exp = 2, Cooldown = 900, CyclesMax = 4, DropChances = new Dictionary<int, int> { { 10, 60 }, { 1, 40 } } },
				new BuildingConfig { Type = 7, Name = "puppet_theatre", BaseType = "decoration", Level = 3, Coins = 8, Category = BuildingConfig.ShopDecoration, Exp = 4, Cooldown = 1200, CyclesMax = 6, Confetti = 3, DropChances = new Dictionary<int, int> { { 20, 50 }, { 22, 20 } } },
				new BuildingConfig { Type = 8, Name = "easter_bunny", BaseType = "decoration", SizeX = 1, SizeY = 1, Coins = 4, Category = BuildingConfig.ShopDecoration, Exp = 2, Cooldown = 600, CyclesMax = 3, DropChances = new Dictionary<int, int> { { 25, 80 } } },
				new BuildingConfig { Type = 9, Name = "canon_with_mouse", BaseType = "decoration", Level = 4, Coins = 10, Category = BuildingConfig.ShopDecoration, Exp = 5, Cooldown = 1800, CyclesMax = 5, Confetti = 5, DropChances = new Dictionary<int, int> { { 21, 50 }, { 22, 30 } } },
				new BuildingConfig { Type = 10, Name = "pond_with_flamingo", BaseType = "decoration", SizeX = 3, Level = 4, Money = 500, Category = BuildingConfig.ShopDecoration, Exp = 6, Cooldown = 1800, CyclesMax = 8, DropChances = new Dictionary<int, int> { { 7, 50 }, { 2, 50 } } },
				new BuildingConfig { Type = 11, Name = "rubber_duck", BaseType = "decoration", SizeX = 1, SizeY = 1, Level = 2, Money = 60, Category = BuildingConfig.ShopDecoration, Exp = 1, Cooldown = 450, CyclesMax = 4, DropChances = new Dictionary<int, int> { { 2, 70 } } },
				new BuildingConfig { Type = FieldType, Name = "field", BaseType = "field", Money = 20, Category = BuildingConfig.ShopFields, Exp = 1, MaxCount = 4, MaxCountPerLevel = 2 },
				new BuildingConfig { Type = 23, Name = "bakery", BaseType = "production", SizeX = 3, Level = 2, Money = 300, Category = BuildingConfig.ShopBuildings, ConstructionTime = 60, Exp = 8, MaxLevel = 3, MaxCount = 1, MaxCountPerLevel = 0 },
				new BuildingConfig { Type = 24, Name = "henhouse", BaseType = "production", Level = 2, Money = 250, Category = BuildingConfig.ShopBuildings, ConstructionTime = 30, Exp = 6, MaxLevel = 3, MaxCount = 1 },
				new BuildingConfig { Type = 26, Name = "snack_booth", BaseType = "booth", Money = 200, Category = BuildingConfig.ShopBooth, IsOutside = true, Exp = 5, MaxCount = 1 },
				new BuildingConfig { Type = 27, Name = "hedge", BaseType = "blocker", SizeX = 1, SizeY = 1 },
				new BuildingConfig { Type = 28, Name = "stone", BaseType = "obstacle", SizeX = 1, SizeY = 1, Exp = 3, ClearMoney = 50, ClearItems = new Dictionary<int, int> { { 20, 1 } }, ClearTime = 30, ClearReward = new Dictionary<int, int> { { 22, 1 } } },
				new BuildingConfig { Type = 29, Name = "bush", BaseType = "obstacle", SizeX = 1, SizeY = 1, Exp = 2, ClearMoney = 30, ClearTime = 20, ClearReward = new Dictionary<int, int> { { 21, 1 } } },
				new BuildingConfig { Type = 30, Name = "tree_stump", BaseType = "obstacle", Exp = 4, ClearMoney = 80, ClearItems = new Dictionary<int, int> { { 21, 1 } }, ClearTime = 60, ClearReward = new Dictionary<int, int> { { 21, 2 } } },
				new BuildingConfig { Type = 41, Name = "ruin_stable", BaseType = "ruin", SizeX = 3, Level = 3, Exp = 10, ClearMoney = 300, ClearItems = new Dictionary<int, int> { { 20, 2 }, { 21, 2 } }, ClearTime = 120, NewType = 31 },
				new BuildingConfig { Type = 42, Name = "ruin_trailer", BaseType = "ruin", SizeX = 3, Level = 4, Exp = 12, ClearMoney = 400, ClearCoins = 2, ClearItems = new Dictionary<int, int> { { 21, 3 }, { 22, 1 } }, ClearTime = 180, NewType = 114 },
				new BuildingConfig { Type = 43, Name = "construction_site", BaseType = "easteregg" },
				new BuildingConfig { Type = 44, Name = "ostrich_enclosure", BaseType = "stable", SizeX = 3, Level = 2, Money = 350, Category = BuildingConfig.ShopAnimals, ConstructionTime = 45, Exp = 8, MaxCount = 1, MaxCountPerLevel = 1 },
				new BuildingConfig { Type = 50, Name = "circus", BaseType = "circus", SizeX = 6, SizeY = 6 },
				new BuildingConfig { Type = 51, Name = "cashbox", BaseType = "cashbox", SizeX = 1, SizeY = 1 },
				new BuildingConfig { Type = 52, Name = "tradingpost", BaseType = "tradingpost", SizeX = 3, SizeY = 3 },
				new BuildingConfig { Type = 53, Name = "trader", BaseType = "trader" },
				new BuildingConfig { Type = 54, Name = "wholesale_customer", BaseType = "wholesale" }
			};

			// The performers' stables, in the order their level opens them: type and animal.
			int[,] stables = { { 21, 1 }, { 18, 2 }, { 17, 3 }, { 14, 4 }, { 16, 5 }, { 13, 6 }, { 20, 7 }, { 19, 8 }, { 12, 9 }, { 15, 10 }, { 31, 11 }, { 32, 12 } };
			for (int i = 0; i < stables.GetLength(0); i++)
			{
				int type = stables[i, 0];
				types.Add(new BuildingConfig
				{
					Type = type, Name = "stable_" + stables[i, 1], BaseType = "stable", SizeX = 3, Level = 1 + i, Money = 400 + 200 * i,
					Category = type == 31 || type == 32 ? BuildingConfig.ShopNothing : BuildingConfig.ShopAnimals,
					ConstructionTime = 60 * (i + 1), Exp = 10 + 2 * i, MaxCount = 1, VisitorGain = 5 + i
				});
			}

			// The artists' trailers: type and artist.
			int[,] trailers = { { 35, 1 }, { 34, 2 }, { 39, 3 }, { 37, 4 }, { 33, 5 }, { 38, 6 }, { 40, 7 }, { 36, 8 }, { 114, 9 } };
			for (int i = 0; i < trailers.GetLength(0); i++)
			{
				int type = trailers[i, 0];
				types.Add(new BuildingConfig
				{
					Type = type, Name = "trailer_" + trailers[i, 1], BaseType = "trailer", SizeX = 3, Level = 2 + i, Money = 500 + 250 * i,
					Category = type == 114 ? BuildingConfig.ShopNothing : BuildingConfig.ShopArtists,
					ConstructionTime = 90 * (i + 1), Exp = 12 + 2 * i, MaxCount = 1, VisitorGain = 6 + i
				});
			}

			// The fruit trees; what they bear and how they ripen is in PlayerState.Items.cs.
			string[] treeNames = { "tree_cherry", "tree_apple", "tree_lemon", "tree_orange" };
			for (int i = 0; i < treeNames.Length; i++)
			{
				types.Add(new BuildingConfig
				{
					Type = 45 + i, Name = treeNames[i], BaseType = "tree", SizeX = 1, SizeY = 1, Level = 1 + i, Money = 100 + 50 * i,
					Category = BuildingConfig.ShopTrees, Exp = 2 + i
				});
			}
			return types;
		}

		/// <summary>
		/// The land: plot 1 is the start area in the middle, owned from the start; a ring of
		/// twelve plots around it can be bought one by one, each next to an owned one.
		/// </summary>
		public readonly List<ExtensionState> Extensions = CreateExtensions();

		private static List<ExtensionState> CreateExtensions()
		{
			List<ExtensionState> plots = new List<ExtensionState> { new ExtensionState { ID = 1, X = 15, Y = 15, SizeX = 20, SizeY = 20, Owned = true } };
			int id = 2;
			foreach (int x in new[] { 5, 15, 25, 35 })
			{
				plots.Add(new ExtensionState { ID = id++, X = x, Y = 5, SizeX = 10, SizeY = 10 });
				plots.Add(new ExtensionState { ID = id++, X = x, Y = 35, SizeX = 10, SizeY = 10 });
			}
			foreach (int y in new[] { 15, 25 })
			{
				plots.Add(new ExtensionState { ID = id++, X = 5, Y = y, SizeX = 10, SizeY = 10 });
				plots.Add(new ExtensionState { ID = id++, X = 35, Y = y, SizeX = 10, SizeY = 10 });
			}
			return plots;
		}

		/// <summary>
		/// The starting farm: the main building, the two storages, two fields, the scene's single
		/// buildings, the elephant's stable, a cherry tree and a flower bed, a hedge, the easter egg
		/// site, three obstacles on the plots around and two ruins.
		/// </summary>
		public readonly List<BuildingState> Buildings = new List<BuildingState>
		{
			new BuildingState { ID = 1, Type = 1, X = 24, Y = 30 },
			new BuildingState { ID = 2, Type = 2, X = 16, Y = 16 },
			new BuildingState { ID = 3, Type = 3, X = 19, Y = 16 },
			new BuildingState { ID = 4, Type = FieldType, X = 16, Y = 20 },
			new BuildingState { ID = 5, Type = FieldType, X = 16, Y = 23 },
			new BuildingState { ID = 6, Type = 50, X = 26, Y = 17 },
			new BuildingState { ID = 7, Type = 51, X = 23, Y = 25 },
			new BuildingState { ID = 8, Type = 52, X = 31, Y = 31 },
			new BuildingState { ID = 9, Type = 53, X = 17, Y = 31 },
			new BuildingState { ID = 10, Type = 54, X = 20, Y = 31 },
			new BuildingState { ID = 11, Type = 21, X = 28, Y = 27 },
			new BuildingState { ID = 12, Type = 45, X = 16, Y = 27 },
			new BuildingState { ID = 13, Type = 4, X = 19, Y = 27 },
			new BuildingState { ID = 14, Type = 27, X = 34, Y = 15 },
			new BuildingState { ID = 15, Type = 43, X = 32, Y = 24 },
			new BuildingState { ID = 16, Type = 29, X = 10, Y = 20 },
			new BuildingState { ID = 17, Type = 28, X = 20, Y = 10 },
			new BuildingState { ID = 18, Type = 30, X = 38, Y = 28 },
			new BuildingState { ID = 19, Type = 41, X = 38, Y = 18 },
			new BuildingState { ID = 20, Type = 42, X = 20, Y = 38 }
		};

		/// <summary>When the hidden money visitor may pay out again.</summary>
		public double EasterEggNext;

		/// <summary>The dice of drops; seeded so a run can be repeated.</summary>
		public readonly Random Dice = new Random(4711);

		public BuildingState Building(int id)
		{
			BuildingState building = Buildings.FirstOrDefault(b => b.ID == id);
			if (building == null)
			{
				throw new ServerError("badValue", "no building " + id);
			}
			return building;
		}

		public static BuildingConfig BuildingType(int type)
		{
			return BuildingTypes.FirstOrDefault(b => b.Type == type);
		}

		public int NextBuildingID()
		{
			return Buildings.Count == 0 ? 1 : Buildings.Max(b => b.ID) + 1;
		}

		/// <summary>The buildings of a base type ("storage", "stable"...).</summary>
		public IEnumerable<BuildingState> BuildingsOf(string baseType)
		{
			return Buildings.Where(b => b.Config != null && b.Config.BaseType == baseType);
		}

		/// <summary>True when a footprint at x, y lies on owned land and overlaps no other building (booths stand apart).</summary>
		public bool IsFreeSpot(int x, int y, int sizeX, int sizeY, BuildingState moving)
		{
			for (int cx = x; cx < x + sizeX; cx++)
			{
				for (int cy = y; cy < y + sizeY; cy++)
				{
					if (!Extensions.Any(e => e.Owned && e.Contains(cx, cy)))
					{
						return false;
					}
				}
			}
			foreach (BuildingState other in Buildings)
			{
				if (other == moving || !other.Placed || other.Config == null || other.Config.IsOutside)
				{
					continue;
				}
				int ox = other.Rotation % 2 == 0 ? other.Config.SizeX : other.Config.SizeY;
				int oy = other.Rotation % 2 == 0 ? other.Config.SizeY : other.Config.SizeX;
				if (other.X < x + sizeX && other.X + ox > x && other.Y < y + sizeY && other.Y + oy > y)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>The next plot's price: it grows with the plots owned.</summary>
		public int ExtensionMoney()
		{
			return 250 * Extensions.Count(e => e.Owned);
		}

		public Dictionary<int, int> ExtensionItems()
		{
			int owned = Extensions.Count(e => e.Owned);
			return new Dictionary<int, int> { { 20, owned }, { 21, owned } };
		}
	}
}
