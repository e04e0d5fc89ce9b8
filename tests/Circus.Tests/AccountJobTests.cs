using System;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the account and social screens show, read as the player sees it.</summary>
internal static class AccountScreen
{
	public static bool Popup(string key)
	{
		return Object.FindObjectsOfType<Popup>().Any(p => p.Label.text == TranslationManager.GetTranslation(key));
	}

	/// <summary>The widget the screen's field holds.</summary>
	public static T Widget<T>(Component screen, string field) where T : Component
	{
		object value = screen.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(screen);
		return (value as GameObject ?? ((Component)value).gameObject).GetComponent<T>();
	}

	/// <summary>The server's day, as it keeps the visits and friend rewards.</summary>
	public static string Today(GameRun game)
	{
		return DateTimeOffset.FromUnixTimeSeconds((long)game.Server.Clock()).UtcDateTime.ToString("yyyy-MM-dd");
	}
}

public class AccountProfileTests
{
	[Fact]
	public void NameAndAvatarChangedFromTheProfileAreTheServersToo()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIProfileStats stats = GameManager.GetGUIElement<GUIProfileStats>();
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			Assert.True(game.Until(() => stats.IsOpen, 5f));
			int avatar = GameManager.Player.Avatar;

			stats.OnClickChangeName();
			stats.GetComponentInChildren<UIInput>(true).value = "Juggler";
			stats.OnClickChangeName();
			stats.OnClickChangeAvatar();
			stats.OnClickChangeAvatarForward();
			Assert.True(game.Until(() => GameManager.Player.Avatar != avatar, 5f));

			Assert.Equal("Juggler", GameManager.Player.Name);
			Assert.Equal("Juggler", game.Server.Player.Name);
			Assert.Equal("Juggler", AccountScreen.Widget<UILabel>(stats, "labelPlayerName").text);
			Assert.Equal((avatar + 1) % 10, game.Server.Player.Avatar);
			Assert.Equal(game.Server.Player.Avatar, GameManager.Player.Avatar);
			Assert.Equal("avatar_" + GameManager.Player.Avatar.ToString("00"), AccountScreen.Widget<UISprite>(stats, "spritePlayerIcon").spriteName);
		}
	}

	[Fact]
	public void ANameTheServerRefusesIsExplainedAndKeepsTheOldName()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIProfileStats stats = GameManager.GetGUIElement<GUIProfileStats>();
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			Assert.True(game.Until(() => stats.IsOpen, 5f));
			string name = GameManager.Player.Name;

			stats.OnClickChangeName();
			stats.GetComponentInChildren<UIInput>(true).value = "Admin";
			stats.OnClickChangeName();
			Assert.True(game.Until(() => AccountScreen.Popup("profile_forbiddenName"), 5f));

			Assert.Equal(name, GameManager.Player.Name);
			Assert.Equal(name, game.Server.Player.Name);
			Assert.Equal(name, AccountScreen.Widget<UILabel>(stats, "labelPlayerName").text);
		}
	}

	[Fact]
	public void HighscorePageRanksThePlayersAndJumpsToTheOwnPlace()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIProfileHighscore tab = GameManager.GetGUIElement<GUIProfileHighscore>();
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			GameManager.GetGUIElement<GUIProfileMenu>().OnClickHighscore();
			Assert.True(game.Until(() => tab.IsOpen, 5f));

			string[] rows = tab.GetComponentsInChildren<GUIHighscoreElement>().Select(e => e.PlayerName).ToArray();
			string[] ranking = game.Server.Player.Others.Where(p => p.ID != PlayerState.TutorialFriendID).Select(p => new { p.Name, p.Farm.Points })
				.Concat(new[] { new { game.Server.Player.Name, game.Server.Player.Points } }).OrderByDescending(p => p.Points).Select(p => p.Name).ToArray();
			Assert.Equal(ranking, rows);
			Assert.Equal("1 / 1", AccountScreen.Widget<UILabel>(tab, "labelPageDisplay").text);

			tab.OnClickJump();
			Assert.True(game.Until(() => AccountScreen.Widget<UILabel>(tab, "labelPlayerName").text == GameManager.Player.Name, 5f));
			Assert.Equal(Array.IndexOf(ranking, GameManager.Player.Name) + 1, HighscoreManager.Highscore.Single(e => e.Name == GameManager.Player.Name).Rank);
			Assert.False(AccountScreen.Widget<Transform>(tab, "pageView").gameObject.activeSelf);
		}
	}

	[Fact]
	public void MusicSwitchedOffAndOnInTheSettingsPlaysAgainAndTheSoundKeepsItsOwnSetting()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			GUIProfileMenu settings = GameManager.GetGUIElement<GUIProfileMenu>();
			Assert.True(game.Until(() => settings.IsOpen, 5f));
			AudioManager audio = Object.FindObjectOfType<AudioManager>();
			string musicKey = (string)typeof(AudioManager).GetField("playerPrefsSaveIndexMusic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);
			string soundKey = (string)typeof(AudioManager).GetField("playerPrefsSaveIndexSound", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);

			settings.OnClickChangeMusic(false);
			Assert.Equal(0f, PlayerPrefs.GetFloat(musicKey, 1f));
			Assert.Equal(1f, PlayerPrefs.GetFloat(soundKey, 1f));
			settings.OnClickChangeMusic(true);
			Engine.Step();
			Assert.Equal(1f, AudioManager.GetMusicVolume());
			Assert.NotNull(AudioPlaylistManager.ActualPlayedClip);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void ATipSwitchedOffInTheProfileStaysOffWhenTheGameLoadsAgain()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIProfileNotices notices = GameManager.GetGUIElement<GUIProfileNotices>();
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIProfileStats>().IsOpen, 5f));
			GameManager.GetGUIElement<GUIProfileMenu>().OnClickNotices();
			Assert.True(notices.IsOpen);
			Assert.True(game.Until(() => !GUIProfileNotices.CurrentlyOpening, 2f));

			UIToggle showtime = AccountScreen.Widget<UIToggle>(notices, "toggleShowtime");
			Assert.True(showtime.value);
			showtime.value = false;
			notices.OnToggleShowtime();
			Assert.True(game.Until(() => game.Server.Player.TipSettings.ContainsKey("Showtime"), 5f));
			Assert.Equal(0, game.Server.Player.TipSettings["Showtime"]);

			GameManager.GoBackToOwnFarm();
			Assert.True(game.Load());
			Assert.False(NoticeManager.GetState(NoticeManager.Notice.Showtime));
			Assert.True(NoticeManager.GetState(NoticeManager.Notice.Customer));
		}
	}
}

public class AccountRelationsTests
{
	private static bool OpenRelations(GameRun game)
	{
		GameManager.GetGUIElement<GUIActionBar>().OnClickRelations();
		return game.Until(() => GameManager.GetGUIElement<GUIRelations>().IsOpen && RelationsManager.PlayersFriend != null, 5f);
	}

	[Fact]
	public void AFriendsVisitLogShowsTheLastSevenDays()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Assert.True(OpenRelations(game));
			GameManager.GetGUIElement<GUIRelations>().RelationsElements.Single(e => e.LabelName.text == "Clara").OnClickShowInfo();
			GUIFriendInfo info = GameManager.GetGUIElement<GUIFriendInfo>();
			Assert.True(game.Until(() => info.IsOpen && !NetworkManager.RequestInProgress, 5f));
			Assert.Equal("Clara", AccountScreen.Widget<UILabel>(info, "playerName").text);
			System.Collections.IList days = (System.Collections.IList)typeof(GUIFriendInfo).GetField("dateInfos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(info);
			UILabel[] dates = days.Cast<object>().Select(d => (UILabel)d.GetType().GetField("labelDate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d)).ToArray();
			Assert.Equal(7, dates.Length);
			Assert.Equal(TranslationManager.GetTranslation("friendInfo_today"), dates[0].text);
			Assert.Equal(TranslationManager.GetTranslation("friendInfo_yesterday"), dates[1].text);
			Assert.Equal(DateTimeOffset.FromUnixTimeSeconds((long)game.Server.Clock()).UtcDateTime.AddDays(-6).ToString("yyyy-MM-dd"), dates[6].text);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AFriendFoundInTheSearchIsAskedAndWaitsInTheOwnInvites()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Assert.True(OpenRelations(game));
			RelationsManager.ClickSearchPlayer(SearchManager.SearchMode.Friends);
			GUISearchMenu search = GameManager.GetGUIElement<GUISearchMenu>();
			Assert.True(search.IsOpen);
			search.InputField.value = "dor";
			search.SearchPlayer();
			Assert.True(game.Until(() => search.ScrollViewGrid.GetComponentsInChildren<GUISearchMenuItem>().Length == 1, 5f));

			search.ScrollViewGrid.GetComponentInChildren<GUISearchMenuItem>().OnClick();
			GUIFriendRequest request = GameManager.GetGUIElement<GUIFriendRequest>();
			Assert.True(request.IsOpen);
			Assert.False(search.IsOpen);
			request.OnClickSend();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIFriendRequestSent>().IsOpen, 5f));

			Assert.Equal(Relation.InviteSent, game.Server.Player.OtherByName("Dora").Relation);
			GameManager.GetGUIElement<GUIActionBar>().OnClickRelations();
			Assert.True(game.Until(() => RelationsManager.PlayersOwnInvite.Any(p => p.Name == "Dora"), 5f));
			Assert.DoesNotContain(RelationsManager.PlayersFriend, p => p.Name == "Dora");
		}
	}

	[Fact]
	public void AcceptingWithAFullFriendListOffersASlotAndTheBoughtSlotTakesTheFriend()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			game.Server.Player.FriendSlots = game.Server.Player.Friends.Count();
			Assert.True(OpenRelations(game));
			int coins = GameManager.Player.Coins;
			int slots = RelationsManager.Slots;
			int price = RelationsManager.SlotPrice;
			int bruno = RelationsManager.PlayersInvite.Single(p => p.Name == "Bruno").ID;

			RelationsManager.AcceptFriendRequest(bruno);
			GUINotEnoughFriendSlots full = GameManager.GetGUIElement<GUINotEnoughFriendSlots>();
			Assert.True(game.Until(() => full.IsOpen, 5f));
			Assert.Equal(Relation.InviteReceived, game.Server.Player.Other(bruno).Relation);

			full.OnClickAddFriendSlot();
			Assert.True(game.Until(() => RelationsManager.Slots == slots + 1, 5f));
			Assert.Equal(coins - price, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.FriendSlots, RelationsManager.Slots);

			RelationsManager.AcceptFriendRequest(bruno);
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIFriendRequestAccepted>().IsOpen, 5f));
			Assert.True(game.Until(() => RelationsManager.PlayersFriend.Any(p => p.ID == bruno), 5f));
			Assert.Equal(Relation.Friend, game.Server.Player.Other(bruno).Relation);
			Assert.Equal(0, RelationsManager.OpenFriendInvites);
		}
	}

	[Fact]
	public void AVisitedFriendsFarmLoadsAFoundPinPaysAndHomeIsTheOwnFarmAgain()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Assert.True(OpenRelations(game));
			int money = GameManager.Player.Money;

			GameManager.GetGUIElement<GUIRelations>().RelationsElements.Single(e => e.LabelName.text == "Clara").OnClickVisitFriend();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIVisitFriendHUD>().IsOpen, 30f));
			Assert.Equal(5001, GameManager.ActualVisitedFriendID);
			Assert.Equal("Clara", AccountScreen.Widget<UILabel>(GameManager.GetGUIElement<GUIVisitFriendHUD>(), "labelName").text);
			Assert.Equal(game.Server.Player.Other(5001).Farm.Buildings.Count, BuildingManager.Buildings.Count);
			AmbientAnimalMole[] moles = Object.FindObjectsOfType<AmbientAnimalMole>();
			Assert.Equal(PlayerState.PinsPerVisit, moles.Length);

			AmbientAnimalMole mole = moles[0];
			Assert.True(game.Until(() => !mole.IsHidden, 10f));
			mole.Action();
			Assert.True(game.Until(() => VisitFriendManager.PinsRemaining == PlayerState.PinsPerVisit - 1, 5f));
			Assert.False(mole.gameObject.activeSelf);
			Assert.Equal(1, game.Server.Player.Other(5001).Cleared(AccountScreen.Today(game)));
			Assert.True(GameManager.Player.Money > money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);

			GameManager.GetGUIElement<GUIVisitFriendBar>().OnClickHome();
			Assert.True(game.Load());
			Assert.Null(GameManager.ActualVisitedFriendID);
			Assert.Equal(game.Server.Player.Buildings.Count, BuildingManager.Buildings.Count);
			Assert.Equal(game.Server.Player.Extensions.Count(e => e.Owned), ExtensionManager.Extensions.Count(e => e.Data.Owned));
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
		}
	}

	[Fact]
	public void FinishingAllVisitsForCoinsClearsTheFriendsPinsAndShowsTheGain()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Assert.True(OpenRelations(game));
			int coins = GameManager.Player.Coins;
			int money = GameManager.Player.Money;
			int cost = RelationsManager.FinishAllVisitsCost;
			Assert.Equal(game.Server.Player.Friends.Count() * PlayerState.FinishVisitCoins, cost);

			GameManager.GetGUIElement<GUIRelations>().OnClickFinishAllVisits();
			GameManager.GetGUIElement<GUIFinishAllVisits>().OnClickConfirm();
			GUIFinishAllVisitsReward reward = GameManager.GetGUIElement<GUIFinishAllVisitsReward>();
			Assert.True(game.Until(() => reward.IsOpen && RelationsManager.FinishAllVisitsCost == 0, 5f));

			Assert.Equal(coins - cost, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.True(GameManager.Player.Money > money);
			Assert.All(game.Server.Player.Friends, f => Assert.Equal(PlayerState.PinsPerVisit, f.Cleared(AccountScreen.Today(game))));
			Assert.All(RelationsManager.PlayersFriend, f => Assert.Contains(f.Visit, new[] { RelationsManager.VisitStatus.PlayerVisitedFriend, RelationsManager.VisitStatus.CompletedVisit }));
			Assert.True(reward.GetComponentsInChildren<GUIItemCount>().Length >= 2);
		}
	}

	[Fact]
	public void FriendRewardsTurnTheFreeCardSellTheNextForCoinsAndPayTheTurnedOnes()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			game.Server.Player.Other(5001).PinsCleared[AccountScreen.Today(game)] = PlayerState.PinsPerVisit;
			GUIFriendRewards rewards = GameManager.GetGUIElement<GUIFriendRewards>();
			GameManager.GetGUIElement<GUIPlayerData>().OnClickFriendReward();
			Assert.True(game.Until(() => rewards.IsOpen, 5f));
			FriendRewardDay day = game.Server.Player.FriendRewardDays[AccountScreen.Today(game)];

			FriendRewardManager.TurnCardRequest(rewards.CardElements[0]);
			Assert.True(game.Until(() => rewards.CardElements[0].IsTurned, 5f));
			FriendRewardManager.TurnCardRequest(rewards.CardElements[1]);
			GUIBuyFriendReward buy = GameManager.GetGUIElement<GUIBuyFriendReward>();
			Assert.True(game.Until(() => buy.IsOpen, 5f));
			Assert.Equal(1, day.Rewards.Count(r => r.Opened));
			Assert.False(rewards.CardElements[1].IsTurned);

			int coins = GameManager.Player.Coins;
			buy.OnClickBuy();
			Assert.True(game.Until(() => rewards.CardElements[1].IsTurned, 5f));
			Assert.Equal(coins - PlayerState.CardCoins, GameManager.Player.Coins);
			Assert.Equal(2, day.Rewards.Count(r => r.Opened));

			int money = game.Server.Player.Money;
			coins = game.Server.Player.Coins;
			rewards.OnClickAccept();
			Assert.True(game.Until(() => day.Claimed && !NetworkManager.RequestInProgress, 5f));
			Assert.Equal(money + day.Rewards.Where(r => r.Opened && r.ItemID == -2).Sum(r => r.Amount), game.Server.Player.Money);
			Assert.Equal(coins + day.Rewards.Where(r => r.Opened && r.ItemID == -3).Sum(r => r.Amount), game.Server.Player.Coins);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.False(FriendRewardManager.HasFriendReward);
			Assert.False(rewards.IsOpen);
		}
	}

	[Fact]
	public void AnOpenedGiftGivesItsContentAndLeavesTheFarm()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			game.Server.Player.Gifts.Add(new Gift { ID = 7, Money = 150, Coins = 3 });
			NetworkRequests.GetGifts();
			Assert.True(game.Until(() => SpecialOfferManager.ActualGifts.Count == 1, 5f));
			BuildingGift gift = SpecialOfferManager.ActualGifts[0];
			int money = GameManager.Player.Money;
			int coins = GameManager.Player.Coins;

			GameManager.BuildingClick(gift, false);
			Assert.True(game.Until(() => SpecialOfferManager.ActualGifts.Count == 0, 5f));
			Assert.Equal(money + 150, GameManager.Player.Money);
			Assert.Equal(coins + 3, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.Empty(game.Server.Player.Gifts);
			Assert.True(gift == null);
		}
	}
}

public class AccountMessageTests
{
	private static GUIMessageMenu Write(string receiver, string subject, string text)
	{
		MessageManager.Initialize(receiver);
		GUIMessageMenu menu = GameManager.GetGUIElement<GUIMessageMenu>();
		menu.MessageInputFieldSubject.value = subject;
		menu.MessageInputFieldText.value = text;
		menu.OnClickSendMessage();
		return menu;
	}

	[Fact]
	public void ASentMessageReachesTheFriendAndShowsInTheOutbox()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIMessageMenu menu = Write("Clara", "Show tonight", "Come and see the lions.");
			Assert.True(game.Until(() => AccountScreen.Popup("messages_messageSent"), 5f));
			Assert.True(game.Until(() => MessageManager.ActualTab == MessageManager.Tab.MessageOutbox && MessageManager.Messages != null && MessageManager.Messages.Count == 1, 5f));

			Message sent = game.Server.Player.Messages(0).Last();
			Assert.Equal(5001, sent.ToID);
			Assert.Equal("Come and see the lions.", sent.Text);
			Assert.Equal("Show tonight", MessageManager.Messages[0].Subject);
			Assert.Equal("Clara", menu.ScrollViewGrid.GetComponentInChildren<GUIMessageMenuElement>().LabelPlayer.text);
			Assert.Equal(string.Empty, menu.MessageInputFieldText.value);
			Assert.Equal(2, MessageManager.UnreadMessages);
			Assert.Equal("2", menu.LabelUnreadMessages.text);
		}
	}

	[Fact]
	public void AMessageReadFromTheInboxOpensAndIsNoLongerUnread()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIActionBar>().OnClickMessages();
			GUIMessageMenu menu = GameManager.GetGUIElement<GUIMessageMenu>();
			Assert.True(game.Until(() => menu.ScrollViewGrid.GetComponentsInChildren<GUIMessageMenuElement>().Length == 2, 5f));
			Assert.Equal(2, MessageManager.UnreadMessages);

			menu.ScrollViewGrid.GetComponentsInChildren<GUIMessageMenuElement>().Single(e => e.Data.PlayerName == "Clara").OnClick();
			GUIPlayerMessage message = GameManager.GetGUIElement<GUIPlayerMessage>();
			Assert.True(game.Until(() => message.IsOpen, 5f));
			Message stored = game.Server.Player.Messages(0).Single(m => m.FromID == 5001);
			Assert.Equal(stored.Text, AccountScreen.Widget<UILabel>(message, "labelText").text);
			Assert.Equal("Clara", AccountScreen.Widget<UILabel>(message, "labelPlayerName").text);
			Assert.False(stored.IsNew);
			Assert.Equal(1, MessageManager.UnreadMessages);
			Assert.Equal("1", menu.LabelUnreadMessages.text);
		}
	}

	[Fact]
	public void AMessageToAnUnknownPlayerIsRefusedAndNotSent()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			int messages = game.Server.Player.Messages(0).Count;
			Write("Nobody", "Hello", "Is anyone there?");
			Assert.True(game.Until(() => AccountScreen.Popup("warning_unknown player"), 5f));

			Assert.Equal(messages, game.Server.Player.Messages(0).Count);
			Assert.Equal(0, game.Server.Player.MessagesSent);
			Assert.NotEqual(MessageManager.Tab.MessageOutbox, MessageManager.ActualTab);
		}
	}
}
