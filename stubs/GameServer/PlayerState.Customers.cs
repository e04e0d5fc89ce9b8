// Stand-in for the game's server: the player's customers and what comes with them. The order board
// at the trading post with its trucks, the wholesale customer on the ship, the trader, the park's
// circus and confetti visitors, the characters' tasks, the story quests, the pets and the wildlife
// quests. What the customers want and pay follows from the player's level and the item catalogue;
// all timers are end times in server seconds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServerStandIn
{
	/// <summary>An order on the trading post board: ready once ReadyAt has passed.</summary>
	public class TradingCustomerState
	{
		public int ID;
		public int Avatar;
		public int ItemID;
		public int Amount;
		public int Money;
		public double ReadyAt;
	}

	/// <summary>A delivery truck: on the road until TransitEnd, leased trucks until LeaseEnd.</summary>
	public class TruckState
	{
		public int ID;
		public int Money;
		public double TransitEnd;
		public double LeaseEnd;
	}

	/// <summary>A way to lease one of the extra trucks (2 and 3) for a while.</summary>
	public class TruckLeasingType
	{
		public int ID;
		public int TruckID;
		public int Duration;
		public int Cost;
		public int Discount;
	}

	/// <summary>The wholesale customer on the ship: here from ArriveAt until LeaveAt.</summary>
	public class SpecialCustomerState
	{
		public List<KeyValuePair<int, int>> Items = new List<KeyValuePair<int, int>>();
		public int Reward;
		public double ArriveAt;
		public double LeaveAt;
	}

	/// <summary>What the trader sells: price per unit and the amounts one order may take.</summary>
	public class TraderItemConfig
	{
		public int ID;
		public string Category;
		public int Money;
		public int Coins;
		public int AmountMin;
		public int AmountMax;
	}

	/// <summary>An order at the trader: delivered at ReadyAt, then handed over once.</summary>
	public class TraderOrderState
	{
		public int ID;
		public List<KeyValuePair<int, int>> Items = new List<KeyValuePair<int, int>>();
		public int Duration;
		public double ReadyAt;
		public bool Received;
	}

	/// <summary>A park visitor who wants an item and pays for it.</summary>
	public class CircusCustomerState
	{
		public int ID;
		public int Model;
		public int ItemID;
		public int Amount;
		public int Money;
		public int Points;
	}

	/// <summary>A visitor who brings confetti for the fountain.</summary>
	public class ConfettiVisitorState
	{
		public int ID;
		public int Model;
		public int Confetti;
	}

	/// <summary>
	/// A character's task. Its progress is counted from Base: the stock of the item (Produce), the
	/// customers served (Customer), the visitors served (Serve) or the fields (BuildField).
	/// </summary>
	public class TaskState
	{
		public int ID;
		public int CharacterID;
		public string Type;
		public int TargetID;
		public int Goal;
		public int Base;
		public int RewardID;
		public int RewardAmount;
		public double ReadyAt;
		public bool IsTutorial;
	}

	/// <summary>One thing a story quest asks for: an item in stock or buildings of a type.</summary>
	public class StoryQuestGoal
	{
		public string Type;
		public int ID;
		public int Amount;
	}

	/// <summary>A story quest of the game: open from its level on.</summary>
	public class StoryQuestConfig
	{
		public int QuestID;
		public int Level;
		public List<StoryQuestGoal> Goals;
		public List<KeyValuePair<int, int>> RewardItems;
		public int RewardMoney;
		public int RewardCoins;
		public int RewardExp;
	}

	/// <summary>The player's record of a story quest; finished stays once reached.</summary>
	public class StoryQuestState
	{
		public int ID;
		public int QuestID;
		public bool Finished;
		public bool Rewarded;
	}

	/// <summary>How much a pet of a type digs up, how often, and what renaming it costs.</summary>
	public class PetConfig
	{
		public string Type;
		public int MoneyAmount;
		public int MoneyInterval;
		public int RenameCost;
	}

	/// <summary>A kept pet: awake (and earning) until AwakeUntil, paid up to LastPayout.</summary>
	public class PetState
	{
		public int ID;
		public string Type;
		public int LookType;
		public string Name;
		public double AwakeUntil;
		public double LastPayout;
	}

	/// <summary>The wildlife quest: a cat or dog shows up at ReadyAt and can be kept or sent off.</summary>
	public class WildlifeQuestState
	{
		public string Type;
		public double ReadyAt;
		public bool Running;
		public bool IsMoneyReward;
		public int Reward;
		public int LookType;
		public int KeepCost;
	}

	public partial class PlayerState
	{
		/// <summary>Seconds a truck is on the road with an order.</summary>
		public const int TruckTransitTime = 120;

		/// <summary>Seconds before a served or dismissed order slot has a new customer.</summary>
		public const int TradingCustomerCooldown = 300;

		public const int MaxTradingCustomerSlots = 6;

		/// <summary>The level from which the wholesale customer comes (as the client's UnlockLevel).</summary>
		public const int SpecialCustomerLevel = 10;

		public const int SpecialCustomerStay = 4 * 3600;

		public const int SpecialCustomerCooldown = 2 * 3600;

		/// <summary>Experience per unit of the reward taken as experience.</summary>
		public const float SpecialCustomerExchangeRatio = 0.5f;

		public const int SpecialCustomerExtendTime = 3600;

		public const int SpecialCustomerExtendPrice = 5;

		/// <summary>The level from which the trader trades.</summary>
		public const int TraderLevel = 4;

		public const int TaskCooldown = 120;

		public const int PetAwakeTime = 4 * 3600;

		public const int WildlifeQuestCooldown = 1800;

		/// <summary>Seconds between two new park visitors, and between two confetti visitors.</summary>
		public const int CircusCustomerInterval = 30;

		public const int ConfettiVisitorInterval = 90;

		/// <summary>The visitors' looks the client has (its character prefabs 0 to 5).</summary>
		public const int VisitorModels = 6;

		public readonly Random CustomersRandom = new Random(4711);

		private int nextCustomersID = 1;

		public readonly List<TradingCustomerState> TradingCustomers = new List<TradingCustomerState>();
		public int TradingCustomerSlots = 3;
		public int TradingCustomersServed;
		public readonly List<TruckState> Trucks = new List<TruckState> { new TruckState { ID = 1 } };

		public static readonly List<TruckLeasingType> TruckLeasingTypes = new List<TruckLeasingType>
		{
			new TruckLeasingType { ID = 1, TruckID = 2, Duration = 86400, Cost = 10, Discount = 0 },
			new TruckLeasingType { ID = 2, TruckID = 2, Duration = 3 * 86400, Cost = 25, Discount = 17 },
			new TruckLeasingType { ID = 3, TruckID = 3, Duration = 86400, Cost = 15, Discount = 0 },
			new TruckLeasingType { ID = 4, TruckID = 3, Duration = 3 * 86400, Cost = 35, Discount = 22 }
		};

		public SpecialCustomerState SpecialCustomer;

		public TraderOrderState TraderOrder;

		public readonly List<CircusCustomerState> CircusCustomers = new List<CircusCustomerState>();
		public double NextCircusCustomerAt;
		public int CircusCustomersServed;

		public readonly List<ConfettiVisitorState> ConfettiVisitors = new List<ConfettiVisitorState>();
		public double NextConfettiVisitorAt;

		/// <summary>Confetti the visitors brought to the fountain.</summary>
		public int ConfettiCollected;

		public readonly List<TaskState> Tasks = new List<TaskState>();
		public int TasksGiven;

		public static readonly List<StoryQuestConfig> StoryQuests = new List<StoryQuestConfig>
		{
			new StoryQuestConfig
			{
				QuestID = 1, Level = 1,
				Goals = new List<StoryQuestGoal> { new StoryQuestGoal { Type = "item", ID = 1, Amount = 10 }, new StoryQuestGoal { Type = "structure", ID = FieldType, Amount = 3 } },
				RewardItems = new List<KeyValuePair<int, int>>(), RewardMoney = 200, RewardExp = 20
			},
			new StoryQuestConfig
			{
				QuestID = 2, Level = 2,
				Goals = new List<StoryQuestGoal> { new StoryQuestGoal { Type = "item", ID = 4, Amount = 5 }, new StoryQuestGoal { Type = "item", ID = 2, Amount = 10 } },
				RewardItems = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(20, 2) }, RewardCoins = 2, RewardExp = 30
			},
			new StoryQuestConfig
			{
				QuestID = 3, Level = 3,
				Goals = new List<StoryQuestGoal> { new StoryQuestGoal { Type = "animal", ID = 44, Amount = 1 }, new StoryQuestGoal { Type = "item", ID = 7, Amount = 5 } },
				RewardItems = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(21, 2) }, RewardMoney = 500, RewardExp = 50
			}
		};

		public readonly List<StoryQuestState> StoryQuestRecords = new List<StoryQuestState>();

		public static readonly List<PetConfig> PetConfigs = new List<PetConfig>
		{
			new PetConfig { Type = "cat", MoneyAmount = 5, MoneyInterval = 600, RenameCost = 5 },
			new PetConfig { Type = "dog", MoneyAmount = 8, MoneyInterval = 900, RenameCost = 5 }
		};

		public readonly List<PetState> Pets = new List<PetState>();

		public WildlifeQuestState WildlifeQuest;

		/// <summary>A new id for a customer, visitor, order, task, quest record or pet.</summary>
		public int NextCustomersID()
		{
			return nextCustomersID++;
		}

		/// <summary>
		/// Items a customer may ask for at the player's level: what is grown, made or collected,
		/// outside of events (no tools or equipment).
		/// </summary>
		public List<ItemConfig> WantedItems()
		{
			int level = Level;
			return Items.Where(i => i.Level <= level && i.EventID == 0 && i.Category != "tool" && i.Category != "equipment").ToList();
		}

		private ItemConfig PickWantedItem()
		{
			List<ItemConfig> items = WantedItems();
			return items[CustomersRandom.Next(items.Count)];
		}

		// ---- Trading post ----

		/// <summary>
		/// A new order, ready at readyAt. The very first order is the tutorial's: one unit of
		/// item 1 for 1 money.
		/// </summary>
		public TradingCustomerState NewTradingCustomer(double readyAt)
		{
			TradingCustomerState customer = new TradingCustomerState { ID = NextCustomersID(), Avatar = CustomersRandom.Next(1, 9), ReadyAt = readyAt };
			if (TradingCustomersServed == 0 && TradingCustomers.Count == 0 && Level == 1)
			{
				customer.ItemID = 1;
				customer.Amount = 1;
				customer.Money = 1;
				return customer;
			}
			ItemConfig item = PickWantedItem();
			customer.ItemID = item.ID;
			customer.Amount = CustomersRandom.Next(2, 4 + Level);
			customer.Money = (int)Math.Ceiling(item.Value * customer.Amount * 1.5f);
			return customer;
		}

		/// <summary>Fills the open order slots.</summary>
		public void FillTradingCustomers(double now)
		{
			while (TradingCustomers.Count < TradingCustomerSlots)
			{
				TradingCustomers.Add(NewTradingCustomer(now));
			}
		}

		/// <summary>Puts a new customer with a cooldown where the given one stood.</summary>
		public void ReplaceTradingCustomer(TradingCustomerState customer, double now)
		{
			int index = TradingCustomers.IndexOf(customer);
			TradingCustomers[index] = NewTradingCustomer(now + TradingCustomerCooldown);
		}

		/// <summary>Coins to skip a wait: one per started ten minutes, at least one.</summary>
		public static int SkipPrice(double secondsLeft)
		{
			return Math.Max(1, (int)Math.Ceiling(secondsLeft / 600.0));
		}

		/// <summary>Coins for the next order slot.</summary>
		public int TradingSlotCost
		{
			get { return 5 * (TradingCustomerSlots - 2); }
		}

		/// <summary>Leased trucks whose lease ran out leave once back and emptied.</summary>
		public void ReturnLeasedTrucks(double now)
		{
			Trucks.RemoveAll(t => t.ID > 1 && t.LeaseEnd <= now && t.TransitEnd <= now && t.Money <= 0);
		}

		/// <summary>The trucks, those at the post first, then by id.</summary>
		public List<TruckState> SortedTrucks(double now)
		{
			return Trucks.OrderBy(t => Math.Max(0, t.TransitEnd - now)).ThenBy(t => t.ID).ToList();
		}

		// ---- Wholesale customer ----

		/// <summary>
		/// The wholesale customer, a new one when there is none or the last has left: the first
		/// comes at once, later ones after the cooldown.
		/// </summary>
		public SpecialCustomerState CurrentSpecialCustomer(double now)
		{
			if (SpecialCustomer == null || SpecialCustomer.LeaveAt <= now)
			{
				NewSpecialCustomer(SpecialCustomer == null ? now : now + SpecialCustomerCooldown);
			}
			return SpecialCustomer;
		}

		/// <summary>A new wholesale customer: two to three goods in bulk, paid well above value.</summary>
		public void NewSpecialCustomer(double arriveAt)
		{
			SpecialCustomerState customer = new SpecialCustomerState { ArriveAt = arriveAt, LeaveAt = arriveAt + SpecialCustomerStay };
			List<ItemConfig> items = WantedItems();
			int count = Math.Min(items.Count, 2 + CustomersRandom.Next(2));
			float value = 0f;
			foreach (ItemConfig item in items.OrderBy(i => CustomersRandom.Next()).Take(count))
			{
				int amount = CustomersRandom.Next(5, 16);
				customer.Items.Add(new KeyValuePair<int, int>(item.ID, amount));
				value += item.Value * amount;
			}
			customer.Reward = (int)Math.Ceiling(value * 2f);
			SpecialCustomer = customer;
		}

		// ---- Trader ----

		/// <summary>The trader's goods: the catalogue outside of events, tools for coins; crops by five.</summary>
		public static List<TraderItemConfig> TraderItems()
		{
			return Items.Where(i => i.EventID == 0).Select(i => new TraderItemConfig
			{
				ID = i.ID,
				Category = i.Category,
				Money = i.Category == "tool" ? 0 : (int)Math.Ceiling(i.Value * 1.5f),
				Coins = i.Category == "tool" ? 1 : 0,
				AmountMin = i.Category == "crop" ? 5 : 1,
				AmountMax = i.Category == "crop" ? 50 : 10
			}).ToList();
		}

		/// <summary>Seconds an order takes: a minute plus ten seconds a unit, at most an hour.</summary>
		public static int TraderDuration(int units)
		{
			return Math.Min(3600, 60 + 10 * units);
		}

		// ---- Park visitors ----

		public int MaxCircusCustomers
		{
			get { return Math.Min(8, 3 + Level / 3); }
		}

		public int MaxConfettiVisitors
		{
			get { return Math.Min(4, 1 + Level / 4); }
		}

		/// <summary>
		/// Visitors come one per interval while there is room; the first time the park fills at once.
		/// </summary>
		public void ArriveCircusCustomers(double now)
		{
			if (NextCircusCustomerAt <= 0)
			{
				NextCircusCustomerAt = now;
				while (CircusCustomers.Count < MaxCircusCustomers)
				{
					CircusCustomers.Add(NewCircusCustomer());
				}
			}
			while (NextCircusCustomerAt <= now && CircusCustomers.Count < MaxCircusCustomers)
			{
				CircusCustomers.Add(NewCircusCustomer());
				NextCircusCustomerAt += CircusCustomerInterval;
			}
			if (NextCircusCustomerAt <= now)
			{
				NextCircusCustomerAt = now + CircusCustomerInterval;
			}
		}

		public CircusCustomerState NewCircusCustomer()
		{
			ItemConfig item = PickWantedItem();
			int amount = CustomersRandom.Next(1, 4);
			return new CircusCustomerState
			{
				ID = NextCustomersID(),
				Model = CustomersRandom.Next(VisitorModels),
				ItemID = item.ID,
				Amount = amount,
				Money = (int)Math.Ceiling(item.Value * amount * 1.2f),
				Points = Math.Max(1, item.HarvestExp * amount)
			};
		}

		/// <summary>Coins to serve a visitor without the item.</summary>
		public static int CircusServePrice(CircusCustomerState customer)
		{
			ItemConfig item = Items.First(i => i.ID == customer.ItemID);
			return Math.Max(1, (int)Math.Ceiling(item.Value * customer.Amount / 10f));
		}

		public void ArriveConfettiVisitors(double now)
		{
			if (NextConfettiVisitorAt <= 0)
			{
				NextConfettiVisitorAt = now;
			}
			while (NextConfettiVisitorAt <= now && ConfettiVisitors.Count < MaxConfettiVisitors)
			{
				ConfettiVisitors.Add(new ConfettiVisitorState { ID = NextCustomersID(), Model = CustomersRandom.Next(VisitorModels), Confetti = 1 + Level / 3 });
				NextConfettiVisitorAt += ConfettiVisitorInterval;
			}
			if (NextConfettiVisitorAt <= now)
			{
				NextConfettiVisitorAt = now + ConfettiVisitorInterval;
			}
		}

		// ---- Tasks ----

		/// <summary>How far a task has come.</summary>
		public int TaskProgress(TaskState task)
		{
			return Math.Max(0, TaskCount(task.Type, task.TargetID) - task.Base);
		}

		private int TaskCount(string type, int targetID)
		{
			switch (type)
			{
				case "Produce":
					return Amount(targetID);
				case "Customer":
					return TradingCustomersServed;
				case "Serve":
					return CircusCustomersServed;
				default:
					return Buildings.Count(b => b.Type == targetID);
			}
		}

		/// <summary>
		/// Three tasks, one per character. A new task for a character that had one keeps the
		/// character; the first task of a level-1 player is the tutorial's and cannot be cancelled.
		/// </summary>
		public void FillTasks(double now)
		{
			while (Tasks.Count < 3)
			{
				int character = Enumerable.Range(0, 6).First(c => Tasks.All(t => t.CharacterID != c));
				Tasks.Add(NewTask(character, now));
			}
		}

		public TaskState NewTask(int characterID, double readyAt)
		{
			TaskState task = new TaskState { ID = NextCustomersID(), CharacterID = characterID, ReadyAt = readyAt };
			int level = Level;
			bool first = TasksGiven++ == 0;
			int kind = first ? 0 : CustomersRandom.Next(4);
			switch (kind)
			{
				case 1:
					task.Type = "Customer";
					task.Goal = CustomersRandom.Next(1, 4);
					break;
				case 2:
					task.Type = "Serve";
					task.Goal = CustomersRandom.Next(2, 6);
					break;
				case 3:
					task.Type = "BuildField";
					task.TargetID = FieldType;
					task.Goal = 1;
					break;
				default:
					ItemConfig item = PickWantedItem();
					task.Type = "Produce";
					task.TargetID = item.ID;
					task.Goal = CustomersRandom.Next(2, 5 + level);
					task.IsTutorial = first && level == 1;
					break;
			}
			// Produce counts the stock itself (and takes it); the others count what comes after now.
			task.Base = task.Type == "Produce" ? 0 : TaskCount(task.Type, task.TargetID);
			switch (CustomersRandom.Next(4))
			{
				case 0:
					task.RewardID = -1;
					task.RewardAmount = 5 * level + task.Goal;
					break;
				case 1:
					task.RewardID = -3;
					task.RewardAmount = 1;
					break;
				case 2:
					List<ItemConfig> tools = Items.Where(i => i.Category == "tool" && i.Level <= level).ToList();
					task.RewardID = tools[CustomersRandom.Next(tools.Count)].ID;
					task.RewardAmount = 1;
					break;
				default:
					task.RewardID = -2;
					task.RewardAmount = 20 * level + 10 * task.Goal;
					break;
			}
			return task;
		}

		// ---- Story quests ----

		/// <summary>
		/// Opens the quests of the player's level and marks those whose goals are met as finished.
		/// </summary>
		public void UpdateStoryQuests()
		{
			int level = Level;
			foreach (StoryQuestConfig config in StoryQuests.Where(q => q.Level <= level))
			{
				StoryQuestState record = StoryQuestRecords.FirstOrDefault(r => r.QuestID == config.QuestID);
				if (record == null)
				{
					record = new StoryQuestState { ID = NextCustomersID(), QuestID = config.QuestID };
					StoryQuestRecords.Add(record);
				}
				record.Finished = record.Finished || config.Goals.All(g => StoryGoalHave(g) >= g.Amount);
			}
		}

		/// <summary>What the player has of a goal: the item's stock, or buildings of the type.</summary>
		public int StoryGoalHave(StoryQuestGoal goal)
		{
			return goal.Type == "item" ? Amount(goal.ID) : Buildings.Count(b => b.Type == goal.ID);
		}

		// ---- Pets and wildlife ----

		public static PetConfig PetConfigOf(string type)
		{
			return PetConfigs.FirstOrDefault(c => c.Type == type);
		}

		/// <summary>
		/// Pays what the pets dug up: each full interval they were awake since the last payout.
		/// </summary>
		public int PayPets(double now)
		{
			int paid = 0;
			foreach (PetState pet in Pets)
			{
				PetConfig config = PetConfigOf(pet.Type);
				double end = Math.Min(now, pet.AwakeUntil);
				int intervals = end > pet.LastPayout ? (int)((end - pet.LastPayout) / config.MoneyInterval) : 0;
				if (intervals > 0)
				{
					paid += intervals * config.MoneyAmount;
					pet.LastPayout += intervals * config.MoneyInterval;
				}
				if (pet.AwakeUntil <= now && pet.LastPayout < pet.AwakeUntil)
				{
					pet.LastPayout = pet.AwakeUntil;
				}
			}
			Money += paid;
			return paid;
		}

		/// <summary>The wildlife quest: the first (a cat) is there at once.</summary>
		public WildlifeQuestState CurrentWildlifeQuest(double now)
		{
			if (WildlifeQuest == null)
			{
				WildlifeQuest = new WildlifeQuestState { Type = "cat", ReadyAt = now };
			}
			return WildlifeQuest;
		}
	}
}
