// Stand-in for the game's server: the player's social side and account extras. The few other players
// the server knows (each with a small farm of its own), the relations to them, visits and their pins,
// the daily friend rewards, messages, gifts, tip settings, saved stats and achievement rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	public enum Relation
	{
		None,
		Friend,
		/// <summary>The player asked them to be friends and they have not answered.</summary>
		InviteSent,
		/// <summary>They asked the player to be friends.</summary>
		InviteReceived
	}

	/// <summary>Another player the server knows, as the player sees them.</summary>
	public class KnownPlayer
	{
		public int ID;
		public string Name;
		public int Avatar;
		/// <summary>Their own farm and totals, loaded when the player visits them.</summary>
		public PlayerState Farm;
		public int Quests;
		public int Tasks;
		/// <summary>They take no friend requests or messages from anybody.</summary>
		public bool BlocksRequests;
		public bool BlocksMessages;
		/// <summary>They come to the player's farm every that many days (0: never).</summary>
		public int VisitsPlayerEvery;

		public Relation Relation;
		/// <summary>Day number (days since 1970) the friendship began; 0 for an old one.</summary>
		public long FriendSince;
		/// <summary>The player blocked their friend requests or their messages.</summary>
		public bool BlockedRequests;
		public bool BlockedMessages;
		/// <summary>Pins the player cleared on their farm, per day ("yyyy-MM-dd").</summary>
		public readonly Dictionary<string, int> PinsCleared = new Dictionary<string, int>();

		public int Level
		{
			get { return Farm.Level; }
		}

		public bool Blocked
		{
			get { return BlockedRequests || BlockedMessages; }
		}

		public int Cleared(string day)
		{
			int pins;
			return PinsCleared.TryGetValue(day, out pins) ? pins : 0;
		}

		/// <summary>True when they came to the player's farm on that day, as friends.</summary>
		public bool VisitedPlayer(long dayNumber)
		{
			return Relation == Relation.Friend && VisitsPlayerEvery > 0 && dayNumber >= FriendSince && dayNumber % VisitsPlayerEvery == 0;
		}
	}

	public class Message
	{
		public int ID;
		/// <summary>0 for the game's own messages, whose subject and text are translation keys.</summary>
		public int FromID;
		public string FromName;
		public int ToID;
		public string ToName;
		public string Subject;
		public string Text;
		public int Timestamp;
		public bool IsNew = true;
		public bool DeletedBySender;
		public bool DeletedByReceiver;
	}

	/// <summary>A present waiting on the farm: what opening it gives.</summary>
	public class Gift
	{
		public int ID;
		public int Money;
		public int Coins;
		public Dictionary<int, int> Items = new Dictionary<int, int>();

		/// <summary>A building type won elsewhere (events, chests, packs); 0 for none.</summary>
		public int Structure;
	}

	/// <summary>One card of a day's friend rewards: ItemID -3 diamonds, -2 money, -1 experience, else an item.</summary>
	public class FriendReward
	{
		public int ID;
		public int ItemID;
		public int Amount;
		public bool Opened;
	}

	public class FriendRewardDay
	{
		public List<FriendReward> Rewards = new List<FriendReward>();
		public bool Claimed;
		public int HeartsSpent;
		public int BoughtCards;
	}

	/// <summary>An achievement with the goal and reward of each of its levels.</summary>
	public class AchievementConfig
	{
		public string Name;
		public int[] Goals;
		public int[] Exp;
		public int[] Money;
		public int[] Coins;
	}

	public partial class PlayerState
	{
		/// <summary>The tutorial friend every player starts with; it has this id.</summary>
		public const int TutorialFriendID = 0;
		/// <summary>Pins on a friend's farm per day, each worth HeartsPerPin hearts.</summary>
		public const int PinsPerVisit = 3;
		public const int HeartsPerPin = 3;
		/// <summary>Hearts a friend's own visit to the player's farm brings.</summary>
		public const int HeartsPerFriendVisit = 2;
		/// <summary>Hearts a day needs for each free reward card.</summary>
		public static readonly int[] FreeCardHearts = { 8, 18, 32 };
		public const int CardCoins = 5;
		/// <summary>Coins to clear the pins of one friend without going there.</summary>
		public const int FinishVisitCoins = 2;
		public const int MessagesPerPage = 10;
		public const int HighscorePerPage = 10;
		/// <summary>Avatars are numbered from 0 to AvatarCount - 1.</summary>
		public const int AvatarCount = 10;

		public static readonly List<AchievementConfig> Achievements = new List<AchievementConfig>
		{
			new AchievementConfig { Name = "Level", Goals = new[] { 5, 10, 15 }, Exp = new[] { 0, 0, 0 }, Money = new[] { 200, 500, 1000 }, Coins = new[] { 1, 2, 5 } },
			new AchievementConfig { Name = "Visitors", Goals = new[] { 20, 100, 500 }, Exp = new[] { 10, 30, 100 }, Money = new[] { 100, 300, 800 }, Coins = new[] { 0, 1, 3 } },
			new AchievementConfig { Name = "Friends", Goals = new[] { 2, 4, 8 }, Exp = new[] { 10, 20, 50 }, Money = new[] { 0, 0, 0 }, Coins = new[] { 1, 2, 4 } },
			new AchievementConfig { Name = "Structures", Goals = new[] { 5, 10, 20 }, Exp = new[] { 15, 40, 100 }, Money = new[] { 150, 400, 900 }, Coins = new[] { 0, 0, 2 } },
			new AchievementConfig { Name = "Messages", Goals = new[] { 1, 10, 50 }, Exp = new[] { 5, 15, 40 }, Money = new[] { 50, 150, 400 }, Coins = new[] { 0, 1, 2 } }
		};

		public int FriendSlots = 5;
		public int FriendSlotsBought;
		public bool BlockFriendRequests;
		public bool BlockMessages;
		/// <summary>Tasks the player finished; task__finishTask counts them.</summary>
		public int TasksCompleted;
		/// <summary>The friend whose farm the player is on; null at home.</summary>
		public int? VisitingID;
		public readonly Dictionary<string, FriendRewardDay> FriendRewardDays = new Dictionary<string, FriendRewardDay>();
		/// <summary>Tip settings by tip type: 1 on, 0 off. A tip the player never set is on.</summary>
		public readonly Dictionary<string, int> TipSettings = new Dictionary<string, int>();
		/// <summary>Counts of the game's statistics events by type.</summary>
		public readonly Dictionary<string, int> SavedStats = new Dictionary<string, int>();
		/// <summary>Achievement levels whose reward was given, as "name:level".</summary>
		public readonly HashSet<string> RewardedAchievements = new HashSet<string>();
		public readonly List<Gift> Gifts = new List<Gift>();
		public int MessagesSent;

		private List<KnownPlayer> others;
		private List<Message> messages;

		/// <summary>
		/// The other players the server knows: the tutorial friend, an old friend, a player who asked
		/// to be friends and two strangers.
		/// </summary>
		public List<KnownPlayer> Others
		{
			get
			{
				if (others == null)
				{
					others = new List<KnownPlayer>
					{
						new KnownPlayer { ID = TutorialFriendID, Name = "Wizard", Avatar = 0, Farm = NewFarm(TutorialFriendID, "Wizard", 60), Relation = Relation.Friend, VisitsPlayerEvery = 1, BlocksRequests = true, BlocksMessages = true },
						new KnownPlayer { ID = 5001, Name = "Clara", Avatar = 4, Farm = NewFarm(5001, "Clara", 1900), Quests = 12, Tasks = 30, Relation = Relation.Friend, VisitsPlayerEvery = 2 },
						new KnownPlayer { ID = 5002, Name = "Bruno", Avatar = 7, Farm = NewFarm(5002, "Bruno", 300), Quests = 3, Tasks = 6, Relation = Relation.InviteReceived, VisitsPlayerEvery = 1 },
						new KnownPlayer { ID = 5003, Name = "Dora", Avatar = 9, Farm = NewFarm(5003, "Dora", 5200), Quests = 25, Tasks = 70, VisitsPlayerEvery = 3 },
						new KnownPlayer { ID = 5004, Name = "Emil", Avatar = 2, Farm = NewFarm(5004, "Emil", 140), Quests = 1, Tasks = 2, BlocksRequests = true }
					};
				}
				return others;
			}
		}

		/// <summary>
		/// Messages to and from the player, oldest first. The first time they are asked for (at the
		/// server time now) the game's welcome and a line from the old friend are waiting.
		/// </summary>
		public List<Message> Messages(int now)
		{
			if (messages == null)
			{
				messages = new List<Message>
				{
					new Message { ID = 1, FromID = 0, FromName = "System", ToID = ID, ToName = Name, Subject = "messages_welcome_subject", Text = "messages_welcome_body", Timestamp = now },
					new Message { ID = 2, FromID = 5001, FromName = "Clara", ToID = ID, ToName = Name, Subject = "Hello neighbour", Text = "Welcome to the fairground! Come and visit my circus.", Timestamp = now }
				};
			}
			return messages;
		}

		private static PlayerState NewFarm(int id, string name, int points)
		{
			PlayerState farm = new PlayerState { ID = id, Name = name, Points = points, Visitors = 10 + points / 20 };
			return farm;
		}

		public KnownPlayer Other(int id)
		{
			KnownPlayer player = Others.FirstOrDefault(p => p.ID == id);
			if (player == null)
			{
				throw new ServerError("badValue", "no player " + id);
			}
			return player;
		}

		public KnownPlayer OtherByName(string name)
		{
			return Others.FirstOrDefault(p => p.ID != TutorialFriendID && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerable<KnownPlayer> Friends
		{
			get { return Others.Where(p => p.Relation == Relation.Friend); }
		}

		/// <summary>How the player and a friend stand with visits on that day: the game's VisitStatus.</summary>
		public static int VisitStatus(KnownPlayer friend, string day, long dayNumber)
		{
			bool playerVisited = friend.Cleared(day) >= PinsPerVisit;
			bool friendVisited = friend.VisitedPlayer(dayNumber);
			if (playerVisited && friendVisited)
			{
				return 3;
			}
			if (playerVisited)
			{
				return 1;
			}
			if (friendVisited)
			{
				return 2;
			}
			return friend.FriendSince == dayNumber ? 4 : 0;
		}

		/// <summary>A player as the game's RelatedPlayer takes it.</summary>
		public static JObject RelatedJson(KnownPlayer other, string day, long dayNumber)
		{
			return new JObject
			{
				{ "id", other.ID },
				{ "name", other.Name },
				{ "avatar", other.Avatar },
				{ "level", other.Level },
				{ "points", other.Farm.Points },
				{ "blocked", other.Blocked },
				{ "visit", other.Relation == Relation.Friend ? VisitStatus(other, day, dayNumber) : 0 }
			};
		}

		/// <summary>Friends whose pins the player has not cleared today (and who are not new today).</summary>
		public List<KnownPlayer> UnvisitedFriends(string day, long dayNumber)
		{
			return Friends.Where(f =>
			{
				int status = VisitStatus(f, day, dayNumber);
				return status == 0 || status == 2;
			}).ToList();
		}

		/// <summary>Hearts of a day: from the pins cleared and from friends who came.</summary>
		public int Hearts(string day, long dayNumber)
		{
			return Others.Sum(p => p.Cleared(day)) * HeartsPerPin + Friends.Count(f => f.VisitedPlayer(dayNumber)) * HeartsPerFriendVisit;
		}

		public static int FreeCards(int hearts)
		{
			return FreeCardHearts.Count(h => hearts >= h);
		}

		/// <summary>
		/// The friend rewards of a day: six cards, made the first time the day is asked for from the
		/// item catalogue, so each day deals different ones.
		/// </summary>
		public FriendRewardDay RewardDay(string day, long dayNumber)
		{
			FriendRewardDay rewardDay;
			if (!FriendRewardDays.TryGetValue(day, out rewardDay))
			{
				rewardDay = new FriendRewardDay();
				List<ItemConfig> items = Items.Where(i => i.Level <= Level && i.EventID == 0).ToList();
				Random random = new Random((int)(dayNumber * 31 + ID));
				rewardDay.Rewards.Add(new FriendReward { ItemID = -2, Amount = 50 * Level + random.Next(5) * 10 });
				rewardDay.Rewards.Add(new FriendReward { ItemID = -1, Amount = 5 + random.Next(6) });
				rewardDay.Rewards.Add(new FriendReward { ItemID = -3, Amount = 1 });
				for (int i = 0; i < 3; i++)
				{
					ItemConfig item = items[random.Next(items.Count)];
					rewardDay.Rewards.Add(new FriendReward { ItemID = item.ID, Amount = 1 + random.Next(3) });
				}
				for (int i = 0; i < rewardDay.Rewards.Count; i++)
				{
					rewardDay.Rewards[i].ID = i + 1;
				}
				FriendRewardDays[day] = rewardDay;
			}
			return rewardDay;
		}

		/// <summary>Buildings the player put up: not the obstacles, ruins, blockers and eggs the land came with.</summary>
		public int StructureCount()
		{
			string[] land = { "obstacle", "ruin", "blocker", "easteregg" };
			return Buildings.Count(b => b.Config != null && !land.Contains(b.Config.BaseType));
		}

		/// <summary>How far the player is with an achievement.</summary>
		public int AchievementAmount(string name)
		{
			switch (name)
			{
				case "Level":
					return Level;
				case "Visitors":
					return Visitors;
				case "Friends":
					return Friends.Count(f => f.ID != TutorialFriendID);
				case "Structures":
					return StructureCount();
				case "Messages":
					return MessagesSent;
				default:
					return 0;
			}
		}

		public int FinishedAchievementLevels()
		{
			return Achievements.Sum(a => a.Goals.Count(g => AchievementAmount(a.Name) >= g));
		}

		/// <summary>Gives the money, coins, items and experience of a reward; the changes go in the reply.</summary>
		public void GiveReward(JObject reply, int money, int coins, int points, Dictionary<int, int> items)
		{
			Money += money;
			Coins += coins;
			if (items != null)
			{
				foreach (KeyValuePair<int, int> item in items)
				{
					ChangeItem(reply, item.Key, item.Value);
				}
			}
			if (points > 0)
			{
				AddPoints(reply, points);
			}
		}

		public JObject SettingsJson()
		{
			return new JObject { { "blockFriendRequests", BlockFriendRequests }, { "blockMessages", BlockMessages } };
		}
	}
}
