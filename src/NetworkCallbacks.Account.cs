using System.Collections.Generic;
using Alvario.Crypto;
using JsonWorkaround;
using UnityEngine;

/// <summary>
/// Replies of the account (login check, migration, password, profile, name, avatar, tutorial step,
/// tips, stats, news, links) and of the social side: relations, friend visits and their pins,
/// friend rewards, messages, gifts, highscore and achievements.
/// </summary>
public static partial class NetworkCallbacks
{
	#region Account

	/// <summary>
	/// The new password (as its hash) is kept for the name and password login; a refusal shows the
	/// failure popup.
	/// </summary>
	public static void ChangePasswordCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		bool success = !data.ContainsKey("warning") && (data.GetBool("success") ?? false);
		GameManager.ChangePasswordCallback(success, data.GetString("password"));
	}

	/// <summary>
	/// Name and password of the account to migrate are right: the migration itself is asked for.
	/// </summary>
	public static void CheckLoginDataCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (!data.ContainsKey("warning") && (data.GetBool("valid") ?? false))
		{
			NetworkRequests.MigrateAccount(GameManager.TemporaryName, CryptoHelper.CreateMD5(GameManager.TemporaryPassword));
		}
		else
		{
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_changeAccount_failure"), TranslationManager.GetTranslation("Okay"));
		}
	}

	/// <summary>
	/// The migrated account logs in with the key the server gave from now on, so the game starts
	/// again with it.
	/// </summary>
	public static void MigrateAccountCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		string ssid = data.GetString("ssid");
		if (data.ContainsKey("warning") || string.IsNullOrEmpty(ssid))
		{
			PopupManager.NewPopup(TranslationManager.GetTranslation("popup_changeAccount_failure"), TranslationManager.GetTranslation("Okay"));
			return;
		}
		PlayerPrefs.DeleteKey("username");
		PlayerPrefs.DeleteKey("userpassword");
		PlayerPrefs.SetString("SSID", ssid);
		PlayerPrefs.SetInt("AccountMigrated", 1);
		PlayerPrefs.Save();
		GameManager.MigrateAccount(ssid);
		GameManager.TemporaryName = GameManager.TemporaryPassword = string.Empty;
		GameManager.ChangeAccount();
	}

	/// <summary>
	/// The account is gone: the stored logins are forgotten and the game starts again as a new
	/// player.
	/// </summary>
	public static void PortalDeleteAccountCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		PlayerPrefs.DeleteKey("SSID");
		PlayerPrefs.DeleteKey("username");
		PlayerPrefs.DeleteKey("userpassword");
		PlayerPrefs.DeleteKey("AccountMigrated");
		PlayerPrefs.Save();
		GameManager.ChangeAccount();
	}

	public static void PortalGetPayURLCallback(IJsonResult result)
	{
		GameManager.PaymentURL = result.ToObject().GetString("url");
	}

	public static void GetSupportlinkCallback(IJsonResult result)
	{
		string url = result.ToObject().GetString("url");
		if (!string.IsNullOrEmpty(url))
		{
			GameManager.GetGUIElement<GUIInfo>().UpdateSupportLink(url);
		}
	}

	/// <summary>
	/// The player's own profile, asked for while on a friend's farm: name, avatar, totals and
	/// settings.
	/// </summary>
	public static void GetUserProfileCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		JsonObject player = data.GetObject("player");
		if (GameManager.Player == null)
		{
			ApplyPlayer(player);
		}
		else if (player != null)
		{
			GameManager.Player.Name = player.GetString("name") ?? GameManager.Player.Name;
			GameManager.Player.Avatar = player.GetInt("avatar") ?? GameManager.Player.Avatar;
			UpdateRepeatingData(player, true, true, false);
		}
		AccountApplySettings(data.GetObject("settings"));
	}

	public static void GetUserStatsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		AccountApplyStatus(data);
		StatsManager.InitializeCallback(AccountStats(data.GetObject("stats")));
	}

	/// <summary>
	/// The stats at the start of the game: stored, with the settings and the badges, without
	/// opening the profile.
	/// </summary>
	public static void GetUserStatsCallbackWithoutWin(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		AccountApplyStatus(data);
		StatsManager.InitializeCallbackWithoutWin(AccountStats(data.GetObject("stats")));
	}

	public static void ChangeUserNameCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		StatsManager.ChangeUserNameCallback(data.GetString("name"), data.GetString("warning"));
	}

	public static void ChangeUserAvatarCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (!ShowWarning(data))
		{
			StatsManager.ChangeUserAvatarCallback(data.GetInt("avatar").Value);
		}
	}

	public static void BlockFriendListCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (!ShowWarning(data))
		{
			StatsManager.ChangeBlockFriendRequestsCallback(data.GetBool("status").Value);
		}
	}

	public static void BlockMessagesCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (!ShowWarning(data))
		{
			StatsManager.ChangeBlockMessagesCallback(data.GetBool("status").Value);
		}
	}

	/// <summary>
	/// The tutorial step the server keeps (0 once the tutorial is done).
	/// </summary>
	public static void GetTutorialStepCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		int? step = data.GetInt("step");
		if (step.HasValue)
		{
			Circus.Tutorials.TutorialManager.SetTutorial(step.Value);
		}
		else
		{
			ShowWarning(data);
		}
	}

	/// <summary>
	/// The tips the player switched on or off; the reply to a change carries that tip.
	/// </summary>
	public static void GetTipSettingsCallback(IJsonResult result)
	{
		NoticeManager.GetNoticesCallback(result.ToObject());
	}

	public static void SetTipSettingCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (!ShowWarning(data))
		{
			NoticeManager.GetNoticesCallback(data);
		}
	}

	public static void SaveStatCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		Debug.Log("Stat " + data.GetString("type") + " saved, now " + data.GetInt("total"));
	}

	/// <summary>
	/// A news entry; its times come as Unix seconds and are shown in local time.
	/// </summary>
	public static void GetNewsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (data.ContainsKey("warning") || !data.ContainsKey("id"))
		{
			Debug.LogWarning("No news: " + data.GetString("warning"));
			return;
		}
		NewsManager.InitializeNews(new NewsManager.NewsEntry
		{
			ID = data.GetInt("id").Value,
			Type = data.GetString("type"),
			Headline = data.GetString("headline"),
			Text = data.GetString("text"),
			ImagePath = data.GetString("image"),
			StartTime = TimeAddon.ConvertUnixToDateTime(data.GetInt("start") ?? 0),
			EndTime = TimeAddon.ConvertUnixToDateTime(data.GetInt("end") ?? 0),
			Daily = data.GetBool("daily") ?? false,
			Interval = data.GetInt("interval") ?? 0
		});
	}

	/// <summary>
	/// All levels of all achievements; levels reached since the last look show their popup with
	/// the reward, which the totals already hold.
	/// </summary>
	public static void GetAchievementsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		List<AchievementManager.Achievement> achievements = new List<AchievementManager.Achievement>();
		foreach (JsonObject entry in data.GetArray("achievements") ?? new JsonArray())
		{
			achievements.Add(AccountAchievement(entry));
		}
		UpdateRepeatingData(data, true, true, true);
		AchievementManager.InitializeCallback(achievements);
		foreach (JsonObject entry in data.GetArray("unlocked") ?? new JsonArray())
		{
			GameManager.GetGUIElement<GUIAchievementPopup>().Initialize(AccountAchievement(entry));
		}
	}

	/// <summary>
	/// The gifts waiting on the farm.
	/// </summary>
	public static void GetGiftsCallback(IJsonResult result)
	{
		List<int> gifts = new List<int>();
		JsonArray ids = result.ToObject().GetArray("gifts") ?? new JsonArray();
		for (int i = 0; i < ids.Count; i++)
		{
			gifts.Add(ids.GetInt(i).Value);
		}
		SpecialOfferManager.SetGifts(gifts);
	}

	public static void OpenGiftCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		SpecialOfferManager.OpenGiftCallback(data.GetInt("id").Value);
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		if (data.ContainsKey("structure"))
		{
			// A won building now stands on the farm: the overview builds it.
			NetworkRequests.GetFarmOverview();
		}
	}

	public static void GetHighscoreCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<HighscoreManager.HighscoreData> highscore = new List<HighscoreManager.HighscoreData>();
		foreach (JsonObject entry in data.GetArray("entries") ?? new JsonArray())
		{
			highscore.Add(new HighscoreManager.HighscoreData
			{
				Name = entry.GetString("name"),
				Rank = entry.GetInt("rank") ?? 0,
				Level = entry.GetInt("level") ?? 0,
				Points = entry.GetInt("points") ?? 0,
				Quests = entry.GetInt("quests") ?? 0,
				Tasks = entry.GetInt("tasks") ?? 0,
				BlockedForPlayer = entry.GetBool("blocked") ?? false
			});
		}
		HighscoreManager.InitializeCallback(highscore, data.GetInt("pages") ?? 1, data.GetInt("page") ?? 0);
	}

	#endregion

	#region Relations

	public static void GetRelationListCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		RelationsManager.FinishAllVisitsCost = data.GetInt("finishAllVisitsCost") ?? 0;
		RelationsManager.InitializeCallback(
			AccountRelatedPlayers(data.GetArray("ownInvites")),
			AccountRelatedPlayers(data.GetArray("invites")),
			AccountRelatedPlayers(data.GetArray("blocked")),
			AccountRelatedPlayers(data.GetArray("friends")),
			data.GetInt("slots") ?? RelationsManager.Slots,
			data.GetInt("slotPrice") ?? RelationsManager.SlotPrice);
	}

	public static void GetRandomSearchSuggestionCallback(IJsonResult result)
	{
		SearchManager.SearchPlayersCallback(AccountRelatedPlayers(result.ToObject().GetArray("players")));
	}

	public static void SearchPlayersCallback(IJsonResult result)
	{
		SearchManager.SearchPlayersCallback(AccountRelatedPlayers(result.ToObject().GetArray("players")));
	}

	public static void RequestFriendCallback(IJsonResult result)
	{
		RelationsManager.AddFriendCallback(result.ToObject().GetString("warning"));
	}

	public static void AcceptFriendRequestCallback(IJsonResult result)
	{
		RelationsManager.AcceptFriendCallback(result.ToObject().GetString("warning"));
	}

	public static void DeclineFriendRequestCallback(IJsonResult result)
	{
		RelationsManager.DeclineFriendCallback(result.ToObject().GetString("warning"));
	}

	public static void CancelFriendshipCallback(IJsonResult result)
	{
		RelationsManager.CancelFriendshipCallback(result.ToObject().GetString("warning"));
	}

	public static void CancelFriendRequestCallback(IJsonResult result)
	{
		RelationsManager.CancelFriendRequestCallback(result.ToObject().GetString("warning"));
	}

	public static void BlockPlayerCallback(IJsonResult result)
	{
		RelationsManager.AddIgnoreCallback(result.ToObject().GetString("warning"));
	}

	public static void UnblockPlayerCallback(IJsonResult result)
	{
		RelationsManager.UnblockPlayerCallback(result.ToObject().GetString("warning"));
	}

	/// <summary>
	/// One more friend slot, paid with coins; the next one costs the new price.
	/// </summary>
	public static void AddFriendSlotCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		RelationsManager.SetSlots(data.GetInt("slots").Value, data.GetInt("slotPrice") ?? RelationsManager.SlotPrice);
	}

	/// <summary>
	/// The last days with a friend, for the friend's info window.
	/// </summary>
	public static void GetFriendVisitLogCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		List<RelationsManager.VisitStatusPerDate> visits = new List<RelationsManager.VisitStatusPerDate>();
		foreach (JsonObject entry in data.GetArray("visits") ?? new JsonArray())
		{
			visits.Add(new RelationsManager.VisitStatusPerDate
			{
				Date = entry.GetString("date"),
				Visit = (RelationsManager.VisitStatus)(entry.GetInt("visit") ?? 0)
			});
		}
		RelationsManager.InitializeFriendInfoWindowCallback(visits);
	}

	/// <summary>
	/// A friend's farm: its land plots, buildings and their state load as the player's own farm
	/// does, and the pins left to find there today are set for the visit. A refused visit goes
	/// back home.
	/// </summary>
	public static void VisitFriendCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			GameManager.GoBackToOwnFarm();
			return;
		}
		VisitFriendManager.PinsRemaining = data.GetInt("pinsRemaining") ?? 0;
		GetExtensionConfigurationCallback(data);
		List<BuildingManager.BuildingData> buildings = new List<BuildingManager.BuildingData>();
		JsonArray entries = data.GetArray("buildings") ?? new JsonArray();
		foreach (JsonObject entry in entries)
		{
			buildings.Add(BuildingsData(entry));
		}
		BuildingManager.InstantiateBuildings(buildings);
		foreach (JsonObject entry in entries)
		{
			BuildingsLoadInhabitant(entry);
		}
		JsonObject state = data.GetObject("state");
		if (state != null)
		{
			BuildingsSetFarmState(state);
		}
	}

	/// <summary>
	/// A pin found on a friend's farm: its reward flies from the pin, and the pin goes away.
	/// </summary>
	public static void ClickVisitedFriendPinCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		VisitFriendManager.PinsRemaining = data.GetInt("pinsRemaining") ?? 0;
		AccountApplyFriendRewardStatus(data);
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		VisitFriendManager.ClickAnimalCallback();
	}

	/// <summary>
	/// The pins of every friend not visited today, bought with coins. The reward window shows the
	/// gain over the totals before they are applied.
	/// </summary>
	public static void InstantFinishAllVisitsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		JsonArray changes = data.GetArray("itemChanges") ?? new JsonArray();
		AccountApplyFriendRewardStatus(data);
		RelationsManager.FinishAllVisitsCallback(data.GetInt("money") ?? GameManager.Player.Money, data.GetInt("points") ?? GameManager.Player.Experience, ReturnItemList(changes));
		AddItems(changes, false, null);
		UpdateRepeatingData(data, true, true, true);
	}

	#endregion

	#region Friend rewards

	public static void GetFriendRewardDataCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		List<FriendRewardManager.DailyRewards> days = new List<FriendRewardManager.DailyRewards>();
		foreach (JsonObject day in data.GetArray("days") ?? new JsonArray())
		{
			FriendRewardManager.DailyRewards dailyRewards = new FriendRewardManager.DailyRewards
			{
				AmountHearts = day.GetInt("hearts") ?? 0,
				AmountHeartsSpent = day.GetInt("heartsSpent") ?? 0,
				Rewards = new List<FriendRewardManager.Reward>()
			};
			foreach (JsonObject reward in day.GetArray("rewards") ?? new JsonArray())
			{
				dailyRewards.Rewards.Add(new FriendRewardManager.Reward
				{
					ID = reward.GetInt("id").Value,
					ItemID = reward.GetInt("item") ?? 0,
					Amount = reward.GetInt("amount") ?? 0,
					Opened = reward.GetBool("opened") ?? false
				});
			}
			days.Add(dailyRewards);
		}
		AccountApplyFriendRewardStatus(data);
		FriendRewardManager.InitializeCallback(days);
		if (days.Count == 0)
		{
			// Today's rewards were claimed already: nothing to turn until tomorrow.
			PopupManager.NewPopup(TranslationManager.GetTranslation("friendRewards_warningNoReward"), TranslationManager.GetTranslation("Okay"));
		}
	}

	/// <summary>
	/// A turned card; with no free card left the reply is the price of buying one, which is
	/// offered to the player.
	/// </summary>
	public static void TurnFriendRewardCardCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		int? rewardID = data.GetInt("rewardID");
		if (!rewardID.HasValue)
		{
			FriendRewardManager.ShowOpenForDiamondsPopup(data.GetInt("cost").Value);
			return;
		}
		UpdateRepeatingData(data, false, false, false);
		AccountApplyFriendRewardStatus(data);
		FriendRewardManager.TurnCardCallback(rewardID.Value);
	}

	/// <summary>
	/// What the turned cards showed is given; the day's rewards are done.
	/// </summary>
	public static void AcceptFriendRewardsCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		HandleItemChanges(data);
		UpdateRepeatingData(data, true, true, true);
		AccountApplyFriendRewardStatus(data);
	}

	#endregion

	#region Messages

	public static void SendMessageCallback(IJsonResult result)
	{
		if (!ShowWarning(result.ToObject()))
		{
			MessageManager.SendMessageCallback();
		}
	}

	public static void LoadMessageCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		JsonObject message = data.GetObject("message");
		if (message != null)
		{
			MessageManager.ShowMessageCallback(AccountMessage(message));
			AccountApplyUnread(data);
		}
		else
		{
			ShowWarning(data);
		}
	}

	/// <summary>
	/// Inbox and outbox together.
	/// </summary>
	public static void LoadAllMessagesCallback(IJsonResult result)
	{
		AccountShowMessages(result.ToObject());
	}

	public static void LoadInboxCallback(IJsonResult result)
	{
		AccountShowMessages(result.ToObject());
	}

	public static void LoadOutboxCallback(IJsonResult result)
	{
		AccountShowMessages(result.ToObject());
	}

	/// <summary>
	/// The open box is loaded again on its page, or on its new last page when that one is gone.
	/// </summary>
	public static void DeleteMultipleMessagesCallback(IJsonResult result)
	{
		JsonObject data = result.ToObject();
		if (ShowWarning(data))
		{
			return;
		}
		if (MessageManager.ActualTab == MessageManager.Tab.MessageInbox)
		{
			MessageManager.PageCount = data.GetInt("inboxPages") ?? MessageManager.PageCount;
			MessageManager.CurrentPage = Mathf.Min(MessageManager.CurrentPage, MessageManager.PageCount);
			NetworkRequests.LoadInbox(MessageManager.CurrentPage);
		}
		else if (MessageManager.ActualTab == MessageManager.Tab.MessageOutbox)
		{
			MessageManager.PageCount = data.GetInt("outboxPages") ?? MessageManager.PageCount;
			MessageManager.CurrentPage = Mathf.Min(MessageManager.CurrentPage, MessageManager.PageCount);
			NetworkRequests.LoadOutbox(MessageManager.CurrentPage);
		}
	}

	#endregion

	#region Account helpers

	/// <summary>
	/// A page of a box. The manager counts the unread messages of the page it got; the count of the
	/// whole inbox, which the reply carries, is what the badge shows.
	/// </summary>
	private static void AccountShowMessages(JsonObject data)
	{
		if (ShowWarning(data))
		{
			return;
		}
		List<MessageManager.Message> messages = new List<MessageManager.Message>();
		foreach (JsonObject entry in data.GetArray("messages") ?? new JsonArray())
		{
			messages.Add(AccountMessage(entry));
		}
		MessageManager.InitializeCallback(messages, data.GetInt("pages") ?? 1);
		AccountApplyUnread(data);
	}

	private static void AccountApplyUnread(JsonObject data)
	{
		if (data.ContainsKey("unreadMessages"))
		{
			MessageManager.SetUnreadMessages(data.GetInt("unreadMessages").Value);
		}
	}

	/// <summary>
	/// A message as the mail screens show it; playerID is the other side (0 for the game's own).
	/// </summary>
	private static MessageManager.Message AccountMessage(JsonObject entry)
	{
		return new MessageManager.Message
		{
			ID = entry.GetInt("id").Value,
			PlayerID = entry.GetInt("playerID") ?? 0,
			PlayerName = entry.GetString("playerName"),
			IsInbox = entry.GetBool("inbox") ?? false,
			IsNew = entry.GetBool("new") ?? false,
			Timestamp = entry.GetInt("timestamp") ?? 0,
			Subject = entry.GetString("subject"),
			Text = entry.GetString("text") ?? string.Empty
		};
	}

	private static List<RelationsManager.RelatedPlayer> AccountRelatedPlayers(JsonArray array)
	{
		List<RelationsManager.RelatedPlayer> players = new List<RelationsManager.RelatedPlayer>();
		foreach (JsonObject entry in array ?? new JsonArray())
		{
			players.Add(new RelationsManager.RelatedPlayer
			{
				ID = entry.GetInt("id").Value,
				Name = entry.GetString("name"),
				Avatar = entry.GetInt("avatar") ?? 0,
				Level = entry.GetInt("level") ?? 1,
				Points = entry.GetInt("points") ?? 0,
				Blocked = entry.GetBool("blocked") ?? false,
				Visit = (RelationsManager.VisitStatus)(entry.GetInt("visit") ?? 0)
			});
		}
		return players;
	}

	private static AchievementManager.Achievement AccountAchievement(JsonObject entry)
	{
		return new AchievementManager.Achievement
		{
			Name = entry.GetString("name"),
			Level = entry.GetInt("level") ?? 1,
			CurrentAmount = entry.GetInt("current") ?? 0,
			GoalAmount = entry.GetInt("goal") ?? 0,
			EXPReward = entry.GetInt("exp") ?? 0,
			MoneyReward = entry.GetInt("money") ?? 0,
			DiamondReward = entry.GetInt("coins") ?? 0
		};
	}

	private static StatsManager.Stats AccountStats(JsonObject stats)
	{
		stats = stats ?? new JsonObject();
		return new StatsManager.Stats
		{
			StructureAmount = stats.GetInt("structures") ?? 0,
			QuestAmount = stats.GetInt("quests") ?? 0,
			TaskAmount = stats.GetInt("tasks") ?? 0,
			AchievementAmount = stats.GetInt("achievements") ?? 0,
			AnimalAmount = stats.GetInt("animals") ?? 0,
			ExtensionAmount = stats.GetInt("extensions") ?? 0,
			DecorationAmount = stats.GetInt("decorations") ?? 0,
			FriendAmount = stats.GetInt("friends") ?? 0
		};
	}

	private static void AccountApplySettings(JsonObject settings)
	{
		if (settings != null)
		{
			StatsManager.UpdateSettings(new StatsManager.Settings
			{
				BlockFriendRequests = settings.GetBool("blockFriendRequests") ?? false,
				BlockMessages = settings.GetBool("blockMessages") ?? false
			});
		}
	}

	/// <summary>
	/// Settings and the counts the player's badges show: unread messages, friend requests, friend
	/// slots and the friend rewards.
	/// </summary>
	private static void AccountApplyStatus(JsonObject data)
	{
		AccountApplySettings(data.GetObject("settings"));
		AccountApplyUnread(data);
		if (data.ContainsKey("openFriendInvites"))
		{
			RelationsManager.SetOpenFriendInvites(data.GetInt("openFriendInvites").Value);
		}
		if (data.ContainsKey("friendSlots"))
		{
			RelationsManager.SetSlots(data.GetInt("friendSlots").Value, data.GetInt("friendSlotPrice") ?? RelationsManager.SlotPrice);
		}
		AccountApplyFriendRewardStatus(data);
	}

	/// <summary>
	/// Today's hearts (the friend points) and whether a free reward card waits.
	/// </summary>
	private static void AccountApplyFriendRewardStatus(JsonObject data)
	{
		if (data.ContainsKey("friendPoints"))
		{
			FriendRewardManager.FriendPoints = data.GetInt("friendPoints").Value;
		}
		if (data.ContainsKey("hasFriendReward"))
		{
			FriendRewardManager.HasFriendReward = data.GetBool("hasFriendReward").Value;
		}
	}

	#endregion
}
