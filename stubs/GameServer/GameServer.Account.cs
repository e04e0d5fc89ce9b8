// Stand-in for the game's server: the account (login check, migration, removal, profile, name,
// avatar, tutorial step, tips, stats, news, links) and the social side (relations, visits and pins,
// friend rewards, messages, gifts, highscore, achievements). Days are the server clock's UTC dates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
	/// <summary>A news entry the game shows once in a while: times in Unix seconds, the interval in seconds.</summary>
	public class NewsItem
	{
		public int ID;
		public string Type;
		public string Headline;
		public string Text;
		public string Image;
		public int Start;
		public int End;
		public bool Daily;
		public int Interval;
	}

	public partial class GameServer
	{
		/// <summary>Names no player may take.</summary>
		public static readonly string[] ReservedNames = { "admin", "system", "support", "moderator", "gamemaster" };

		private List<NewsItem> news;

		/// <summary>
		/// The news the server hands out: a greeting that shows once a day and the notes of the
		/// running version, both for thirty days from the first time news are asked for.
		/// </summary>
		public List<NewsItem> News
		{
			get
			{
				if (news == null)
				{
					int start = (int)(AccountDayNumber() * 86400);
					news = new List<NewsItem>
					{
						new NewsItem { ID = 1, Type = "standard", Headline = "Welcome to the fairground!", Text = "Visit your friends every day: their pins fill your hearts for the friend rewards.", Image = string.Empty, Start = start, End = start + 30 * 86400, Daily = true },
						new NewsItem { ID = 2, Type = "patch", Headline = "What is new", Text = "Friend rewards now deal six cards a day.", Image = string.Empty, Start = start, End = start + 30 * 86400, Interval = 7 * 86400 }
					};
				}
				return news;
			}
		}

		private long AccountDayNumber()
		{
			return (long)Math.Floor(Now / 86400.0);
		}

		private static string AccountDay(long dayNumber)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddDays(dayNumber).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		/// <summary>The other player a request names in "userID": by id, or by name when it is text.</summary>
		private KnownPlayer AccountNamedPlayer(JObject request)
		{
			JToken token = request["userID"];
			if (token != null && token.Type == JTokenType.String)
			{
				KnownPlayer byName = Player.OtherByName((string)token);
				int id;
				if (byName == null && int.TryParse((string)token, out id))
				{
					byName = Player.Others.FirstOrDefault(p => p.ID == id && id != PlayerState.TutorialFriendID);
				}
				return byName;
			}
			return Player.Other(Int(request, "userID"));
		}

		private JObject AccountWarning(string warning)
		{
			return Player.Warning(warning);
		}

		// ---- account ----

		[Function("user__checkLoginData")]
		private JToken AccountCheckLoginData(JObject request)
		{
			string name = Text(request, "name");
			string password = Text(request, "password");
			if (Player.Password == null || !string.Equals(name, Player.Name, StringComparison.OrdinalIgnoreCase) || password != Player.Password)
			{
				return new JObject { { "valid", false }, { "warning", "wrongLogin" } };
			}
			return new JObject { { "valid", true }, { "name", Player.Name } };
		}

		/// <summary>
		/// Moves the account named by name and password to this login: the key it answers with is
		/// the account's login from now on.
		/// </summary>
		[Function("portal__migrateAccount")]
		private JToken AccountMigrateAccount(JObject request)
		{
			string name = Text(request, "name");
			string password = Text(request, "password");
			if (Player.Password == null || !string.Equals(name, Player.Name, StringComparison.OrdinalIgnoreCase) || password != Player.Password)
			{
				return new JObject { { "warning", "wrongLogin" } };
			}
			string key = Guid.NewGuid().ToString("N");
			Player.DeviceID = key;
			return new JObject { { "ssid", key }, { "name", Player.Name } };
		}

		/// <summary>The account is removed; the next login starts a new player.</summary>
		[Function("portal__removeAccount")]
		private JToken AccountRemoveAccount(JObject request)
		{
			int removed = Player.ID;
			Player = new PlayerState { ID = removed + 1 };
			return new JObject { { "removed", removed } };
		}

		[Function("portal__getPayURL")]
		private JToken AccountGetPayURL(JObject request)
		{
			return new JObject { { "url", Url + "pay?user=" + Player.ID } };
		}

		[Function("user__getSupportLink")]
		private JToken AccountGetSupportLink(JObject request)
		{
			return new JObject { { "url", Url + "support?user=" + Player.ID + "&name=" + Uri.EscapeDataString(Player.Name) } };
		}

		[Function("user__getProfile")]
		private JToken AccountGetProfile(JObject request)
		{
			return new JObject { { "player", Player.ToJson() }, { "settings", Player.SettingsJson() } };
		}

		/// <summary>
		/// The profile's numbers (its "quests" are the trading customers served) with the settings
		/// and what the player's badges count: unread messages, friend requests, friend slots and
		/// the friend rewards of today.
		/// </summary>
		[Function("user__getProfileStats")]
		private JToken AccountGetProfileStats(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			JObject stats = new JObject
			{
				{ "structures", Player.StructureCount() },
				{ "quests", Player.TradingCustomersServed },
				{ "tasks", Player.TasksCompleted },
				{ "achievements", Player.FinishedAchievementLevels() },
				{ "animals", Player.BuildingsOf("stable").Sum(b => Player.AnimalCount(b)) },
				{ "extensions", Math.Max(0, Player.Extensions.Count(e => e.Owned) - 1) },
				{ "decorations", Player.BuildingsOf("decoration").Count() },
				{ "friends", Player.Friends.Count(f => f.ID != PlayerState.TutorialFriendID) }
			};
			return new JObject
			{
				{ "stats", stats },
				{ "settings", Player.SettingsJson() },
				{ "unreadMessages", Player.Messages((int)Now).Count(m => m.ToID == Player.ID && !m.DeletedByReceiver && m.IsNew) },
				{ "openFriendInvites", Player.Others.Count(p => p.Relation == Relation.InviteReceived) },
				{ "friendSlots", Player.FriendSlots },
				{ "friendSlotPrice", AccountSlotPrice() },
				{ "friendPoints", AccountFriendPoints(day, dayNumber) },
				{ "hasFriendReward", AccountHasFriendReward(day, dayNumber) }
			};
		}

		[Function("user__changeName")]
		private JToken AccountChangeName(JObject request)
		{
			string name = Text(request, "name").Trim();
			string warning = null;
			if (name.Length < 3)
			{
				warning = "too short";
			}
			else if (name.Any(c => !char.IsLetterOrDigit(c) && c != '_' && c != '-' && c != ' '))
			{
				warning = "special chars";
			}
			else if (ReservedNames.Any(r => name.IndexOf(r, StringComparison.OrdinalIgnoreCase) >= 0))
			{
				warning = "system";
			}
			else if (Player.Others.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
			{
				warning = "not unique";
			}
			if (warning != null)
			{
				return new JObject { { "warning", warning }, { "name", Player.Name } };
			}
			Player.Name = name;
			return new JObject { { "name", name } };
		}

		[Function("user__changeAvatar")]
		private JToken AccountChangeAvatar(JObject request)
		{
			int avatar = Int(request, "avatar");
			Require(avatar >= 0 && avatar < PlayerState.AvatarCount, "no avatar " + avatar);
			Player.Avatar = avatar;
			return new JObject { { "avatar", avatar } };
		}

		[Function("user__incTutorial")]
		private JToken AccountIncTutorial(JObject request)
		{
			Player.TutorialStep++;
			return new JObject { { "step", Player.TutorialStep } };
		}

		/// <summary>Step 0 marks the tutorial as finished.</summary>
		[Function("user__setTutorial")]
		private JToken AccountSetTutorial(JObject request)
		{
			int step = Int(request, "step");
			Require(step >= 0, "a tutorial step cannot be negative");
			Player.TutorialStep = step;
			return new JObject { { "step", step } };
		}

		private JArray AccountTipSettings(IEnumerable<KeyValuePair<string, int>> settings)
		{
			return new JArray(settings.Select(s => new JObject { { "type", s.Key }, { "setting", s.Value } }));
		}

		/// <summary>The tips the player switched; the others are on.</summary>
		[Function("tip__getTipSettings")]
		private JToken AccountGetTipSettings(JObject request)
		{
			return new JObject { { "tipSettings", AccountTipSettings(Player.TipSettings) } };
		}

		[Function("tip__setTipSetting")]
		private JToken AccountSetTipSetting(JObject request)
		{
			string type = Text(request, "type");
			int setting = Int(request, "setting");
			Require(type.Length > 0, "the tip type is empty");
			Require(setting == 0 || setting == 1, "a tip is on (1) or off (0)");
			Player.TipSettings[type] = setting;
			return new JObject { { "tipSettings", AccountTipSettings(Player.TipSettings.Where(s => s.Key == type)) } };
		}

		[Function("stats__saveStat")]
		private JToken AccountSaveStat(JObject request)
		{
			string type = Text(request, "type");
			int number = Int(request, "number");
			Require(type.Length > 0, "the stat type is empty");
			Require(number > 0, "a stat counts up");
			int total;
			Player.SavedStats.TryGetValue(type, out total);
			Player.SavedStats[type] = total + number;
			return new JObject { { "type", type }, { "total", total + number } };
		}

		[Function("user__getNews")]
		private JToken AccountGetNews(JObject request)
		{
			int id = Int(request, "id");
			NewsItem item = News.FirstOrDefault(n => n.ID == id);
			Require(item != null, "no news " + id);
			return new JObject
			{
				{ "id", item.ID },
				{ "type", item.Type },
				{ "headline", item.Headline },
				{ "text", item.Text },
				{ "image", item.Image },
				{ "start", item.Start },
				{ "end", item.End },
				{ "daily", item.Daily },
				{ "interval", item.Interval }
			};
		}

		/// <summary>
		/// Levels of achievements reached since the last look give their reward now; they come back
		/// in "unlocked".
		/// </summary>
		[Function("user__getAchievements")]
		private JToken AccountGetAchievements(JObject request)
		{
			JObject reply = new JObject();
			JArray achievements = new JArray();
			JArray unlocked = new JArray();
			foreach (AchievementConfig config in PlayerState.Achievements)
			{
				for (int level = 1; level <= config.Goals.Length; level++)
				{
					JObject achievement = new JObject
					{
						{ "name", config.Name },
						{ "level", level },
						{ "current", Player.AchievementAmount(config.Name) },
						{ "goal", config.Goals[level - 1] },
						{ "exp", config.Exp[level - 1] },
						{ "money", config.Money[level - 1] },
						{ "coins", config.Coins[level - 1] }
					};
					achievements.Add(achievement);
					if (Player.AchievementAmount(config.Name) >= config.Goals[level - 1] && Player.RewardedAchievements.Add(config.Name + ":" + level))
					{
						Player.GiveReward(reply, config.Money[level - 1], config.Coins[level - 1], config.Exp[level - 1], null);
						unlocked.Add(achievement.DeepClone());
					}
				}
			}
			reply["achievements"] = achievements;
			reply["unlocked"] = unlocked;
			return Player.Totals(reply);
		}

		// ---- relations ----

		private int AccountSlotPrice()
		{
			return 10 + 5 * Player.FriendSlotsBought;
		}

		private int AccountFriendPoints(string day, long dayNumber)
		{
			FriendRewardDay rewardDay;
			if (Player.FriendRewardDays.TryGetValue(day, out rewardDay) && rewardDay.Claimed)
			{
				return 0;
			}
			return Player.Hearts(day, dayNumber);
		}

		/// <summary>True while today's rewards are not claimed and free cards are left to turn.</summary>
		private bool AccountHasFriendReward(string day, long dayNumber)
		{
			FriendRewardDay rewardDay;
			Player.FriendRewardDays.TryGetValue(day, out rewardDay);
			if (rewardDay != null && rewardDay.Claimed)
			{
				return false;
			}
			int freeOpened = rewardDay == null ? 0 : rewardDay.Rewards.Count(r => r.Opened) - rewardDay.BoughtCards;
			return PlayerState.FreeCards(Player.Hearts(day, dayNumber)) > freeOpened;
		}

		[Function("relations__getCombinedList")]
		private JToken AccountGetCombinedList(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			Func<Func<KnownPlayer, bool>, JArray> list = which => new JArray(Player.Others.Where(which).Select(p => PlayerState.RelatedJson(p, day, dayNumber)));
			return new JObject
			{
				{ "friends", list(p => p.Relation == Relation.Friend) },
				{ "invites", list(p => p.Relation == Relation.InviteReceived) },
				{ "ownInvites", list(p => p.Relation == Relation.InviteSent) },
				{ "blocked", list(p => p.Blocked) },
				{ "slots", Player.FriendSlots },
				{ "slotPrice", AccountSlotPrice() },
				{ "finishAllVisitsCost", Player.UnvisitedFriends(day, dayNumber).Count * PlayerState.FinishVisitCoins }
			};
		}

		/// <summary>Up to five players the player has nothing to do with yet, in a new order each time.</summary>
		[Function("relations__getRandomSuggestions")]
		private JToken AccountGetRandomSuggestions(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			List<KnownPlayer> strangers = Player.Others.Where(p => p.ID != PlayerState.TutorialFriendID && p.Relation == Relation.None && !p.Blocked).OrderBy(p => Player.Dice.Next()).Take(5).ToList();
			return new JObject { { "players", new JArray(strangers.Select(p => PlayerState.RelatedJson(p, day, dayNumber))) } };
		}

		[Function("relations__searchPlayer")]
		private JToken AccountSearchPlayer(JObject request)
		{
			string text = Text(request, "string");
			Require(text.Length >= 3, "a search needs three characters");
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			IEnumerable<KnownPlayer> found = Player.Others.Where(p => p.ID != PlayerState.TutorialFriendID && p.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
			return new JObject { { "players", new JArray(found.Select(p => PlayerState.RelatedJson(p, day, dayNumber))) } };
		}

		/// <summary>
		/// Asks another player (by id, or by name) to be friends. A player who asked first becomes
		/// a friend at once.
		/// </summary>
		[Function("relations__requestFriend")]
		private JToken AccountRequestFriend(JObject request)
		{
			JToken token = request["userID"];
			if (token != null && token.Type == JTokenType.String && string.Equals((string)token, Player.Name, StringComparison.OrdinalIgnoreCase))
			{
				return AccountWarning("self");
			}
			KnownPlayer other = AccountNamedPlayer(request);
			if (other == null)
			{
				return AccountWarning("unknown player");
			}
			switch (other.Relation)
			{
				case Relation.Friend:
					return AccountWarning("already friends");
				case Relation.InviteSent:
					return AccountWarning("already requested");
			}
			if (other.BlockedRequests)
			{
				return AccountWarning("player blocked");
			}
			if (other.Relation != Relation.InviteReceived && (other.BlocksRequests || Player.BlockFriendRequests))
			{
				return AccountWarning("requests blocked");
			}
			if (Player.Friends.Count() >= Player.FriendSlots)
			{
				return AccountWarning("friendlist full");
			}
			if (other.Relation == Relation.InviteReceived)
			{
				other.Relation = Relation.Friend;
				other.FriendSince = AccountDayNumber();
			}
			else
			{
				other.Relation = Relation.InviteSent;
			}
			return new JObject { { "userID", other.ID }, { "relation", other.Relation.ToString() } };
		}

		[Function("relations__acceptRequest")]
		private JToken AccountAcceptRequest(JObject request)
		{
			KnownPlayer other = Player.Other(Int(request, "userID"));
			if (other.Relation != Relation.InviteReceived)
			{
				return AccountWarning("no request");
			}
			if (Player.Friends.Count() >= Player.FriendSlots)
			{
				return AccountWarning("friendlist full");
			}
			other.Relation = Relation.Friend;
			other.FriendSince = AccountDayNumber();
			return new JObject { { "userID", other.ID } };
		}

		[Function("relations__declineRequest")]
		private JToken AccountDeclineRequest(JObject request)
		{
			KnownPlayer other = Player.Other(Int(request, "userID"));
			if (other.Relation != Relation.InviteReceived)
			{
				return AccountWarning("no request");
			}
			other.Relation = Relation.None;
			return new JObject { { "userID", other.ID } };
		}

		/// <summary>The "requests" and "messages" flags also block the player.</summary>
		private void AccountBlockFlags(JObject request, KnownPlayer other)
		{
			other.BlockedRequests |= Flag(request, "requests");
			other.BlockedMessages |= Flag(request, "messages");
		}

		[Function("relations__cancelFriendship")]
		private JToken AccountCancelFriendship(JObject request)
		{
			KnownPlayer other = Player.Other(Int(request, "userID"));
			if (other.Relation != Relation.Friend)
			{
				return AccountWarning("not friends");
			}
			other.Relation = Relation.None;
			AccountBlockFlags(request, other);
			if (Player.VisitingID == other.ID)
			{
				Player.VisitingID = null;
			}
			return new JObject { { "userID", other.ID }, { "blocked", other.Blocked } };
		}

		[Function("relations__cancelRequest")]
		private JToken AccountCancelRequest(JObject request)
		{
			KnownPlayer other = Player.Other(Int(request, "userID"));
			if (other.Relation != Relation.InviteSent)
			{
				return AccountWarning("no request");
			}
			other.Relation = Relation.None;
			AccountBlockFlags(request, other);
			return new JObject { { "userID", other.ID }, { "blocked", other.Blocked } };
		}

		/// <summary>Blocking ends a friendship or open request with that player.</summary>
		[Function("relations__blockPlayer")]
		private JToken AccountBlockPlayer(JObject request)
		{
			JToken token = request["userID"];
			if (token != null && token.Type == JTokenType.String && string.Equals((string)token, Player.Name, StringComparison.OrdinalIgnoreCase))
			{
				return AccountWarning("self");
			}
			KnownPlayer other = AccountNamedPlayer(request);
			if (other == null)
			{
				return AccountWarning("unknown player");
			}
			Require(Flag(request, "requests") || Flag(request, "messages"), "nothing to block");
			AccountBlockFlags(request, other);
			other.Relation = Relation.None;
			if (Player.VisitingID == other.ID)
			{
				Player.VisitingID = null;
			}
			return new JObject { { "userID", other.ID }, { "blocked", other.Blocked } };
		}

		[Function("relations__unblockPlayer")]
		private JToken AccountUnblockPlayer(JObject request)
		{
			KnownPlayer other = Player.Other(Int(request, "userID"));
			Require(Flag(request, "requests") || Flag(request, "messages"), "nothing to unblock");
			if (!other.Blocked)
			{
				return AccountWarning("not blocked");
			}
			if (Flag(request, "requests"))
			{
				other.BlockedRequests = false;
			}
			if (Flag(request, "messages"))
			{
				other.BlockedMessages = false;
			}
			return new JObject { { "userID", other.ID }, { "blocked", other.Blocked } };
		}

		[Function("relations__buySlot")]
		private JToken AccountBuySlot(JObject request)
		{
			if (!Player.Pay(0, AccountSlotPrice()))
			{
				return AccountWarning("notEnoughCoins");
			}
			Player.FriendSlots++;
			Player.FriendSlotsBought++;
			return Player.Totals(new JObject { { "slots", Player.FriendSlots }, { "slotPrice", AccountSlotPrice() } });
		}

		[Function("relations__friendlistBlock")]
		private JToken AccountFriendlistBlock(JObject request)
		{
			int status = Int(request, "status");
			Require(status == 0 || status == 1, "status is 1 (block) or 0");
			Player.BlockFriendRequests = status == 1;
			return new JObject { { "status", Player.BlockFriendRequests } };
		}

		[Function("relations__messageBlock")]
		private JToken AccountMessageBlock(JObject request)
		{
			int status = Int(request, "status");
			Require(status == 0 || status == 1, "status is 1 (block) or 0");
			Player.BlockMessages = status == 1;
			return new JObject { { "status", Player.BlockMessages } };
		}

		/// <summary>The last seven days with a friend, today first.</summary>
		[Function("relations__getVisitLog")]
		private JToken AccountGetVisitLog(JObject request)
		{
			KnownPlayer other = Player.Other(Int(request, "userID"));
			if (other.Relation != Relation.Friend)
			{
				return AccountWarning("not friends");
			}
			long today = AccountDayNumber();
			JArray visits = new JArray();
			for (long dayNumber = today; dayNumber > today - 7; dayNumber--)
			{
				string day = AccountDay(dayNumber);
				visits.Add(new JObject { { "date", day }, { "visit", PlayerState.VisitStatus(other, day, dayNumber) } });
			}
			return new JObject { { "userID", other.ID }, { "visits", visits } };
		}

		/// <summary>
		/// The reward of one pin on a friend's farm: money by the friend's level and a point of
		/// experience; the last pin of the day also brings one crop, a different one each day and friend.
		/// </summary>
		private void AccountClearPin(JObject reply, KnownPlayer friend, string day, long dayNumber)
		{
			int cleared = friend.Cleared(day) + 1;
			friend.PinsCleared[day] = cleared;
			Dictionary<int, int> items = null;
			if (cleared == PlayerState.PinsPerVisit)
			{
				List<ItemConfig> crops = PlayerState.Items.Where(i => i.Category == "crop" && i.EventID == 0 && i.Level <= Player.Level).ToList();
				if (crops.Count > 0)
				{
					items = new Dictionary<int, int> { { crops[(int)((dayNumber + friend.ID) % crops.Count)].ID, 1 } };
				}
			}
			Player.GiveReward(reply, 5 + friend.Level, 0, 1, items);
			Player.AddFriendRewardEventPoints(Now, PlayerState.HeartsPerPin);
		}

		/// <summary>
		/// Goes to a friend's farm: the friend's land plots ("extensions"), buildings ("buildings")
		/// and their state ("state", without the friend's totals), as the server hands out the
		/// player's own farm, with the friend and the pins left there today.
		/// </summary>
		[Function("relations__visitFriend")]
		private JToken AccountVisitFriend(JObject request)
		{
			KnownPlayer friend = Player.Other(Int(request, "userID"));
			if (friend.Relation != Relation.Friend)
			{
				return AccountWarning("not friends");
			}
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			JObject state = AccountFriendAnswer(friend, "user__initOverview");
			foreach (string total in new[] { "money", "coins", "points", "level", "expCurrentLevel", "expNextLevel", "visitors" })
			{
				state.Remove(total);
			}
			Player.VisitingID = friend.ID;
			return new JObject
			{
				{ "friend", PlayerState.RelatedJson(friend, day, dayNumber) },
				{ "pinsRemaining", PlayerState.PinsPerVisit - friend.Cleared(day) },
				{ "extensions", AccountFriendAnswer(friend, "extension__getExtensionConf")["extensions"] ?? new JArray() },
				{ "buildings", AccountFriendAnswer(friend, "user__initFarm")["buildings"] ?? new JArray() },
				{ "state", state }
			};
		}

		[Function("relations__clickPin")]
		private JToken AccountClickPin(JObject request)
		{
			if (!Player.VisitingID.HasValue)
			{
				return AccountWarning("notVisiting");
			}
			KnownPlayer friend = Player.Other(Player.VisitingID.Value);
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			if (friend.Relation != Relation.Friend || friend.Cleared(day) >= PlayerState.PinsPerVisit)
			{
				return AccountWarning("noPinsLeft");
			}
			JObject reply = new JObject();
			AccountClearPin(reply, friend, day, dayNumber);
			reply["pinsRemaining"] = PlayerState.PinsPerVisit - friend.Cleared(day);
			reply["friendPoints"] = AccountFriendPoints(day, dayNumber);
			reply["hasFriendReward"] = AccountHasFriendReward(day, dayNumber);
			return Player.Totals(reply);
		}

		/// <summary>Clears the pins left today on every friend's farm for coins, two per friend.</summary>
		[Function("relations__clickAllPins")]
		private JToken AccountClickAllPins(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			List<KnownPlayer> unvisited = Player.UnvisitedFriends(day, dayNumber);
			if (unvisited.Count == 0)
			{
				return AccountWarning("allVisited");
			}
			if (!Player.Pay(0, unvisited.Count * PlayerState.FinishVisitCoins))
			{
				return AccountWarning("notEnoughCoins");
			}
			JObject reply = new JObject();
			foreach (KnownPlayer friend in unvisited)
			{
				while (friend.Cleared(day) < PlayerState.PinsPerVisit)
				{
					AccountClearPin(reply, friend, day, dayNumber);
				}
			}
			reply["itemChanges"] = reply["itemChanges"] ?? new JArray();
			reply["friendPoints"] = AccountFriendPoints(day, dayNumber);
			reply["hasFriendReward"] = AccountHasFriendReward(day, dayNumber);
			return Player.Totals(reply);
		}

		/// <summary>
		/// What a function of the farm answers for the friend's own state, as it answers the
		/// player's; empty when the server has no such function.
		/// </summary>
		private JObject AccountFriendAnswer(KnownPlayer friend, string function)
		{
			MethodInfo handler;
			JObject reply = new JObject();
			if (functions.TryGetValue(function, out handler))
			{
				PlayerState own = Player;
				Player = friend.Farm;
				try
				{
					reply = handler.Invoke(this, new object[] { new JObject() }) as JObject ?? new JObject();
				}
				catch (TargetInvocationException e)
				{
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				finally
				{
					Player = own;
				}
			}
			return reply;
		}

		// ---- friend rewards ----

		private JObject AccountRewardDayJson(FriendRewardDay rewardDay, int hearts)
		{
			return new JObject
			{
				{ "hearts", hearts },
				{ "heartsSpent", rewardDay.HeartsSpent },
				{ "rewards", new JArray(rewardDay.Rewards.Select(r => new JObject { { "id", r.ID }, { "item", r.ItemID }, { "amount", r.Amount }, { "opened", r.Opened } })) }
			};
		}

		/// <summary>Today's cards while they are not claimed, with the price of a bought card.</summary>
		[Function("relations__getRewardData")]
		private JToken AccountGetRewardData(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			FriendRewardDay rewardDay = Player.RewardDay(day, dayNumber);
			JArray days = new JArray();
			if (!rewardDay.Claimed)
			{
				days.Add(AccountRewardDayJson(rewardDay, Player.Hearts(day, dayNumber)));
			}
			return new JObject
			{
				{ "days", days },
				{ "cost", PlayerState.CardCoins },
				{ "friendPoints", AccountFriendPoints(day, dayNumber) },
				{ "hasFriendReward", AccountHasFriendReward(day, dayNumber) }
			};
		}

		/// <summary>
		/// Turns one of today's cards: free while the day's hearts allow, else only with "coins"
		/// (it then costs CardCoins); without it the answer is the price.
		/// </summary>
		[Function("relations__open")]
		private JToken AccountOpenCard(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			FriendRewardDay rewardDay = Player.RewardDay(day, dayNumber);
			if (rewardDay.Claimed)
			{
				return AccountWarning("rewardsClaimed");
			}
			List<FriendReward> closed = rewardDay.Rewards.Where(r => !r.Opened).ToList();
			if (closed.Count == 0)
			{
				return AccountWarning("allCardsOpened");
			}
			bool withCoins = Flag(request, "coins");
			int freeLeft = PlayerState.FreeCards(Player.Hearts(day, dayNumber)) - (rewardDay.Rewards.Count(r => r.Opened) - rewardDay.BoughtCards);
			if (withCoins)
			{
				if (!Player.Pay(0, PlayerState.CardCoins))
				{
					return AccountWarning("notEnoughCoins");
				}
				rewardDay.BoughtCards++;
			}
			else if (freeLeft <= 0)
			{
				return Player.Totals(new JObject { { "cost", PlayerState.CardCoins } });
			}
			FriendReward card = closed[Player.Dice.Next(closed.Count)];
			card.Opened = true;
			JObject reply = new JObject
			{
				{ "rewardID", card.ID },
				{ "item", card.ItemID },
				{ "amount", card.Amount },
				{ "hasFriendReward", AccountHasFriendReward(day, dayNumber) }
			};
			return Player.Totals(reply);
		}

		/// <summary>Gives what today's turned cards show; the day is then done.</summary>
		[Function("relations__claim")]
		private JToken AccountClaimRewards(JObject request)
		{
			long dayNumber = AccountDayNumber();
			string day = AccountDay(dayNumber);
			FriendRewardDay rewardDay = Player.RewardDay(day, dayNumber);
			if (rewardDay.Claimed)
			{
				return AccountWarning("rewardsClaimed");
			}
			List<FriendReward> opened = rewardDay.Rewards.Where(r => r.Opened).ToList();
			if (opened.Count == 0)
			{
				return AccountWarning("noReward");
			}
			JObject reply = new JObject();
			int money = opened.Where(r => r.ItemID == -2).Sum(r => r.Amount);
			int coins = opened.Where(r => r.ItemID == -3).Sum(r => r.Amount);
			int points = opened.Where(r => r.ItemID == -1).Sum(r => r.Amount);
			Dictionary<int, int> items = opened.Where(r => r.ItemID > 0).GroupBy(r => r.ItemID).ToDictionary(g => g.Key, g => g.Sum(r => r.Amount));
			Player.GiveReward(reply, money, coins, points, items);
			rewardDay.Claimed = true;
			rewardDay.HeartsSpent = Player.Hearts(day, dayNumber);
			reply["itemChanges"] = reply["itemChanges"] ?? new JArray();
			reply["friendPoints"] = AccountFriendPoints(day, dayNumber);
			reply["hasFriendReward"] = false;
			return Player.Totals(reply);
		}

		// ---- messages ----

		private JObject AccountMessageJson(Message message, bool withText)
		{
			bool inbox = message.ToID == Player.ID;
			JObject json = new JObject
			{
				{ "id", message.ID },
				{ "playerID", inbox ? message.FromID : message.ToID },
				{ "playerName", inbox ? message.FromName : message.ToName },
				{ "inbox", inbox },
				{ "new", inbox && message.IsNew },
				{ "timestamp", message.Timestamp },
				{ "subject", message.Subject }
			};
			if (withText)
			{
				json["text"] = message.Text;
			}
			return json;
		}

		private IEnumerable<Message> AccountInbox()
		{
			return Player.Messages((int)Now).Where(m => m.ToID == Player.ID && !m.DeletedByReceiver);
		}

		private IEnumerable<Message> AccountOutbox()
		{
			return Player.Messages((int)Now).Where(m => m.FromID == Player.ID && !m.DeletedBySender);
		}

		/// <summary>Pages a list of that many entries fills; an empty list still has one.</summary>
		private static int AccountPages(int count, int perPage)
		{
			return Math.Max(1, (count + perPage - 1) / perPage);
		}

		private int AccountUnread()
		{
			return AccountInbox().Count(m => m.IsNew);
		}

		/// <summary>One page (counted from 0) of a box, newest first.</summary>
		private JObject AccountMessagePage(IEnumerable<Message> box, JObject request)
		{
			int page = Int(request, "page");
			List<Message> messages = box.OrderByDescending(m => m.Timestamp).ThenByDescending(m => m.ID).ToList();
			int pages = AccountPages(messages.Count, PlayerState.MessagesPerPage);
			Require(page >= 0 && page < pages, "no page " + page);
			return new JObject
			{
				{ "messages", new JArray(messages.Skip(page * PlayerState.MessagesPerPage).Take(PlayerState.MessagesPerPage).Select(m => AccountMessageJson(m, false))) },
				{ "page", page },
				{ "pages", pages },
				{ "unreadMessages", AccountUnread() }
			};
		}

		[Function("messages__loadInbox")]
		private JToken AccountLoadInbox(JObject request)
		{
			return AccountMessagePage(AccountInbox(), request);
		}

		[Function("messages__loadOutbox")]
		private JToken AccountLoadOutbox(JObject request)
		{
			return AccountMessagePage(AccountOutbox(), request);
		}

		/// <summary>Both boxes at once, newest first.</summary>
		[Function("messages__loadDoubleBox")]
		private JToken AccountLoadDoubleBox(JObject request)
		{
			IEnumerable<Message> both = AccountInbox().Concat(AccountOutbox()).OrderByDescending(m => m.Timestamp).ThenByDescending(m => m.ID);
			return new JObject { { "messages", new JArray(both.Select(m => AccountMessageJson(m, false))) }, { "pages", 1 }, { "unreadMessages", AccountUnread() } };
		}

		/// <summary>A message of either box with its text; an incoming one is read from now on.</summary>
		[Function("messages__loadMessage")]
		private JToken AccountLoadMessage(JObject request)
		{
			int id = Int(request, "id");
			Message message = AccountInbox().Concat(AccountOutbox()).FirstOrDefault(m => m.ID == id);
			Require(message != null, "no message " + id);
			if (message.ToID == Player.ID)
			{
				message.IsNew = false;
			}
			return new JObject { { "message", AccountMessageJson(message, true) }, { "unreadMessages", AccountUnread() } };
		}

		[Function("messages__sendMessage")]
		private JToken AccountSendMessage(JObject request)
		{
			string receiver = Text(request, "receiver");
			string subject = Text(request, "subject");
			string body = Text(request, "body");
			Require(subject.Trim().Length > 0 && body.Trim().Length > 0, "a message needs a subject and a text");
			if (string.Equals(receiver, Player.Name, StringComparison.OrdinalIgnoreCase))
			{
				return AccountWarning("self");
			}
			KnownPlayer other = Player.OtherByName(receiver);
			if (other == null)
			{
				return AccountWarning("unknown player");
			}
			if (other.BlockedMessages)
			{
				return AccountWarning("player blocked");
			}
			if (other.BlocksMessages)
			{
				return AccountWarning("messages blocked");
			}
			List<Message> messages = Player.Messages((int)Now);
			Message message = new Message
			{
				ID = messages.Count == 0 ? 1 : messages.Max(m => m.ID) + 1,
				FromID = Player.ID,
				FromName = Player.Name,
				ToID = other.ID,
				ToName = other.Name,
				Subject = subject,
				Text = body,
				Timestamp = (int)Now,
				IsNew = true
			};
			messages.Add(message);
			Player.MessagesSent++;
			return new JObject { { "id", message.ID }, { "receiver", other.Name } };
		}

		/// <summary>Takes the messages out of the player's boxes; every id must be the player's.</summary>
		[Function("messages__deleteMultiple")]
		private JToken AccountDeleteMultiple(JObject request)
		{
			JArray ids = request["ids"] as JArray;
			Require(ids != null, "ids must be a list");
			List<Message> inbox = AccountInbox().ToList();
			List<Message> outbox = AccountOutbox().ToList();
			List<int> wanted = ids.Select(t => t.Type == JTokenType.Integer ? (int)t : int.Parse((string)t)).ToList();
			Require(wanted.All(id => inbox.Any(m => m.ID == id) || outbox.Any(m => m.ID == id)), "not all of these messages are the player's");
			foreach (int id in wanted)
			{
				foreach (Message message in inbox.Where(m => m.ID == id))
				{
					message.DeletedByReceiver = true;
				}
				foreach (Message message in outbox.Where(m => m.ID == id))
				{
					message.DeletedBySender = true;
				}
			}
			return new JObject
			{
				{ "deleted", new JArray(wanted) },
				{ "inboxPages", AccountPages(AccountInbox().Count(), PlayerState.MessagesPerPage) },
				{ "outboxPages", AccountPages(AccountOutbox().Count(), PlayerState.MessagesPerPage) },
				{ "unreadMessages", AccountUnread() }
			};
		}

		// ---- gifts ----

		/// <summary>The gifts waiting; buildings won elsewhere wait here as gifts too.</summary>
		[Function("user__checkGifts")]
		private JToken AccountCheckGifts(JObject request)
		{
			foreach (int structure in Player.GiftStructures)
			{
				Player.Gifts.Add(new Gift { ID = Player.Gifts.Count == 0 ? 1 : Player.Gifts.Max(g => g.ID) + 1, Structure = structure });
			}
			Player.GiftStructures.Clear();
			return new JObject { { "gifts", new JArray(Player.Gifts.Select(g => g.ID)) } };
		}

		[Function("user__openGift")]
		private JToken AccountOpenGift(JObject request)
		{
			int id = Int(request, "id");
			Gift gift = Player.Gifts.FirstOrDefault(g => g.ID == id);
			Require(gift != null, "no gift " + id);
			JObject reply = new JObject { { "id", id }, { "giftMoney", gift.Money }, { "giftCoins", gift.Coins } };
			Player.GiveReward(reply, gift.Money, gift.Coins, 0, gift.Items);
			if (gift.Structure > 0)
			{
				AccountPlaceStructure(gift.Structure);
				reply["structure"] = gift.Structure;
			}
			Player.Gifts.Remove(gift);
			return Player.Totals(reply);
		}

		/// <summary>
		/// A won building stands on the first free spot of the owned land; the farm overview that
		/// follows shows it on the client.
		/// </summary>
		private void AccountPlaceStructure(int type)
		{
			BuildingConfig config = PlayerState.BuildingType(type);
			Require(config != null, "no building type " + type);
			for (int x = 0; x < 50; x++)
			{
				for (int y = 0; y < 50; y++)
				{
					if (Player.IsFreeSpot(x, y, config.SizeX, config.SizeY, null))
					{
						Player.Buildings.Add(new BuildingState { ID = Player.NextBuildingID(), Type = type, X = x, Y = y });
						return;
					}
				}
			}
			throw new ServerError("badValue", "no free spot for building type " + type);
		}

		// ---- highscore ----

		private List<JObject> AccountHighscore(string type)
		{
			Require(type == "score" || type == "quests" || type == "tasks", "no highscore " + type);
			var entries = new[] { new { Name = Player.Name, Level = Player.Level, Points = Player.Points, Quests = Player.TradingCustomersServed, Tasks = Player.TasksCompleted, Blocked = true } }
				.Concat(Player.Others.Where(p => p.ID != PlayerState.TutorialFriendID).Select(p => new { Name = p.Name, Level = p.Level, Points = p.Farm.Points, Quests = p.Quests, Tasks = p.Tasks, Blocked = p.BlocksRequests || p.Blocked || p.Relation != Relation.None }))
				.OrderByDescending(e => type == "quests" ? e.Quests : type == "tasks" ? e.Tasks : e.Points)
				.ThenByDescending(e => e.Points)
				.ThenBy(e => e.Name, StringComparer.OrdinalIgnoreCase)
				.ToList();
			return entries.Select((e, i) => new JObject
			{
				{ "rank", i + 1 },
				{ "name", e.Name },
				{ "level", e.Level },
				{ "points", e.Points },
				{ "quests", e.Quests },
				{ "tasks", e.Tasks },
				{ "blocked", e.Blocked }
			}).ToList();
		}

		private static JObject AccountHighscorePage(List<JObject> entries, int page)
		{
			int pages = AccountPages(entries.Count, PlayerState.HighscorePerPage);
			Require(page >= 0 && page < pages, "no page " + page);
			return new JObject
			{
				{ "entries", new JArray(entries.Skip(page * PlayerState.HighscorePerPage).Take(PlayerState.HighscorePerPage)) },
				{ "page", page },
				{ "pages", pages }
			};
		}

		[Function("highscore__getHighscore")]
		private JToken AccountGetHighscore(JObject request)
		{
			return AccountHighscorePage(AccountHighscore(Text(request, "type")), Int(request, "page"));
		}

		/// <summary>The page on which a player stands.</summary>
		[Function("highscore__findPlayer")]
		private JToken AccountFindHighscorePlayer(JObject request)
		{
			List<JObject> entries = AccountHighscore(Text(request, "type"));
			string name = Text(request, "name");
			int index = entries.FindIndex(e => string.Equals((string)e["name"], name, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
			{
				return AccountWarning("unknown player");
			}
			JObject reply = AccountHighscorePage(entries, index / PlayerState.HighscorePerPage);
			reply["name"] = (string)entries[index]["name"];
			return reply;
		}
	}
}
