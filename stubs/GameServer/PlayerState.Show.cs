// Stand-in for the game's server: the circus show and its performers. One animal lives in each
// stable and one artist in each trailer of PlayerState.Buildings.cs; this file keeps their care
// recipes (feed, groom, train), their timers, happiness, training and balloon bonus, and the show
// round: its shows, the countdown to the next show and the rewards waiting to be collected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	/// <summary>
	/// A care recipe of the performers of one building type, as the client's CharacterAction takes
	/// it: Action 1 feeds, 2 grooms, 3 trains (from CharacterLevel to the next level).
	/// </summary>
	public class CareRecipe
	{
		public int ID;
		public int StructureType;
		public int Action;
		public int Happiness;
		public int Time;
		public int Popularity;
		public int Points;
		public int Money;
		public int PlayerLevel;
		public int Item;
		public int CharacterLevel;
	}

	/// <summary>One balloon of a happiness bonus, collectable until it expires.</summary>
	public class BonusBalloon
	{
		public int ID;
		public string Type;
		public int Amount;
		public int ItemID;
		public int TimeLimit;
		public double Expires;
	}

	/// <summary>The animal or artist living in one stable or trailer. Times are server seconds.</summary>
	public class Inhabitant
	{
		public int BuildingID;
		public int StructureType;
		public string Name;
		public int Level = 1;
		public double Happiness;
		public double HappinessTime;
		public double NextFeeding;
		public double NextGrooming;
		public bool InTraining;
		public double TrainingEnd;
		public int TrainingValue;
		public double CooldownEnd;
		public bool BonusReady;
		public readonly List<BonusBalloon> Bonus = new List<BonusBalloon>();
	}

	/// <summary>One performer a show of the round asks for: building type, level and count.</summary>
	public class ShowElement
	{
		public int BuildingType;
		public int LevelNeeded;
		public int AmountNeeded;
	}

	/// <summary>One show of the round.</summary>
	public class CircusShowState
	{
		public int ID;
		public bool Unlocked;
		public bool Switchable = true;
		public int MinLevel;
		public int PriceCoins;
		public int Visitors;
		public int Coins;
		public int Money;
		public int Points;
		public int ItemID;
		public int ItemAmount;
		public readonly List<ShowElement> Elements = new List<ShowElement>();
	}

	public partial class PlayerState
	{
		/// <summary>The animal (client prefab Animals/Animal&lt;n&gt;) living in each stable type.</summary>
		public static readonly Dictionary<int, int> ShowStableAnimals = new Dictionary<int, int>
		{
			{ 12, 9 }, { 13, 6 }, { 14, 4 }, { 15, 10 }, { 16, 5 }, { 17, 3 }, { 18, 2 }, { 19, 8 }, { 20, 7 }, { 21, 1 }, { 31, 11 }, { 32, 12 }
		};

		/// <summary>The artist (client prefab Artists/Artist&lt;n&gt;) living in each trailer type.</summary>
		public static readonly Dictionary<int, int> ShowTrailerArtists = new Dictionary<int, int>
		{
			{ 35, 1 }, { 34, 2 }, { 39, 3 }, { 37, 4 }, { 33, 5 }, { 38, 6 }, { 40, 7 }, { 36, 8 }, { 114, 9 }
		};

		/// <summary>The circus tent's model (1-3) from each player level on.</summary>
		public static readonly Dictionary<int, int> TentModels = new Dictionary<int, int> { { 1, 1 }, { 5, 2 }, { 10, 3 } };

		public const int MaxCharacterLevel = 10;
		public const int StartHappiness = 50;
		/// <summary>Happiness drops by one point every this many seconds.</summary>
		public const double HappinessDecaySeconds = 600;
		/// <summary>Percent of bonus on show rewards per point of average happiness.</summary>
		public const float HappinessBonusFactor = 0.5f;
		public const int ShowCooldown = 600;
		public const int PerformerCooldown = 1800;
		public const int ShowRoundDuration = 86400;
		public const int ShowRoundExtraTime = 21600;
		public const int ShowsPerRound = 6;
		public const int NewShowsPrice = 10;
		public const int ShowExtraTimePrice = 5;
		public const int SwitchShowPrice = 3;
		public const int BalloonTimeLimit = 20;

		/// <summary>The care recipes of every performer type.</summary>
		public static List<CareRecipe> CareRecipes
		{
			get { return careRecipesMade ?? (careRecipesMade = MakeCareRecipes()); }
		}

		private static List<CareRecipe> careRecipesMade;

		public readonly Dictionary<int, Inhabitant> Inhabitants = new Dictionary<int, Inhabitant>();

		public int ShowRound;
		public double ShowRoundEnd;
		public bool ShowRoundRewarded;
		public int NextShowID = 1;
		public readonly List<CircusShowState> RoundShows = new List<CircusShowState>();
		public double ShowCooldownEnd;
		public int NextBonusID = 1;

		/// <summary>What the last shows earned, paid when the player collects it.</summary>
		public int PendingShowMoney;
		public int PendingShowPoints;
		public int PendingShowVisitors;
		public int PendingShowCoins;
		public readonly Dictionary<int, int> PendingShowItems = new Dictionary<int, int>();

		public static bool IsShowBuildingType(int type)
		{
			return ShowStableAnimals.ContainsKey(type) || ShowTrailerArtists.ContainsKey(type);
		}

		/// <summary>
		/// Animals are fed crops and groomed with fruit; artists are fed goods and groomed with
		/// their equipment (fruit where the catalogue has none), the cheaper of two first. Each
		/// level but the last has its training.
		/// </summary>
		private static List<CareRecipe> MakeCareRecipes()
		{
			List<CareRecipe> recipes = new List<CareRecipe>();
			foreach (int type in ShowStableAnimals.Keys.Concat(ShowTrailerArtists.Keys))
			{
				bool animal = ShowStableAnimals.ContainsKey(type);
				List<ItemConfig> feed = CareItems(animal ? "crop" : "product");
				List<ItemConfig> groom = CareItems(animal ? "fruit" : "equipment", "fruit");
				recipes.Add(new CareRecipe { ID = type * 100 + 1, StructureType = type, Action = 1, Item = feed[0].ID, PlayerLevel = feed[0].Level, Happiness = 10, Time = 300, Popularity = 1, Points = 1 });
				recipes.Add(new CareRecipe { ID = type * 100 + 2, StructureType = type, Action = 1, Item = feed[1].ID, PlayerLevel = Math.Max(2, feed[1].Level), Happiness = 20, Time = 600, Popularity = 2, Points = 2 });
				recipes.Add(new CareRecipe { ID = type * 100 + 3, StructureType = type, Action = 2, Item = groom[0].ID, PlayerLevel = groom[0].Level, Happiness = 10, Time = 450, Popularity = 1, Points = 1 });
				recipes.Add(new CareRecipe { ID = type * 100 + 4, StructureType = type, Action = 2, Item = groom[1].ID, PlayerLevel = Math.Max(3, groom[1].Level), Happiness = 20, Time = 900, Popularity = 2, Points = 2 });
				for (int level = 1; level < MaxCharacterLevel; level++)
				{
					recipes.Add(new CareRecipe { ID = type * 100 + 10 + level, StructureType = type, Action = 3, CharacterLevel = level, PlayerLevel = level + 1, Time = 300 * level, Money = 100 * level, Points = 10 * level });
				}
			}
			return recipes;
		}

		/// <summary>
		/// The two items of the lowest levels of the first category that has two, else of any
		/// category but tools.
		/// </summary>
		private static List<ItemConfig> CareItems(params string[] categories)
		{
			foreach (string category in categories)
			{
				List<ItemConfig> items = Items.Where(i => i.Category == category).OrderBy(i => i.Level).ThenBy(i => i.ID).Take(2).ToList();
				if (items.Count == 2)
				{
					return items;
				}
			}
			return Items.Where(i => i.Category != "tool").OrderBy(i => i.Level).ThenBy(i => i.ID).Take(2).ToList();
		}

		/// <summary>Items a show or a balloon can give: crops, fruit and goods the player's level knows.</summary>
		public List<ItemConfig> ShowRewardItems()
		{
			return Items.Where(i => i.Level <= Level && (i.Category == "crop" || i.Category == "fruit" || i.Category == "product")).ToList();
		}

		public static CareRecipe FindCareRecipe(int id)
		{
			return CareRecipes.FirstOrDefault(r => r.ID == id);
		}

		/// <summary>The training recipe of a performer's next level, null at the last level.</summary>
		public static CareRecipe TrainingRecipe(Inhabitant inhabitant)
		{
			return CareRecipes.FirstOrDefault(r => r.StructureType == inhabitant.StructureType && r.Action == 3 && r.CharacterLevel == inhabitant.Level);
		}

		/// <summary>The care actions a performer needs before it can train; 0 at the last level.</summary>
		public static int TrainingValueRequired(Inhabitant inhabitant)
		{
			return inhabitant.Level >= MaxCharacterLevel ? 0 : 2 + inhabitant.Level;
		}

		public static int ShowMoney(Inhabitant inhabitant)
		{
			return 10 + 10 * inhabitant.Level;
		}

		public static int ShowPoints(Inhabitant inhabitant)
		{
			return 2 + 2 * inhabitant.Level;
		}

		/// <summary>One coin for each ten minutes begun; nothing when no time is left.</summary>
		public static int ShowCoinsForSeconds(double seconds)
		{
			return seconds <= 0 ? 0 : Math.Max(1, (int)Math.Ceiling(seconds / 600.0));
		}

		/// <summary>The coins that stand in for a care recipe's item, or for a training's money.</summary>
		public static int CareRecipeCoinPrice(CareRecipe recipe)
		{
			if (recipe.Action == 3)
			{
				return Math.Max(1, (int)Math.Ceiling(recipe.Money / 50.0));
			}
			ItemConfig item = Items.FirstOrDefault(i => i.ID == recipe.Item);
			float value = item != null ? item.Value : 0f;
			return Math.Max(1, (int)Math.Ceiling(value / 4f)) + (int)Math.Ceiling(recipe.Money / 100.0);
		}

		public static int SuperTrainingPrice(Inhabitant inhabitant)
		{
			return 3 + 2 * Math.Max(0, TrainingValueRequired(inhabitant) - inhabitant.TrainingValue) + inhabitant.Level;
		}

		/// <summary>Happiness now: it falls from the last care on, never below 0.</summary>
		public static double CurrentHappiness(Inhabitant inhabitant, double now)
		{
			return Math.Max(0.0, inhabitant.Happiness - Math.Max(0.0, now - inhabitant.HappinessTime) / HappinessDecaySeconds);
		}

		public static void SetHappiness(Inhabitant inhabitant, double happiness, double now)
		{
			inhabitant.Happiness = Math.Min(100.0, Math.Max(0.0, happiness));
			inhabitant.HappinessTime = now;
		}

		/// <summary>The model level the building shows for its performer's level (1 to 3).</summary>
		public static int BuildingModel(Inhabitant inhabitant)
		{
			return Math.Min(3, 1 + (inhabitant.Level - 1) / 3);
		}

		/// <summary>
		/// Gives every finished stable and trailer on the farm its performer and lets the
		/// performers of buildings that are gone leave with them.
		/// </summary>
		public List<Inhabitant> SyncInhabitants(double now)
		{
			foreach (BuildingState building in Buildings.Where(b => b.Constructed && b.Placed && IsShowBuildingType(b.Type)))
			{
				Inhabitant inhabitant;
				if (!Inhabitants.TryGetValue(building.ID, out inhabitant))
				{
					inhabitant = new Inhabitant
					{
						BuildingID = building.ID,
						Name = InhabitantDefaultName(building),
						Happiness = StartHappiness,
						HappinessTime = now,
						NextFeeding = now,
						NextGrooming = now
					};
					Inhabitants.Add(building.ID, inhabitant);
				}
				inhabitant.StructureType = building.Type;
			}
			foreach (int gone in Inhabitants.Keys.Where(id => Buildings.All(b => b.ID != id || !IsShowBuildingType(b.Type))).ToList())
			{
				Inhabitants.Remove(gone);
			}
			return Inhabitants.Values.OrderBy(i => i.BuildingID).ToList();
		}

		/// <summary>The performer of a stable or trailer; an unknown one answers badValue.</summary>
		public Inhabitant GetInhabitant(int buildingID, double now)
		{
			SyncInhabitants(now);
			Inhabitant inhabitant;
			if (!Inhabitants.TryGetValue(buildingID, out inhabitant))
			{
				throw new ServerError("badValue", "no performer lives in building " + buildingID);
			}
			return inhabitant;
		}

		private static readonly string[] PerformerAnimalNames = { "Benno", "Lotta", "Kasimir", "Frieda", "Rudi", "Mimi", "Oskar", "Nala", "Bruno", "Kira" };
		private static readonly string[] PerformerArtistNames = { "Carla", "Pepe", "Tamara", "Luigi", "Sina", "Marek", "Zora", "Enzo", "Lina", "Toni" };

		private static string InhabitantDefaultName(BuildingState building)
		{
			string[] names = ShowStableAnimals.ContainsKey(building.Type) ? PerformerAnimalNames : PerformerArtistNames;
			return names[building.ID % names.Length];
		}

		/// <summary>A performer as the client's CircusCharacterManager.UpdateModel reads it.</summary>
		public JObject InhabitantJson(Inhabitant inhabitant, double now)
		{
			CareRecipe training = TrainingRecipe(inhabitant);
			int required = TrainingValueRequired(inhabitant);
			return new JObject
			{
				{ "uniqueID", inhabitant.BuildingID },
				{ "structureType", inhabitant.StructureType },
				{ "name", inhabitant.Name },
				{ "level", inhabitant.Level },
				{ "happiness", (int)Math.Ceiling(CurrentHappiness(inhabitant, now)) },
				{ "nextFeedingTime", Math.Max(0.0, inhabitant.NextFeeding - now) },
				{ "nextGroomingTime", Math.Max(0.0, inhabitant.NextGrooming - now) },
				{ "trainingFinish", inhabitant.InTraining ? Math.Max(0.0, inhabitant.TrainingEnd - now) : 0.0 },
				{ "in_training", inhabitant.InTraining ? 1 : 0 },
				{ "nextFeedingRecipe", NextCareRecipe(inhabitant, 1) },
				{ "nextGroomingRecipe", NextCareRecipe(inhabitant, 2) },
				{ "nextTrainingRecipe", training != null ? training.ID : 0 },
				{ "trainingValue", inhabitant.TrainingValue },
				{ "trainingValueRequired", required },
				{ "trainingMultiplier", 1 },
				{ "careTillTrain", Math.Max(0, required - inhabitant.TrainingValue) },
				{ "trainingCost", training != null ? training.Money : 0 },
				{ "cooldown", (int)Math.Ceiling(Math.Max(0.0, inhabitant.CooldownEnd - now)) },
				{ "showPoints", ShowPoints(inhabitant) },
				{ "showMoney", ShowMoney(inhabitant) }
			};
		}

		/// <summary>The best feed or groom recipe the player's level allows, 0 for none.</summary>
		private int NextCareRecipe(Inhabitant inhabitant, int action)
		{
			CareRecipe recipe = CareRecipes.Where(r => r.StructureType == inhabitant.StructureType && r.Action == action && r.PlayerLevel <= Level)
				.OrderByDescending(r => r.PlayerLevel).FirstOrDefault();
			return recipe != null ? recipe.ID : 0;
		}

		/// <summary>The care recipes keyed by id, as the client's OnLoadCharConfig reads them.</summary>
		public static JObject CareRecipesJson()
		{
			JObject recipes = new JObject();
			foreach (CareRecipe recipe in CareRecipes)
			{
				recipes[recipe.ID.ToString(CultureInfo.InvariantCulture)] = new JObject
				{
					{ "id", recipe.ID },
					{ "structure_id", recipe.StructureType },
					{ "action", recipe.Action },
					{ "item", recipe.Item },
					{ "happiness", recipe.Happiness },
					{ "time", recipe.Time },
					{ "popularity", recipe.Popularity },
					{ "points", recipe.Points },
					{ "money", recipe.Money },
					{ "inhabitant_level", recipe.PlayerLevel }
				};
			}
			return recipes;
		}

		/// <summary>Starts a new round of shows when there is none or its time is over.</summary>
		public void EnsureShowRound(double now)
		{
			// A finished round whose reward has not been collected waits for the collection.
			if (RoundShows.Count == 0 || (now >= ShowRoundEnd && (!ShowRoundFinished || ShowRoundRewarded)))
			{
				NewShowRound(now);
			}
		}

		public void NewShowRound(double now)
		{
			ShowRound++;
			ShowRoundEnd = now + ShowRoundDuration;
			ShowRoundRewarded = false;
			RoundShows.Clear();
			for (int i = 0; i < ShowsPerRound; i++)
			{
				RoundShows.Add(MakeRoundShow(now));
			}
		}

		public bool ShowRoundFinished
		{
			get { return RoundShows.Count > 0 && RoundShows.All(s => s.Unlocked); }
		}

		/// <summary>The round reward: coins in odd rounds, money in even ones.</summary>
		public int ShowRoundRewardCoins
		{
			get { return ShowRound % 2 == 1 ? 5 : 0; }
		}

		public int ShowRoundRewardMoney
		{
			get { return ShowRound % 2 == 1 ? 0 : 200 * Level; }
		}

		/// <summary>
		/// A new show for the round. Its performers are mostly of the types the player has (at most
		/// one level above the best one), the others of the stables and trailers the shop sells up
		/// to two levels above the player's; together at most four performers, as many as the
		/// show's stage takes.
		/// </summary>
		public CircusShowState MakeRoundShow(double now)
		{
			int id = NextShowID++;
			Random random = new Random(ID * 7919 + ShowRound * 104729 + id * 31);
			Dictionary<int, List<int>> owned = SyncInhabitants(now).GroupBy(i => i.StructureType).ToDictionary(g => g.Key, g => g.Select(i => i.Level).ToList());
			List<int> known = BuildingTypes.Where(b => IsShowBuildingType(b.Type) && b.Level <= Level + 2).Select(b => b.Type).Union(owned.Keys).ToList();
			if (known.Count == 0)
			{
				known = ShowStableAnimals.Keys.Concat(ShowTrailerArtists.Keys).ToList();
			}
			CircusShowState show = new CircusShowState { ID = id };
			int elements = 1 + random.Next(3);
			int performers = 0;
			for (int e = 0; e < elements && performers < 4; e++)
			{
				List<int> ownedLeft = owned.Keys.Where(t => show.Elements.All(x => x.BuildingType != t)).ToList();
				List<int> knownLeft = known.Where(t => show.Elements.All(x => x.BuildingType != t)).ToList();
				if (knownLeft.Count == 0)
				{
					break;
				}
				ShowElement element = new ShowElement();
				if (ownedLeft.Count > 0 && random.Next(3) > 0)
				{
					element.BuildingType = ownedLeft[random.Next(ownedLeft.Count)];
					List<int> levels = owned[element.BuildingType];
					element.LevelNeeded = Math.Min(MaxCharacterLevel, random.Next(1, levels.Max() + 2));
					element.AmountNeeded = levels.Count > 1 && random.Next(2) == 0 ? 2 : 1;
				}
				else
				{
					element.BuildingType = knownLeft[random.Next(knownLeft.Count)];
					element.LevelNeeded = random.Next(1, 3);
					element.AmountNeeded = 1;
				}
				element.AmountNeeded = Math.Min(element.AmountNeeded, 4 - performers);
				performers += element.AmountNeeded;
				show.Elements.Add(element);
			}
			show.MinLevel = Math.Max(1, Level - 1 + random.Next(3));
			show.PriceCoins = 2 + 2 * performers;
			show.Visitors = 2 * performers + random.Next(3);
			int levelSum = show.Elements.Sum(x => x.LevelNeeded * x.AmountNeeded);
			int kind = random.Next(10);
			List<ItemConfig> items = ShowRewardItems();
			if (kind == 0)
			{
				show.Coins = 1 + show.Elements.Count;
			}
			else if (kind <= 5 || (kind >= 8 && items.Count == 0))
			{
				show.Money = 50 * levelSum;
			}
			else if (kind <= 7)
			{
				show.Points = 10 * levelSum;
			}
			else
			{
				show.ItemID = items[random.Next(items.Count)].ID;
				show.ItemAmount = 2 + random.Next(3);
			}
			return show;
		}

		/// <summary>
		/// The round show these performers fulfil: every element has enough performers of its type
		/// and level, and the player has the show's level. One that takes exactly these performers
		/// comes first. Null when none is fulfilled.
		/// </summary>
		public CircusShowState MatchRoundShow(List<Inhabitant> performers)
		{
			List<CircusShowState> fulfilled = RoundShows.Where(s => !s.Unlocked && Level >= s.MinLevel
				&& s.Elements.All(e => performers.Count(p => p.StructureType == e.BuildingType && p.Level >= e.LevelNeeded) >= e.AmountNeeded)).ToList();
			return fulfilled.FirstOrDefault(s => s.Elements.Sum(e => e.AmountNeeded) == performers.Count) ?? fulfilled.FirstOrDefault();
		}

		/// <summary>
		/// A show starts: the performers rest, the next show waits for the countdown, and what they
		/// earn (their show money and points, raised by their average happiness, plus the round
		/// show's rewards) waits to be collected.
		/// </summary>
		public void PerformShow(List<Inhabitant> performers, CircusShowState roundShow, double now)
		{
			float money = performers.Sum(p => ShowMoney(p));
			float points = performers.Sum(p => ShowPoints(p));
			float happiness = performers.Count > 0 ? (float)performers.Average(p => Math.Ceiling(CurrentHappiness(p, now))) : 0f;
			float bonus = happiness * HappinessBonusFactor;
			PendingShowMoney += (int)Math.Ceiling(money + money * bonus * 0.01f);
			PendingShowPoints += (int)Math.Ceiling(points + points * bonus * 0.01f);
			PendingShowVisitors += performers.Count;
			foreach (Inhabitant performer in performers)
			{
				performer.CooldownEnd = now + PerformerCooldown;
			}
			ShowCooldownEnd = now + ShowCooldown;
			if (roundShow != null)
			{
				roundShow.Unlocked = true;
				PendingShowVisitors += roundShow.Visitors;
				PendingShowMoney += roundShow.Money;
				PendingShowPoints += roundShow.Points;
				PendingShowCoins += roundShow.Coins;
				if (roundShow.ItemID > 0)
				{
					int amount;
					PendingShowItems.TryGetValue(roundShow.ItemID, out amount);
					PendingShowItems[roundShow.ItemID] = amount + roundShow.ItemAmount;
				}
			}
		}

		public bool HasPendingShowRewards
		{
			get { return PendingShowMoney > 0 || PendingShowPoints > 0 || PendingShowVisitors > 0 || PendingShowCoins > 0 || PendingShowItems.Count > 0; }
		}

		public JObject RoundShowJson(CircusShowState show)
		{
			JObject json = new JObject
			{
				{ "id", show.ID },
				{ "unlocked", show.Unlocked },
				{ "switchable", show.Switchable && !show.Unlocked },
				{ "minLevel", show.MinLevel },
				{ "priceCoins", show.PriceCoins },
				{ "visitors", show.Visitors },
				{ "coins", show.Coins },
				{ "money", show.Money },
				{ "points", show.Points },
				{ "elements", new JArray(show.Elements.Select(e => new JObject { { "buildingID", e.BuildingType }, { "levelNeeded", e.LevelNeeded }, { "amountNeeded", e.AmountNeeded } })) }
			};
			if (show.ItemID > 0)
			{
				json["item"] = new JObject { { "id", show.ItemID }, { "amount", show.ItemAmount } };
			}
			return json;
		}

		/// <summary>The round as the client's CircusShowManager.UpdateShowOverview reads it.</summary>
		public JObject ShowRoundJson(JObject reply, double now)
		{
			reply["cooldown"] = Math.Max(0.0, ShowCooldownEnd - now);
			reply["shows"] = new JArray(RoundShows.Select(RoundShowJson));
			reply["timeLeft"] = ShowRoundEnd - now;
			reply["newShowsPrice"] = NewShowsPrice;
			reply["extraTimePrice"] = ShowExtraTimePrice;
			reply["switchPrice"] = SwitchShowPrice;
			reply["roundFinished"] = ShowRoundFinished;
			reply["roundRewarded"] = ShowRoundRewarded;
			reply["roundReward"] = new JObject { { "structure", 0 }, { "premium", ShowRoundRewardCoins }, { "money", ShowRoundRewardMoney } };
			return reply;
		}

		/// <summary>
		/// The whole show overview: the round, the happiness bonus factor, every performer and the
		/// ids of those whose balloon bonus is ready.
		/// </summary>
		public JObject ShowOverviewJson(JObject reply, double now)
		{
			List<Inhabitant> inhabitants = SyncInhabitants(now);
			EnsureShowRound(now);
			ShowRoundJson(reply, now);
			reply["happinessBonusFactor"] = HappinessBonusFactor;
			reply["inhabitants"] = new JArray(inhabitants.Select(i => InhabitantJson(i, now)));
			reply["bonusInhabitants"] = new JArray(inhabitants.Where(i => i.BonusReady && !i.InTraining).Select(i => i.BuildingID));
			return reply;
		}
	}
}
