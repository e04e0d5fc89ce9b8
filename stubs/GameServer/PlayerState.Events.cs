// Stand-in for the game's server: the player's part in the events (collect events and friend reward
// events), the advent calendar, the treasure chests of the confetti fountain, the dolphin show, the
// shop's offers and packs, the coin exchange, the payment packages and the record of the purchases
// the payment validation confirmed. Everything that runs for a while is placed in time from the
// moment the player first asks for it (StartEvents); all timers are end times in server seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	/// <summary>What a milestone, calendar door, chest, card set, pack or purchase gives.</summary>
	public class RewardContent
	{
		public int Money;
		public int Coins;
		public int Experience;
		public Dictionary<int, int> Items = new Dictionary<int, int>();
		/// <summary>Structure (building) types; they reach the farm as gifts.</summary>
		public List<int> Structures = new List<int>();

		public RewardContent Copy()
		{
			return new RewardContent { Money = Money, Coins = Coins, Experience = Experience, Items = new Dictionary<int, int>(Items), Structures = new List<int>(Structures) };
		}

		public void Add(RewardContent other)
		{
			Money += other.Money;
			Coins += other.Coins;
			Experience += other.Experience;
			foreach (KeyValuePair<int, int> item in other.Items)
			{
				int amount;
				Items.TryGetValue(item.Key, out amount);
				Items[item.Key] = amount + item.Value;
			}
			Structures.AddRange(other.Structures);
		}

		public JArray ItemsJson()
		{
			return new JArray(Items.Select(i => new JObject { { "item", i.Key }, { "amount", i.Value } }));
		}
	}

	public class CollectMilestoneState
	{
		public int Tier;
		public int Amount;
		public RewardContent Reward;
	}

	/// <summary>One card of a friend reward event: Reward -3 diamonds, -2 money, -1 experience, else an item.</summary>
	public class EventCardState
	{
		public int ID;
		public int Reward;
		public int Amount;
		public bool Opened;
	}

	/// <summary>
	/// An event: a collect event (the player hands in ItemID for milestone rewards) or a friend
	/// reward event (points open reward cards). It runs from Start to End; its rewards can be
	/// claimed once, after which it is over.
	/// </summary>
	public class EventState
	{
		public const string Collect = "collect";
		public const string FriendReward = "friendReward";

		public int ID;
		public string Name;
		public string Type;
		public double Start;
		public double End;
		public bool Claimed;

		public int ItemID;
		public int Collected;
		public List<CollectMilestoneState> Milestones = new List<CollectMilestoneState>();

		public int Points;
		public List<EventCardState> Cards = new List<EventCardState>();
		public List<int> RewardLevels = new List<int>();
		/// <summary>Cards turned for diamonds so far; each one costs more.</summary>
		public int BoughtCards;

		public double Remaining(double now)
		{
			return Math.Max(0, End - now);
		}

		/// <summary>Cards the points allow to turn without diamonds.</summary>
		public int FreeCards
		{
			get { return RewardLevels.Count(l => Points >= l); }
		}

		public int CardPrice
		{
			get { return PlayerState.EventCardCoins * (BoughtCards + 1); }
		}
	}

	public class CalendarDoorState
	{
		public int ID;
		public int Day;
		public string Month;
		public int X;
		public int Y;
		public int Size;
		public bool Opened;
		public RewardContent Reward;
	}

	/// <summary>An advent calendar: door n can be opened free on day n, earlier doors for diamonds.</summary>
	public class CalendarState
	{
		public int ID;
		public double Start;
		public int Days;
		public int Rows;
		public int Lines;
		public int PremiumOpenCost;
		public string Background;
		public string Foreground;
		public List<CalendarDoorState> Doors = new List<CalendarDoorState>();

		public double End
		{
			get { return Start + Days * 86400.0; }
		}

		public bool Running(double now)
		{
			return now >= Start && now < End;
		}

		/// <summary>Today's door: 1 on the first day, Days on the last.</summary>
		public int CurrentDoor(double now)
		{
			return Math.Max(1, Math.Min(Days, (int)Math.Floor((now - Start) / 86400.0) + 1));
		}
	}

	/// <summary>
	/// The dolphin show. The tank is renovated once (items and money, or diamonds, then a wait);
	/// then show after show asks for two goods, plays once they are in, pays its reward in eight
	/// parts and rests for a cooldown before the next one.
	/// </summary>
	public class DolphinShowState
	{
		public bool RenovationStarted;
		public double RenovationEnd;
		public bool RenovationDone;

		public bool HasShow;
		public int ShowCount;
		public int ItemA;
		public int NeedA;
		public int HaveA;
		public int ItemB;
		public int NeedB;
		public int HaveB;
		public int RewardMoney;
		public int RewardPoints;
		public bool Finished;
		public int Rewarded;
		/// <summary>Until then the goods can be delivered; a show not ready by then is replaced.</summary>
		public double Deadline;
		public double CooldownEnd;

		public bool Ready
		{
			get { return HaveA >= NeedA && HaveB >= NeedB; }
		}
	}

	/// <summary>
	/// A store package the game sells for real money, as the payment module is configured with it.
	/// Diamond packs credit BonusValue diamonds, money packs IngameCurrency money, offer packs their
	/// Content.
	/// </summary>
	public class PaymentPackage
	{
		public string PackageId;
		public string Type = "Consumable";
		public int Value;
		public int BonusValue;
		public string Tier = string.Empty;
		public bool IsBonusOffer;
		public int IngameCurrency;
		public List<int> BonusItems = new List<int>();
		public RewardContent Content = new RewardContent();
		/// <summary>Diamond packs get the payment bonus and count for the first payment bonus.</summary>
		public bool IsDiamondPack;
	}

	/// <summary>
	/// An offer pack of the shop (sold through the store as PackageId), or an offer the game only
	/// announces, which no payment package sells (the double-care event, PlayerState.CareEventID).
	/// </summary>
	public class OfferPackState
	{
		public string PackageId;
		/// <summary>The store price in cents.</summary>
		public int Price;
		public int Design;
		/// <summary>The player level it is offered from.</summary>
		public int Level;
		public double Start;
		/// <summary>0: no time limit.</summary>
		public double End;
		public bool Bought;
	}

	/// <summary>The directors' package: a store package offered for a while from a level on.</summary>
	public class NewPaymentOfferState
	{
		public int ID;
		public string PackageId;
		public int Level;
		public List<int> SpecialStructures = new List<int>();
		public float FakePrice;
		public float RealPrice;
		public double Start;
		public double End;
		public bool Bought;
	}

	/// <summary>The structure pack bought with diamonds while it runs.</summary>
	public class StructurePackState
	{
		public int ID;
		public int MainStructure;
		public int Discount;
		public int Level;
		public int Coins;
		public RewardContent Content;
		public double Start;
		public double End;
		public bool Bought;
	}

	/// <summary>
	/// A payment bonus: a diamond purchase of a package of at least PackageMinimum (its Value)
	/// while it runs gives IngameCurrency more diamonds and the structure ContentID; the structure
	/// alone can also be bought for CoinsPrice diamonds.
	/// </summary>
	public class PaymentBonusState
	{
		public int ContentID;
		public int CoinsPrice;
		public int IngameCurrency;
		public int PackageMinimum;
		public string ImageUrl = string.Empty;
		public double End;
		public bool Used;
	}

	/// <summary>A diamonds-for-money package of the coin exchange.</summary>
	public class CoinPackageConfig
	{
		public int ID;
		public int Coins;
		public int Money;
		public int Special;
		public int BonusAmount;
		public int BonusPercent;
	}

	/// <summary>A purchase the payment validation confirmed, with what it credited.</summary>
	public class PurchaseRecord
	{
		public string TransactionID;
		public string PackageId;
		public double Time;
		public RewardContent Credited;
		public bool FirstPayment;
		/// <summary>Told to the game by user__afterPayment (each purchase is told once).</summary>
		public bool Reported;
	}

	public partial class PlayerState
	{
		/// <summary>Coins for the first card of a friend reward event bought with diamonds.</summary>
		public const int EventCardCoins = 3;
		public const int DolphinUnlockVisitors = 50;
		public const int DolphinRenovationMoney = 400;
		public const int DolphinRenovationCoins = 25;
		public const int DolphinRenovationTime = 4 * 3600;
		public const int DolphinShowTime = 24 * 3600;
		public const int DolphinCooldown = 8 * 3600;
		public const int DolphinExtendTime = 4 * 3600;
		public const int DolphinExtendCoins = 5;
		/// <summary>A show pays its reward in this many parts, one per spectator.</summary>
		public const int DolphinRewardParts = 8;
		/// <summary>Money the coin exchange pays for one diamond.</summary>
		public const int ExchangeRate = 250;

		public static readonly Dictionary<int, int> DolphinRenovationItems = new Dictionary<int, int> { { 20, 3 }, { 21, 3 } };

		public static readonly List<CoinPackageConfig> CoinPackages = new List<CoinPackageConfig>
		{
			new CoinPackageConfig { ID = 1, Coins = 10, Money = 10 * ExchangeRate },
			new CoinPackageConfig { ID = 2, Coins = 50, Money = 50 * ExchangeRate * 110 / 100, BonusAmount = 50 * ExchangeRate / 10, BonusPercent = 10 },
			new CoinPackageConfig { ID = 3, Coins = 100, Money = 100 * ExchangeRate * 125 / 100, BonusAmount = 100 * ExchangeRate / 4, BonusPercent = 25, Special = 1 }
		};

		/// <summary>The store packages, as the payment module is set up with them.</summary>
		public static readonly List<PaymentPackage> PaymentPackages = new List<PaymentPackage>
		{
			new PaymentPackage { PackageId = "diamonds01", Value = 20, BonusValue = 20, Tier = "1", IsDiamondPack = true },
			new PaymentPackage { PackageId = "diamonds02", Value = 50, BonusValue = 55, Tier = "2", IsDiamondPack = true },
			new PaymentPackage { PackageId = "diamonds03", Value = 110, BonusValue = 130, Tier = "3", IsDiamondPack = true },
			new PaymentPackage { PackageId = "money01", IngameCurrency = 15000, Tier = "1" },
			new PaymentPackage { PackageId = "money02", IngameCurrency = 40000, Tier = "2" },
			new PaymentPackage { PackageId = "moneyspecial01", IngameCurrency = 20000, Tier = "1", IsBonusOffer = true },
			new PaymentPackage
			{
				PackageId = "starterpaket", Tier = "1", IsBonusOffer = true,
				Content = new RewardContent { Money = 5000, Coins = 50, Items = new Dictionary<int, int> { { 20, 5 }, { 21, 5 }, { 22, 3 }, { 4, 10 }, { 5, 10 }, { 6, 10 } }, Structures = new List<int> { 21 } }
			},
			new PaymentPackage
			{
				PackageId = "directorspackage01", Tier = "3", IsBonusOffer = true,
				Content = new RewardContent { Money = 20000, Coins = 150, Items = new Dictionary<int, int> { { 20, 10 }, { 21, 10 }, { 22, 10 } }, Structures = new List<int> { 35, 21 } }
			}
		};

		/// <summary>The first purchase ever adds this structure; FirstPaymentValue is its worth in diamonds.</summary>
		public const int FirstPaymentStructure = 35;
		public const int FirstPaymentValue = 40;

		/// <summary>The secret the payment module signs its validation requests with.</summary>
		public string PaymentSecret = "SECRET_KEY_PLACEHOLDER";
		public string PaymentSalt = "SALT_PLACEHOLDER";

		/// <summary>The server time the player's events, calendar and offers were placed from; null before.</summary>
		public double? EventsStart;
		public readonly List<EventState> Events = new List<EventState>();
		public readonly List<CalendarState> Calendars = new List<CalendarState>();
		public int TreasureChest = 1;
		public readonly DolphinShowState Dolphin = new DolphinShowState();
		public readonly List<OfferPackState> OfferPacks = new List<OfferPackState>();
		public NewPaymentOfferState NewPaymentOffer;
		public StructurePackState StructurePack;
		public readonly List<PaymentBonusState> PaymentBonuses = new List<PaymentBonusState>();
		public readonly List<PurchaseRecord> Purchases = new List<PurchaseRecord>();
		/// <summary>
		/// Structure types won here (events, calendar, chests, packs, purchases) that still have to
		/// reach the farm as gifts.
		/// </summary>
		public readonly List<int> GiftStructures = new List<int>();

		/// <summary>
		/// The offer of the double-care event, from level 6: while it runs, care counts twice toward
		/// training.
		/// </summary>
		public const string CareEventID = "careEvent_1";

		/// <summary>
		/// Places the events, the calendar and the offers in time the first time they are asked for:
		/// a harvest collect event for a week, a friend reward event for five days, a 24-day calendar,
		/// the starter pack and the double-care event for three days, the directors' package and the
		/// structure pack for two days and a payment bonus for a day.
		/// </summary>
		public void StartEvents(double now)
		{
			if (EventsStart.HasValue)
			{
				return;
			}
			EventsStart = now;
			Events.Add(new EventState
			{
				ID = 1, Name = "harvestfestival", Type = EventState.Collect, Start = now, End = now + 7 * 86400, ItemID = 1,
				Milestones = new List<CollectMilestoneState>
				{
					new CollectMilestoneState { Tier = 1, Amount = 20, Reward = new RewardContent { Money = 500 } },
					new CollectMilestoneState { Tier = 2, Amount = 50, Reward = new RewardContent { Coins = 5 } },
					new CollectMilestoneState { Tier = 3, Amount = 100, Reward = new RewardContent { Items = new Dictionary<int, int> { { 22, 5 } } } },
					new CollectMilestoneState { Tier = 4, Amount = 200, Reward = new RewardContent { Money = 1000, Structures = new List<int> { 35 } } }
				}
			});
			Events.Add(new EventState
			{
				ID = 2, Name = "decoparty", Type = EventState.FriendReward, Start = now, End = now + 5 * 86400,
				RewardLevels = new List<int> { 10, 25, 45 },
				Cards = new List<EventCardState>
				{
					new EventCardState { ID = 1, Reward = -2, Amount = 300 },
					new EventCardState { ID = 2, Reward = -1, Amount = 25 },
					new EventCardState { ID = 3, Reward = -3, Amount = 3 },
					new EventCardState { ID = 4, Reward = 20, Amount = 3 },
					new EventCardState { ID = 5, Reward = 21, Amount = 3 },
					new EventCardState { ID = 6, Reward = 22, Amount = 2 }
				}
			});
			CalendarState calendar = new CalendarState
			{
				ID = 1, Start = now, Days = 24, Rows = 6, Lines = 4, PremiumOpenCost = 10,
				Background = "calendar/calendar_1_background.png", Foreground = "calendar/calendar_1_foreground.png"
			};
			for (int day = 1; day <= calendar.Days; day++)
			{
				calendar.Doors.Add(new CalendarDoorState
				{
					ID = day, Day = day, Month = "month_12",
					X = (day - 1) % calendar.Rows, Y = (day - 1) / calendar.Rows,
					Size = day == calendar.Days ? 3 : 0,
					Reward = CalendarReward(day, calendar.Days)
				});
			}
			Calendars.Add(calendar);
			OfferPacks.Add(new OfferPackState { PackageId = "starterpaket", Price = 499, Design = 1, Start = now, End = now + 3 * 86400 });
			OfferPacks.Add(new OfferPackState { PackageId = CareEventID, Design = 1, Level = 6, Start = now, End = now + 3 * 86400 });
			NewPaymentOffer = new NewPaymentOfferState
			{
				ID = 1, PackageId = "directorspackage01", Level = 10, SpecialStructures = new List<int> { 35 },
				FakePrice = 49.99f, RealPrice = 19.99f, Start = now, End = now + 2 * 86400
			};
			StructurePack = new StructurePackState
			{
				ID = 1, MainStructure = 21, Discount = 30, Level = 2, Coins = 60, Start = now, End = now + 2 * 86400,
				Content = new RewardContent { Items = new Dictionary<int, int> { { 20, 5 }, { 21, 5 } }, Structures = new List<int> { 21, 35 } }
			};
			PaymentBonuses.Add(new PaymentBonusState { ContentID = 35, CoinsPrice = 40, IngameCurrency = 10, PackageMinimum = 50, End = now + 86400 });
		}

		/// <summary>
		/// A door's gift: money on most days, diamonds every sixth day, tools every fourth,
		/// experience every fifth and a structure behind the last door.
		/// </summary>
		private static RewardContent CalendarReward(int day, int days)
		{
			RewardContent reward = new RewardContent();
			if (day == days)
			{
				reward.Structures.Add(21);
				reward.Coins = 10;
			}
			else if (day % 6 == 0)
			{
				reward.Coins = day / 6 * 2;
			}
			else if (day % 5 == 0)
			{
				reward.Experience = 10 * day;
			}
			else if (day % 4 == 0)
			{
				reward.Items[20 + day / 4 % 3] = 2;
			}
			else
			{
				reward.Money = 100 + 25 * day;
			}
			return reward;
		}

		/// <summary>
		/// Gives a reward: totals, items (noted in the reply), experience (level-ups in the reply);
		/// structures wait as gifts.
		/// </summary>
		public void Grant(JObject reply, RewardContent content)
		{
			Money += content.Money;
			Coins += content.Coins;
			foreach (KeyValuePair<int, int> item in content.Items)
			{
				ChangeItem(reply, item.Key, item.Value);
			}
			if (content.Experience > 0)
			{
				AddPoints(reply, content.Experience);
			}
			GiftStructures.AddRange(content.Structures);
		}

		public EventState Event(int id)
		{
			EventState e = Events.FirstOrDefault(ev => ev.ID == id);
			if (e == null)
			{
				throw new ServerError("badValue", "no event " + id);
			}
			return e;
		}

		/// <summary>
		/// Points for the friend reward events running at the server time now; they come from the
		/// player's friends (their visits and the pins the player clears on their farms).
		/// </summary>
		public void AddFriendRewardEventPoints(double now, int points)
		{
			foreach (EventState e in Events.Where(ev => ev.Type == EventState.FriendReward && !ev.Claimed && ev.Start <= now && now < ev.End))
			{
				e.Points += points;
			}
		}

		public CalendarState Calendar(int id)
		{
			CalendarState calendar = Calendars.FirstOrDefault(c => c.ID == id);
			if (calendar == null)
			{
				throw new ServerError("badValue", "no calendar " + id);
			}
			return calendar;
		}

		// ---- Treasure chests ----

		/// <summary>Confetti the chest of that number needs: 100, then 50 more for each chest, at most 400.</summary>
		public static int ChestNeed(int chest)
		{
			return Math.Min(400, 100 + 50 * (chest - 1));
		}

		/// <summary>
		/// What the chest of that number holds; the chests take turns: money, diamonds, experience,
		/// a tool, a structure.
		/// </summary>
		public static RewardContent ChestReward(int chest)
		{
			RewardContent reward = new RewardContent();
			switch ((chest - 1) % 5)
			{
				case 0:
					reward.Money = 2000 * ((chest + 4) / 5);
					break;
				case 1:
					reward.Coins = 5 * ((chest + 3) / 5);
					break;
				case 2:
					reward.Experience = 50 * ((chest + 2) / 5);
					break;
				case 3:
					reward.Items[22] = 5;
					break;
				default:
					reward.Structures.Add(35);
					break;
			}
			return reward;
		}

		// ---- Dolphin show ----

		public bool DolphinUnlocked
		{
			get { return Visitors >= DolphinUnlockVisitors; }
		}

		/// <summary>
		/// Brings the show up to the time: once the tank is renovated there is a show; a show not
		/// ready at its deadline and a show whose cooldown ran out make way for a new one.
		/// </summary>
		public void UpdateDolphinShow(double now)
		{
			DolphinShowState d = Dolphin;
			if (!d.RenovationDone)
			{
				return;
			}
			if (!d.HasShow || (!d.Finished && now >= d.Deadline) || (d.Finished && d.Rewarded >= DolphinRewardParts && now >= d.CooldownEnd))
			{
				NewDolphinShow(now);
			}
		}

		/// <summary>
		/// A new show: two of the goods the player can make at the level, taking turns from show to
		/// show, more of them the higher the level; the reward follows their worth.
		/// </summary>
		public void NewDolphinShow(double now)
		{
			DolphinShowState d = Dolphin;
			int level = Level;
			List<ItemConfig> goods = Items.Where(i => i.Category != "tool" && i.Level <= level).OrderBy(i => i.ID).ToList();
			ItemConfig a = goods[d.ShowCount % goods.Count];
			ItemConfig b = goods[(d.ShowCount + 1 + goods.Count / 2) % goods.Count];
			if (b.ID == a.ID)
			{
				b = goods[(goods.IndexOf(a) + 1) % goods.Count];
			}
			d.ShowCount++;
			d.HasShow = true;
			d.ItemA = a.ID;
			d.NeedA = 6 + 2 * level;
			d.HaveA = 0;
			d.ItemB = b.ID;
			d.NeedB = 3 + level;
			d.HaveB = 0;
			d.RewardMoney = (int)Math.Ceiling((a.Value * d.NeedA + b.Value * d.NeedB) * 3f);
			d.RewardPoints = 2 * (d.NeedA + d.NeedB);
			d.Finished = false;
			d.Rewarded = 0;
			d.Deadline = now + DolphinShowTime;
			d.CooldownEnd = 0;
		}

		/// <summary>Diamonds for items bought instead of delivered: a tenth of their worth, at least one.</summary>
		public static int ItemCoins(int itemID, int amount)
		{
			ItemConfig item = Items.First(i => i.ID == itemID);
			return Math.Max(1, (int)Math.Ceiling(item.Value * amount / 10f));
		}

		/// <summary>The game's dolphinStatus: the tank, and the show once the tank is done.</summary>
		public JObject DolphinJson(double now)
		{
			UpdateDolphinShow(now);
			DolphinShowState d = Dolphin;
			JObject status = new JObject
			{
				{ "unlocked", DolphinUnlocked },
				{ "renovation", d.RenovationStarted },
				{ "renovationEnd", d.RenovationStarted ? (int)Math.Ceiling(Math.Max(0, d.RenovationEnd - now)) : 0 },
				{ "renovation_done", d.RenovationDone ? 1 : 0 }
			};
			if (d.RenovationDone && d.HasShow)
			{
				status["showData"] = new JObject
				{
					{ "items", new JArray(new JObject { { "itemID", d.ItemA }, { "have", d.HaveA }, { "need", d.NeedA } }, new JObject { { "itemID", d.ItemB }, { "have", d.HaveB }, { "need", d.NeedB } }) },
					{ "rewards", new JObject { { "money", d.RewardMoney }, { "points", d.RewardPoints } } },
					{ "status", new JObject { { "finished", d.Finished ? 1 : 0 }, { "timeout", Math.Max(0, (d.Finished ? d.CooldownEnd : d.Deadline) - now) }, { "rewarded", d.Rewarded } } }
				};
			}
			return status;
		}

		public bool DoubleCare(double now)
		{
			return OfferPacks.Any(o => o.PackageId == CareEventID && Level >= o.Level && o.Start <= now && now < o.End);
		}

		// ---- Payments ----

		public static PaymentPackage Package(string packageId)
		{
			return PaymentPackages.FirstOrDefault(p => p.PackageId == packageId);
		}

		public PaymentBonusState RunningPaymentBonus(double now)
		{
			return PaymentBonuses.FirstOrDefault(b => !b.Used && b.End > now);
		}

		/// <summary>
		/// Credits a purchase the validation confirmed and records it: the package's diamonds, money
		/// or content, the payment bonus on a big enough diamond pack and the first payment bonus on
		/// the first purchase. An offer pack is bought only once.
		/// </summary>
		public PurchaseRecord CreditPurchase(string transactionID, PaymentPackage package, double now)
		{
			RewardContent credited = package.Content.Copy();
			credited.Coins += package.IsDiamondPack ? package.BonusValue : 0;
			credited.Money += package.IngameCurrency;
			PaymentBonusState bonus = RunningPaymentBonus(now);
			if (package.IsDiamondPack && bonus != null && package.Value >= bonus.PackageMinimum)
			{
				bonus.Used = true;
				credited.Coins += bonus.IngameCurrency;
				credited.Structures.Add(bonus.ContentID);
			}
			bool first = !HasFirstPayment;
			if (first)
			{
				HasFirstPayment = true;
				credited.Structures.Add(FirstPaymentStructure);
			}
			OfferPackState pack = OfferPacks.FirstOrDefault(o => o.PackageId == package.PackageId);
			if (pack != null)
			{
				pack.Bought = true;
			}
			if (NewPaymentOffer != null && NewPaymentOffer.PackageId == package.PackageId)
			{
				NewPaymentOffer.Bought = true;
			}
			JObject changes = new JObject();
			Grant(changes, credited);
			PurchaseRecord record = new PurchaseRecord { TransactionID = transactionID, PackageId = package.PackageId, Time = now, Credited = credited, FirstPayment = first };
			Purchases.Add(record);
			return record;
		}
	}
}
