/*
 * Drives the game's account, profile, settings, cross-promotion, relations, gift and message
 * screens the way a player would, then checks that what the client shows agrees with what the game
 * server holds. Each test builds a GameRun in a using block, calls Load, and clicks by calling the
 * GUI handlers directly. game.Until then waits up to a number of seconds of game time for a
 * condition and returns whether it came true. The AccountScreen helpers find popups by their
 * translated text, read private widget fields by reflection, and give the server's current day.
 * Static state that a test changes, namely a log handler and an environment variable, is put back
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alvario.Modules.Core;
using Alvario.Modules.CrossPromotion;
using GameServerStandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What the account and social screens show, read as the player sees it.</summary>
internal static class AccountScreen
{
	/// <summary>
	/// Compares each popup label with the translation of the key rather than with the key itself,
	/// so the check names the message by key whatever the translation says.
	/// </summary>
	public static bool Popup(string key)
	{
		return Object.FindObjectsOfType<Popup>().Any(p => p.Label.text == TranslationManager.GetTranslation(key));
	}

	/// <summary>The widget the screen's field holds.</summary>
	public static T Widget<T>(Component screen, string field) where T : Component
	{
		// Looks the field up among public and non-public instance fields. If the name is wrong,
		// GetField gives null and the GetValue call throws, so the test fails with a
		// NullReferenceException instead of an assertion.
		object value = screen.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(screen);
		// Screens hold some widgets as GameObjects and some as components; both are reduced to
		// their GameObject before the component of type T is fetched. A null field value also
		// throws here.
		return (value as GameObject ?? ((Component)value).gameObject).GetComponent<T>();
	}

	/// <summary>The server's day, as it keeps the visits and friend rewards.</summary>
	public static string Today(GameRun game)
	{
		// The server clock counts seconds since the Unix epoch; the cast drops the fraction and
		// the day is taken in UTC. A clock of 90000 lands one day and one hour after the epoch, so
		// it gives the epoch's day plus one. Keys in the day-indexed dictionaries must use this
		// same format.
		return DateTimeOffset.FromUnixTimeSeconds((long)game.Server.Clock()).UtcDateTime.ToString("yyyy-MM-dd");
	}
}

/// <summary>
/// Tests for the profile, the highscore, audio, tips, achievements, the advanced settings, support,
/// snapshots, local notifications and logins.
/// </summary>
public class AccountProfileTests
{
	[Fact]
	public void NameAndAvatarChangedFromTheProfileAreTheServersToo()
	{
		// A fresh GameRun for each test; disposing it at the end of the block ends that run.
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIProfileStats stats = GameManager.GetGUIElement<GUIProfileStats>();
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			// Until returns false once the 5 seconds pass, so wrapping it in Assert.True turns a
			// timeout into a test failure.
			Assert.True(game.Until(() => stats.IsOpen, 5f));
			int avatar = GameManager.Player.Avatar;

			// The name handler is called once before the input holds the new name and once after,
			// and the typed value is only sent on the second call.
			stats.OnClickChangeName();
			stats.GetComponentInChildren<UIInput>(true).value = "Juggler";
			stats.OnClickChangeName();
			stats.OnClickChangeAvatar();
			stats.OnClickChangeAvatarForward();
			Assert.True(game.Until(() => GameManager.Player.Avatar != avatar, 5f));

			Assert.Equal("Juggler", GameManager.Player.Name);
			Assert.Equal("Juggler", game.Server.Player.Name);
			Assert.Equal("Juggler", AccountScreen.Widget<UILabel>(stats, "labelPlayerName").text);
			// The avatar index wraps at ten: stepping forward from 9 gives 0, and from 3 gives 4.
			Assert.Equal((avatar + 1) % 10, game.Server.Player.Avatar);
			Assert.Equal(game.Server.Player.Avatar, GameManager.Player.Avatar);
			// The sprite name pads the avatar to two digits, so avatar 3 shows as "avatar_03".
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
			// The server turns this name down; the test waits for the forbidden-name popup and
			// then checks that the old name survives on the client, on the server and in the
			// label.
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
			// The expected order is every other player except the tutorial friend, plus the
			// player, sorted by points from high to low. OrderByDescending is stable, so on a tie
			// the others keep their server order and the player comes after them.
			string[] ranking = game.Server.Player.Others.Where(p => p.ID != PlayerState.TutorialFriendID).Select(p => new { p.Name, p.Farm.Points })
				.Concat(new[] { new { game.Server.Player.Name, game.Server.Player.Points } }).OrderByDescending(p => p.Points).Select(p => p.Name).ToArray();
			Assert.Equal(ranking, rows);
			// Every ranked player fits on one page, so the page display reads "1 / 1".
			Assert.Equal("1 / 1", AccountScreen.Widget<UILabel>(tab, "labelPageDisplay").text);

			tab.OnClickJump();
			Assert.True(game.Until(() => AccountScreen.Widget<UILabel>(tab, "labelPlayerName").text == GameManager.Player.Name, 5f));
			// Ranks count from one: a player at index 0 of the expected order must have rank 1.
			Assert.Equal(Array.IndexOf(ranking, GameManager.Player.Name) + 1, HighscoreManager.Highscore.Single(e => e.Name == GameManager.Player.Name).Rank);
			// After the jump to the player's own place, the page view is hidden.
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
			// Both PlayerPrefs keys come from AudioManager's private fields, so the test follows
			// whatever keys the manager writes.
			string musicKey = (string)typeof(AudioManager).GetField("playerPrefsSaveIndexMusic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);
			string soundKey = (string)typeof(AudioManager).GetField("playerPrefsSaveIndexSound", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(audio);

			settings.OnClickChangeMusic(false);
			// Reading with a default of 1 means a key that was never written would fail the music
			// check. The sound key must still read 1, which shows the music switch left the sound
			// setting alone.
			Assert.Equal(0f, PlayerPrefs.GetFloat(musicKey, 1f));
			Assert.Equal(1f, PlayerPrefs.GetFloat(soundKey, 1f));
			settings.OnClickChangeMusic(true);
			// One frame passes before the volume and the playing clip are checked.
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
			// The notices tab has an opening phase, and the test waits for it to end before it
			// touches the toggle.
			Assert.True(game.Until(() => !GUIProfileNotices.CurrentlyOpening, 2f));

			UIToggle showtime = AccountScreen.Widget<UIToggle>(notices, "toggleShowtime");
			Assert.True(showtime.value);
			// The toggle's value is set and then its handler is called directly, so the change
			// reaches the server through OnToggleShowtime.
			showtime.value = false;
			notices.OnToggleShowtime();
			Assert.True(game.Until(() => game.Server.Player.TipSettings.ContainsKey("Showtime"), 5f));
			// The server stores a switched-off tip as 0 under its name.
			Assert.Equal(0, game.Server.Player.TipSettings["Showtime"]);

			// Going back to the own farm and loading again shows the tip state comes from the
			// server. The Customer tip staying on shows that only the switched tip changed.
			GameManager.GoBackToOwnFarm();
			Assert.True(game.Load());
			Assert.False(NoticeManager.GetState(NoticeManager.Notice.Showtime));
			Assert.True(NoticeManager.GetState(NoticeManager.Notice.Customer));
		}
	}

	[Fact]
	public void ReachedAchievementsArePaidWhenLookedAtAndTheirExperienceShowsTheLevelUp()
	{
		using (GameRun game = new GameRun())
		{
			// The starting farm's 13 structures reach the first two levels of "Structures".
			game.Server.Player.Points = 2;
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIProfileStats>().IsOpen, 5f));
			GameManager.GetGUIElement<GUIProfileMenu>().OnClickAchievements();

			GUILevelupMenu levelup = GameManager.GetGUIElement<GUILevelupMenu>();
			Assert.True(game.Until(() => levelup.IsOpen, 5f));
			Assert.Equal(2, GameManager.Player.Level);
			// 2 is the experience that the server points give, and 15 and 40 come from the two
			// achievement levels. The popup below shows 40 for the last of them.
			Assert.Equal(2 + 15 + 40, GameManager.Player.Experience);
			// 150 and 400 are the two achievements' money (400 shows in the popup below), and 200
			// is the amount shown on the level-up window.
			Assert.Equal(500 + 150 + 400 + 200, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			// The server's order of rewarded achievements is not part of the check, so the list is
			// sorted first.
			Assert.Equal(new[] { "Structures:1", "Structures:2" }, game.Server.Player.RewardedAchievements.OrderBy(a => a));
			Assert.True(game.Until(() => levelup.GetComponentsInChildren<GUIItemCount>().Any(c => c.labelCount.text == "200"), 3f));

			// The achievement window comes next; it shows the last achievement reached.
			levelup.OnClickClose();
			GUIAchievementPopup popup = GameManager.GetGUIElement<GUIAchievementPopup>();
			Assert.True(game.Until(() => popup.IsOpen, 2f));
			// The first two counts on the popup are the last achievement's experience and money,
			// in that order.
			Assert.Equal(new[] { "40", "400" }, popup.GetComponentsInChildren<GUIItemCount>().Take(2).Select(c => c.labelCount.text));
		}
	}

	[Fact]
	public void InvitesAndMessagesBlockedInTheSettingsAreKeptOnTheServer()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUIAdvancedSettings settings = OpenAdvancedSettings(game);
			UIToggle invites = AccountScreen.Widget<UIToggle>(settings, "toggleAllowFriendInvites");
			UIToggle messages = AccountScreen.Widget<UIToggle>(settings, "toggleAllowMessages");
			Assert.True(invites.value);
			Assert.True(messages.value);
			// Unlike the tip toggle, setting these values alone is enough to reach the server; no
			// handler is called by the test.
			invites.value = false;
			messages.value = false;
			Assert.True(game.Until(() => game.Server.Player.BlockFriendRequests && game.Server.Player.BlockMessages, 5f));
			settings.Close();

			// Loaded again, the profile takes the settings the server hands out.
			GameManager.GoBackToOwnFarm();
			Assert.True(game.Load());
			// The settings object is kept before opening so the test can show that opening after
			// the reload replaced it with the server's.
			StatsManager.Settings before = StatsManager.PlayerSettings;
			settings = OpenAdvancedSettings(game);
			Assert.NotSame(before, StatsManager.PlayerSettings);
			Assert.False(AccountScreen.Widget<UIToggle>(settings, "toggleAllowFriendInvites").value);
			Assert.False(AccountScreen.Widget<UIToggle>(settings, "toggleAllowMessages").value);
		}
	}

	[Fact]
	public void TheSupportLinkOpensWithThePlayersID()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.OpenCircusShowMenu();
			GUICircusShowNew.Instance.OnClickInfo();
			GUIInfo info = GameManager.GetGUIElement<GUIInfo>();
			Assert.True(info.IsOpen);
			// The support link is fetched when the info window opens, so the click waits for that
			// call and for no request to be running.
			Assert.True(game.Until(() => game.Server.Calls.Contains("user__getSupportLink") && !NetworkManager.RequestInProgress, 5f));

			info.OnClickSupport();
			// Single requires that exactly one URL was opened. Only the part up to the "&" after
			// the player's ID is checked.
			Assert.StartsWith(game.Server.Url + "support?user=" + GameManager.Player.ID + "&", Application.OpenedURLs.Single());
		}
	}

	[Fact]
	public void ASnapshotOfTheParkIsFramedShownAndShared()
	{
		using (GameRun game = new GameRun())
		{
			// The points are those of the sixth threshold, which is enough here for the snapshot
			// button to be shown.
			game.Server.Player.Points = PlayerState.LevelThresholds[5];
			Assert.True(game.Load());
			GUISnapShotCamera camera = GameManager.GetGUIElement<GUISnapShotCamera>();
			// The frame's pictures, as the scene holds them.
			Scene.Set(camera, "borderTopTexture", Solid(1, 10, Color.red));
			// Each frame picture is a single colour, so any pixel the snapshot takes from it has a
			// known value.
			Scene.Set(camera, "borderBottomTexture", Solid(1, 10, Color.blue));
			Scene.Set(camera, "borderSideTexture", Solid(10, 1, Color.green));
			Scene.Set(camera, "brandingTexture", Solid(100, 40, Color.white));
			GUIActionBar bar = GameManager.GetGUIElement<GUIActionBar>();
			Assert.True(bar.BtnSnapShot.gameObject.activeSelf);
			bar.OnClickCamera();
			Assert.True(camera.IsOpen);
			camera.OnClickSnapShot();

			GUISnapShotShare share = GameManager.GetGUIElement<GUISnapShotShare>();
			Assert.True(game.Until(() => share.IsOpen, 3f));
			Texture2D picture = GUISnapShotCamera.TheSnapshot;
			// The snapshot has the screen's size. The pixel positions below assume a 1280 by 720
			// screen, with rows counted from the bottom: row 715 is near the top and row 5 near
			// the bottom.
			Assert.Equal(new[] { Screen.width, Screen.height }, new[] { picture.width, picture.height });
			Assert.Equal(Color.red, picture.GetPixel(640, 715));
			Assert.Equal(Color.blue, picture.GetPixel(640, 5));
			Assert.Equal(Color.green, picture.GetPixel(5, 360));
			Assert.Equal(Color.green, picture.GetPixel(1275, 360));
			// An x of 1280 − 20 − 50 = 1210 lies in the middle of the 100-wide branding picture if
			// it sits 20 pixels in from the right edge.
			Assert.Equal(Color.white, picture.GetPixel(1280 - 20 - 50, 40));
			// The share window shows the very texture that was taken, not a copy.
			Assert.Same(picture, AccountScreen.Widget<UITexture>(share, "snapshotTexture").mainTexture);

			share.OnClickShare();
			// Sharing hands that same texture to the native share call once and closes the window.
			Assert.Same(picture, MobileNative.Shared.Single().Image);
			Assert.False(share.IsOpen);
		}
	}

	[Fact]
	public void GoingToTheBackgroundSchedulesTheRemindersAndComingBackCancelsThem()
	{
		using (GameRun game = new GameRun())
		{
			game.Server.Player.Points = 30;
			// A building still under construction, whose work ends 600 seconds after the server's
			// current time.
			game.Server.Player.Buildings.Add(new BuildingState { ID = 21, Type = 23, X = 21, Y = 20, Constructed = false, ConstructionEnd = game.Server.Clock() + 600 });
			Assert.True(game.Load());
			Assert.Empty(LocalNotificationAndroid.Scheduled);

			// The bakery being built (code 100), the next day's reminder (110) and the two weeks' one (112).
			Engine.Pause(true);
			LocalNotificationAndroid.Notification[] scheduled = LocalNotificationAndroid.Scheduled.OrderBy(n => n.Id).ToArray();
			Assert.Equal(new[] { 100, 110, 112 }, scheduled.Select(n => n.Id));
			// The delays allow for time that passed while the game loaded: 590 to 600 seconds for
			// the construction, one day of 86400 seconds, and fourteen days.
			Assert.InRange(scheduled[0].Delay, 590, 600);
			Assert.InRange(scheduled[1].Delay, 86399, 86400);
			Assert.InRange(scheduled[2].Delay, 14 * 86400 - 1, 14 * 86400);

			Engine.Pause(false);
			// Returning from the background cancels every reminder that was scheduled.
			Assert.Empty(LocalNotificationAndroid.Scheduled);
		}
	}

	private static Texture2D Solid(int width, int height, Color color)
	{
		Texture2D texture = new Texture2D(width, height);
		// Fills all width × height pixels with one colour; a 1 by 10 texture gets 10 pixels.
		texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
		return texture;
	}

	/// <summary>The profile opened from the action bar, and its settings button.</summary>
	private static GUIAdvancedSettings OpenAdvancedSettings(GameRun game)
	{
		GUIProfileStats stats = GameManager.GetGUIElement<GUIProfileStats>();
		GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
		// The test waits for network requests to finish before it opens the settings, so the
		// toggles show the loaded values.
		Assert.True(game.Until(() => stats.IsOpen && !NetworkManager.RequestInProgress, 5f));
		stats.OnClickAudioSettings();
		GUIAdvancedSettings settings = GameManager.GetGUIElement<GUIAdvancedSettings>();
		Assert.True(settings.IsOpen);
		return settings;
	}

	[Fact]
	public void TheDeviceAccountLoadsAgainAfterANameLogin()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
			GameManager.GetGUIElement<GUIProfileStats>().OnClickChangePassword();
			GUIChangePassword password = GameManager.GetGUIElement<GUIChangePassword>();
			AccountScreen.Widget<UIInput>(password, "inputPassword").value = "Hoop5";
			AccountScreen.Widget<UIInput>(password, "inputPasswordRepeat").value = "Hoop5";
			// The password is changed first so that the name login below can use it.
			password.OnClickChangePassword();
			Assert.True(game.Until(() => AccountScreen.Popup("popup_changePW_success"), 5f));

			LogIn(game, GameManager.Player.Name, "Hoop5");
			Assert.True(game.Load());
			// After the name login the client's test user ID is the server player's session ID,
			// and the name is kept in PlayerPrefs for the next start.
			Assert.Equal(game.Server.Player.Ssid, GameManager.TestuserID);
			Assert.Equal(GameManager.Player.Name, PlayerPrefs.GetString("username"));

			// Switching back to the device account removes the saved name, closes the account
			// screen, and stores the session ID under "SSID".
			OpenChangeAccount(game).OnClickDeviceAccount();
			Assert.True(game.Load());
			Assert.False(PlayerPrefs.HasKey("username"));
			Assert.False(GameManager.GetGUIElement<GUIChangeAccount>().IsOpen);
			Assert.Equal(game.Server.Player.ID, GameManager.Player.ID);
			Assert.Equal(game.Server.Player.Ssid, GameManager.TestuserID);
			Assert.Equal(GameManager.TestuserID, PlayerPrefs.GetString("SSID"));
		}
	}

	[Fact]
	public void ARefusedLoginStaysOnTheAccountScreenAndTheServerAnswersOn()
	{
		List<string> errors = new List<string>();
		// Collects only errors and exceptions, each with its stack trace, so warnings do not
		// count.
		Application.LogCallback noteErrors = (text, trace, type) =>
		{
			if (type == LogType.Error || type == LogType.Exception)
			{
				errors.Add(text + "\n" + trace);
			}
		};
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// The handler is added only after the first load, so messages logged while loading are
			// not counted.
			Application.logMessageReceived += noteErrors;
			try
			{
				LogIn(game, GameManager.Player.Name, "wrong");
				GUIChangeAccount account = GameManager.GetGUIElement<GUIChangeAccount>();
				Assert.True(game.Until(() => account.IsOpen && AccountScreen.Popup("popup_changeAccount_failure"), 30f));
				// The result is ignored on purpose: this only gives a late error up to 5 seconds
				// to appear before the list is checked for being empty.
				game.Until(() => errors.Count > 0, 5f);
				Assert.Empty(errors);
				Assert.True(account.IsOpen);
				// A refused login leaves the client with no player loaded.
				Assert.Null(GameManager.Player);

				// An error the game logs now is reported without a session.
				Debug.LogError("Lost the ringmaster's hat");
				// The error logged just above also lands in the errors list; the Single check
				// further down relies on it being the only entry.
				Assert.True(game.Until(() => game.Server.ErrorReports.Any(r => r.Contains("Lost the ringmaster's hat")) && !NetworkManager.RequestInProgress, 5f));

				// With no player loaded, LogIn uses the account screen that is already open, and
				// the name has to come from the server.
				LogIn(game, game.Server.Player.Name, "wrong2");
				// Three user__login calls must reach the server in all, so the second refused
				// attempt is answered too and the account screen stays open.
				Assert.True(game.Until(() => game.Server.Calls.Count(c => c == "user__login") == 3 && GameManager.GetGUIElement<GUIChangeAccount>().IsOpen, 30f));
				Assert.Single(errors);
			}
			finally
			{
				// The log event is static, so the handler is removed even when an assertion fails.
				Application.logMessageReceived -= noteErrors;
			}
		}
	}

	private static GUIChangeAccount OpenChangeAccount(GameRun game)
	{
		GameManager.GetGUIElement<GUIActionBar>().OnClickSettings();
		Assert.True(game.Until(() => GameManager.GetGUIElement<GUIProfileStats>().IsOpen, 5f));
		GameManager.GetGUIElement<GUIProfileStats>().OnClickChangeAccount();
		GUIChangeAccount account = GameManager.GetGUIElement<GUIChangeAccount>();
		Assert.True(account.IsOpen);
		return account;
	}

	/// <summary>A name login from the account screen, opened from the profile while the game runs.</summary>
	private static void LogIn(GameRun game, string name, string password)
	{
		// With a player loaded, the account screen is opened through the profile; after a refused
		// login it is already open.
		GUIChangeAccount account = GameManager.Player != null ? OpenChangeAccount(game) : GameManager.GetGUIElement<GUIChangeAccount>();
		AccountScreen.Widget<UIInput>(account, "inputName").value = name;
		AccountScreen.Widget<UIInput>(account, "inputPassword").value = password;
		account.OnClickLogin();
	}
}

/// <summary>
/// Tests for the cross-promotion window: its games, promo and news menus, paging, closing and
/// failed fetches.
/// </summary>
public class AccountCrossPromotionTests
{
	[Fact]
	public void TheCrossPromotionShowsTheServersMenusAndClosingGivesTheGameBack()
	{
		using (GameRun game = new GameRun())
		{
			// The points of the sixth threshold give level 7, as the next check asserts, and that
			// level shows the cross-promotion button.
			game.Server.Player.Points = PlayerState.LevelThresholds[6];
			for (int i = 1; i <= 9; i++)
			{
				// Nine archive articles are added; their day numbers fall as i rises, so each one
				// is older than the one before. The news checks below count on the server holding
				// eleven articles in all.
				game.Server.PromoNews.Add(new PromoArticle { Date = "2024-04-" + (20 - i) + " 10:00:00", Title = "From the archive " + i, Teaser = "An older article.", Html = "<article><p>Page " + i + ".</p></article>" });
			}
			// An address that cannot be read adds nothing; an embedded video with options shows its thumbnail.
			game.Server.PromoNews[2].Html = "<article><p>Page 1.</p><iframe src=\"https://www.you tube.com/embed/x\"></iframe><iframe src=\"https://www.youtube.com/embed/abc?rel=0\"></iframe></article>";
			Assert.True(game.Load());
			Assert.Equal(7, GameManager.Player.Level);
			GUIActionBar bar = GameManager.GetGUIElement<GUIActionBar>();
			Assert.True(AccountScreen.Widget<Transform>(bar, "buttonCrossPromotion").gameObject.activeSelf);
			// Both cameras are kept before opening, so the test can check that closing turns them
			// back on.
			Camera main = Camera.main;
			Camera ui = UICamera.mainCamera;

			bar.OnClickCrossPromotion();
			CrossPromotionPopUp popUp = ((CrossPromotionModule)ModuleManager.GetModule<ICrossPromotionModule>()).PopUp;
			Assert.True(popUp.gameObject.activeInHierarchy);
			// While the window is open, the main camera is off, the UI camera's object is inactive
			// and game input is blocked.
			Assert.False(main.enabled);
			Assert.False(ui.gameObject.activeSelf);
			Assert.True(InputManager.BlockInput);
			GamesMenu games = Assert.IsType<GamesMenu>(popUp.MenuList[0]);
			PromoMenu promo = Assert.IsType<PromoMenu>(popUp.MenuList[1]);
			NewsMenu news = Assert.IsType<NewsMenu>(popUp.MenuList[2]);

			// The games menu lists the other games, a promoted one with its reward.
			Assert.True(game.Until(() => games.IsSetupRoutineComplete && !games.Refreshing, 5f));
			Assert.True(games.ButtonActiveGO.activeSelf);
			Assert.False(promo.gameObject.activeSelf || news.gameObject.activeSelf);
			PromoContainer[] tiles = games.GridGO.GetComponentsInChildren<PromoContainer>();
			// The list follows the server's order and leaves out the game's own entry.
			Assert.Equal(game.Server.PromoGames.Where(g => g.ID != GameServer.OwnGameID).Select(g => g.Text), tiles.Select(t => t.TextCom.text));
			Assert.True(tiles[0].BanderoleGO.activeSelf);
			Assert.Equal("50", tiles[0].BanderoleRewardAmountText);
			Assert.False(tiles[1].BanderoleGO.activeSelf);

			// The promo menu lists only the promoted games, below the server's welcome.
			popUp._MenuButtonPressed(promo);
			Assert.True(game.Until(() => promo.IsSetupRoutineComplete && !promo.Refreshing, 5f));
			Assert.False(games.gameObject.activeSelf);
			// The promo menu keeps only the games whose reward is above zero.
			Assert.Equal(game.Server.PromoGames.Where(g => g.ID != GameServer.OwnGameID && g.Reward > 0).Select(g => g.Text), promo.GridGO.GetComponentsInChildren<PromoContainer>().Select(t => t.TextCom.text));
			Assert.Equal(game.Server.PromoWelcome, AccountScreen.Widget<TextMeshProUGUI>(promo, "welcomeTextCom").text);
			// The text shown for an empty list stays hidden because the list has entries.
			Assert.False(AccountScreen.Widget<TextMeshProUGUI>(promo, "emptyTextCom").gameObject.activeSelf);

			// The news come a page of ten at a time; pulling past the end and holding there, still dragging, brings one more.
			popUp._MenuButtonPressed(news);
			Assert.True(game.Until(() => news.IsSetupRoutineComplete && !news.Refreshing, 5f));
			// The first page holds ten articles, and each title is wrapped in bold tags.
			Assert.Equal(game.Server.PromoNews.Take(10).Select(a => "<b>" + a.Title + "</b>"), Titles(news));
			// The third article is the one whose HTML was replaced above. The unreadable address
			// adds no image, and the video address, with its options dropped, yields one thumbnail
			// URL built from the video's ID.
			Assert.Equal(new[] { "https://img.youtube.com/vi/abc/maxresdefault.jpg" }, news.GridGO.GetComponentsInChildren<NewsContainer>()[2].BodyPanelGO.GetComponentsInChildren<NewsImage>(true).Select(image => image.ImageUrl));
			NewsContainer jugglers = news.GridGO.GetComponentsInChildren<NewsContainer>()[1];
			// Folding the article open shows its body, and CurrentText holds the HTML turned into
			// rich text: paragraphs become blank lines, strong text becomes bold, and list items
			// become indented dashes.
			jugglers._FoldButtonPressed();
			Assert.True(jugglers.BodyPanelGO.activeInHierarchy);
			Assert.Equal("<b>Two jugglers join the ring.</b>\n\nThey juggle <b>clubs</b> and rings:\n\n<space=5em><b>-</b><indent=10em>Anna</indent>\n<space=5em><b>-</b><indent=10em>Ben</indent>", jugglers.CurrentText);
			// A normalized position of 0 is the bottom of the scroll view. The drag starts there,
			// holds for ten frames, and then drags again before ending.
			popUp.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 0f;
			news.OnBeginDrag(new PointerEventData());
			news.OnDrag(new PointerEventData());
			Engine.Run(10);
			news.OnDrag(new PointerEventData());
			news.OnDrag(new PointerEventData());
			news.OnEndDrag(new PointerEventData());
			// One more article is loaded, making 11 entries, and the full list then matches the
			// server's in order.
			Assert.True(game.Until(() => news.GridGO.transform.childCount == 11, 5f));
			Assert.Equal(game.Server.PromoNews.Select(a => "<b>" + a.Title + "</b>"), Titles(news));
			Assert.Contains("crosspromo", game.Server.Calls);
			Assert.Contains("mobilenews", game.Server.Calls);

			// Escape closes it, as the close button does after it opened again with its menus.
			Input.KeysUp.Add(KeyCode.Escape);
			// A single frame is needed for the key release to be read.
			Engine.Step();
			Assert.False(popUp.gameObject.activeSelf);
			Assert.True(main.enabled);
			Assert.True(ui.gameObject.activeSelf);
			Assert.False(InputManager.BlockInput);
			bar.OnClickCrossPromotion();
			Assert.True(popUp.gameObject.activeSelf);
			// Opening the window again reuses the three menus and the news already loaded rather
			// than building them anew.
			Assert.Equal(3, popUp.MenuList.Count);
			Assert.Equal(11, news.GridGO.transform.childCount);

			// Once the refresh cooldown has run out, the games menu loads its list again in place of the old one.
			game.Until(() => false, popUp.CrossPromotionModule.RefreshCooldownSeconds + 1f);
			popUp._MenuButtonPressed(games);
			Assert.True(game.Until(() => games.IsSetupRoutineComplete && !games.Refreshing, 5f));
			Assert.Equal(game.Server.PromoGames.Where(g => g.ID != GameServer.OwnGameID).Select(g => g.Text), games.GridGO.GetComponentsInChildren<PromoContainer>().Select(t => t.TextCom.text));
			popUp._CloseButtonPressed();
			Assert.False(popUp.gameObject.activeSelf);
			Assert.True(main.enabled);
			Assert.True(ui.gameObject.activeSelf);
			Assert.False(InputManager.BlockInput);

			// The hidden menus take no part when the app goes to the background and back.
			Engine.Pause(true);
			Engine.Pause(false);
			// One second passes after the return from the background so that any error the hidden
			// menus raise can be logged.
			game.Until(() => false, 1f);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void AMenuWhoseListCannotBeFetchedHidesItsLoadingCircle()
	{
		// Binding to port 0 gets a free local port; stopping the listener leaves nothing listening
		// there, so requests to it fail.
		System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		probe.Start();
		string closed = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		try
		{
			// The setup action runs as the GameRun is built, so the game reads the promotion
			// address from the environment variable.
			using (GameRun game = new GameRun(() => Environment.SetEnvironmentVariable("CIRCUS_PROMO_URL", closed)))
			{
				game.Server.Player.Points = PlayerState.LevelThresholds[6];
				Assert.True(game.Load());
				GameManager.GetGUIElement<GUIActionBar>().OnClickCrossPromotion();
				CrossPromotionPopUp popUp = ((CrossPromotionModule)ModuleManager.GetModule<ICrossPromotionModule>()).PopUp;
				GamesMenu games = Assert.IsType<GamesMenu>(popUp.MenuList[0]);
				// The games menu starts its fetch as soon as the window opens.
				Assert.True(games.Refreshing);
				Assert.True(game.Until(() => !games.Refreshing, 5f));
				// Once the failed fetch ends, the loading circle must be hidden rather than left
				// spinning.
				Assert.False(popUp.LoadingCircleBackgroundGO.activeSelf);
			}
		}
		finally
		{
			// The variable is cleared even if the test fails.
			Environment.SetEnvironmentVariable("CIRCUS_PROMO_URL", null);
		}
	}

	/// <summary>The titles of the news menu's articles, as their headers show them under the date.</summary>
	private static string[] Titles(NewsMenu news)
	{
		// Each header holds the date on its first line and the title on its second, so index 1
		// picks the title.
		return news.GridGO.GetComponentsInChildren<NewsContainer>().Select(c => c.HeaderGO.GetComponent<TextMeshProUGUI>().text.Split('\n')[1]).ToArray();
	}
}

/// <summary>
/// Tests for friends: visit logs, search, invites, friend slots, farm visits, finishing visits,
/// friend rewards and gifts.
/// </summary>
public class AccountRelationsTests
{
	private static bool OpenRelations(GameRun game)
	{
		GameManager.GetGUIElement<GUIActionBar>().OnClickRelations();
		// Waits until the relations window is open and the friend list has arrived, because the
		// tests read that list right after.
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
			// The visit log is a private list of private entries, and each entry's date label is
			// read by reflection.
			System.Collections.IList days = (System.Collections.IList)typeof(GUIFriendInfo).GetField("dateInfos", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(info);
			UILabel[] dates = days.Cast<object>().Select(d => (UILabel)d.GetType().GetField("labelDate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d)).ToArray();
			Assert.Equal(7, dates.Length);
			// Entry 0 reads today, entry 1 reads yesterday, and entry 6 shows the server day six
			// days back in yyyy-MM-dd form.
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
			// A part of a name; the friend search must return exactly one player for it.
			search.InputField.value = "dor";
			search.SearchPlayer();
			Assert.True(game.Until(() => search.ScrollViewGrid.GetComponentsInChildren<GUISearchMenuItem>().Length == 1, 5f));

			search.ScrollViewGrid.GetComponentInChildren<GUISearchMenuItem>().OnClick();
			GUIFriendRequest request = GameManager.GetGUIElement<GUIFriendRequest>();
			Assert.True(request.IsOpen);
			Assert.False(search.IsOpen);
			request.OnClickSend();
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIFriendRequestSent>().IsOpen, 5f));

			// The server marks the player who was found as invited, and the client lists that
			// player among its own invites but not among its friends.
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
			// Setting the slots to the number of friends fills the friend list, so accepting one
			// more cannot fit.
			game.Server.Player.FriendSlots = game.Server.Player.Friends.Count();
			Assert.True(OpenRelations(game));
			int coins = GameManager.Player.Coins;
			int slots = RelationsManager.Slots;
			int price = RelationsManager.SlotPrice;
			int bruno = RelationsManager.PlayersInvite.Single(p => p.Name == "Bruno").ID;

			RelationsManager.AcceptFriendRequest(bruno);
			GUINotEnoughFriendSlots full = GameManager.GetGUIElement<GUINotEnoughFriendSlots>();
			Assert.True(game.Until(() => full.IsOpen, 5f));
			// The refused accept leaves the invite as received on the server.
			Assert.Equal(Relation.InviteReceived, game.Server.Player.Other(bruno).Relation);

			full.OnClickAddFriendSlot();
			Assert.True(game.Until(() => RelationsManager.Slots == slots + 1, 5f));
			// The added slot costs exactly the price read before, and coins and slots then agree
			// between client and server.
			Assert.Equal(coins - price, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.FriendSlots, RelationsManager.Slots);

			RelationsManager.AcceptFriendRequest(bruno);
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIFriendRequestAccepted>().IsOpen, 5f));
			Assert.True(game.Until(() => RelationsManager.PlayersFriend.Any(p => p.ID == bruno), 5f));
			Assert.Equal(Relation.Friend, game.Server.Player.Other(bruno).Relation);
			// Once the friend is accepted, no open invites are left.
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
			// One mole stands for each pin that can be cleared on a visit.
			Assert.Equal(PlayerState.PinsPerVisit, moles.Length);

			AmbientAnimalMole mole = moles[0];
			// A mole can only be struck once it has come out of hiding.
			Assert.True(game.Until(() => !mole.IsHidden, 10f));
			mole.Action();
			Assert.True(game.Until(() => VisitFriendManager.PinsRemaining == PlayerState.PinsPerVisit - 1, 5f));
			Assert.False(mole.gameObject.activeSelf);
			// The server counts cleared pins per friend and per day, keyed by the server's date.
			Assert.Equal(1, game.Server.Player.Other(5001).Cleared(AccountScreen.Today(game)));
			Assert.True(GameManager.Player.Money > money);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);

			GameManager.GetGUIElement<GUIVisitFriendBar>().OnClickHome();
			// Going home loads the own farm again: the visit ID is cleared, and the buildings,
			// owned extensions and money match the server.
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
			// The cost is the number of friends times the coins for one visit.
			Assert.Equal(game.Server.Player.Friends.Count() * PlayerState.FinishVisitCoins, cost);

			GameManager.GetGUIElement<GUIRelations>().OnClickFinishAllVisits();
			GameManager.GetGUIElement<GUIFinishAllVisits>().OnClickConfirm();
			GUIFinishAllVisitsReward reward = GameManager.GetGUIElement<GUIFinishAllVisitsReward>();
			Assert.True(game.Until(() => reward.IsOpen && RelationsManager.FinishAllVisitsCost == 0, 5f));

			Assert.Equal(coins - cost, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Coins, GameManager.Player.Coins);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.True(GameManager.Player.Money > money);
			// Every friend's pins for today are cleared in full.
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
			// Every pin of this friend is marked as cleared today, which gives the player a friend
			// reward.
			game.Server.Player.Other(5001).PinsCleared[AccountScreen.Today(game)] = PlayerState.PinsPerVisit;
			GUIFriendRewards rewards = GameManager.GetGUIElement<GUIFriendRewards>();
			GameManager.GetGUIElement<GUIPlayerData>().OnClickFriendReward();
			Assert.True(game.Until(() => rewards.IsOpen, 5f));
			FriendRewardDay day = game.Server.Player.FriendRewardDays[AccountScreen.Today(game)];

			// The first card turns for free; the second opens the buy window and stays face down
			// until it is paid for.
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
			// Buying the second card costs exactly the card price in coins.
			Assert.Equal(coins - PlayerState.CardCoins, GameManager.Player.Coins);
			Assert.Equal(2, day.Rewards.Count(r => r.Opened));

			int money = game.Server.Player.Money;
			coins = game.Server.Player.Coins;
			rewards.OnClickAccept();
			Assert.True(game.Until(() => day.Claimed && !NetworkManager.RequestInProgress, 5f));
			// Accepting pays only the turned cards: on the server, opened rewards with item ID -2
			// are added up against money and those with -3 against coins.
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
			// The gift is added on the server after loading, so only the explicit gift fetch can
			// bring it to the client.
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
			// Unity's == operator reports a destroyed object as null, so this shows the gift's
			// object was removed from the farm.
			Assert.True(gift == null);
		}
	}
}

/// <summary>
/// Tests for writing, reading and refusing player messages.
/// </summary>
public class AccountMessageTests
{
	private static GUIMessageMenu Write(string receiver, string subject, string text)
	{
		// Opens the message menu addressed to the player named by receiver, fills in the subject
		// and text, and sends.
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
			// After sending, the menu switches to the outbox, which holds the one message.
			Assert.True(game.Until(() => MessageManager.ActualTab == MessageManager.Tab.MessageOutbox && MessageManager.Messages != null && MessageManager.Messages.Count == 1, 5f));

			Message sent = game.Server.Player.Messages(0).Last();
			Assert.Equal(5001, sent.ToID);
			Assert.Equal("Come and see the lions.", sent.Text);
			Assert.Equal("Show tonight", MessageManager.Messages[0].Subject);
			Assert.Equal("Clara", menu.ScrollViewGrid.GetComponentInChildren<GUIMessageMenuElement>().LabelPlayer.text);
			// The text field is cleared after sending, while the unread count stays at 2 because
			// sending does not change it.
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
			// The inbox holds two messages, and both start unread.
			Assert.True(game.Until(() => menu.ScrollViewGrid.GetComponentsInChildren<GUIMessageMenuElement>().Length == 2, 5f));
			Assert.Equal(2, MessageManager.UnreadMessages);

			menu.ScrollViewGrid.GetComponentsInChildren<GUIMessageMenuElement>().Single(e => e.Data.PlayerName == "Clara").OnClick();
			GUIPlayerMessage message = GameManager.GetGUIElement<GUIPlayerMessage>();
			Assert.True(game.Until(() => message.IsOpen, 5f));
			Message stored = game.Server.Player.Messages(0).Single(m => m.FromID == 5001);
			Assert.Equal(stored.Text, AccountScreen.Widget<UILabel>(message, "labelText").text);
			Assert.Equal("Clara", AccountScreen.Widget<UILabel>(message, "labelPlayerName").text);
			// Opening the message marks it as read on the server, and the count drops from 2 to 1.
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

			// A refused message changes nothing on the server: its list is the same length, no
			// message is counted as sent, and the outbox is not opened.
			Assert.Equal(messages, game.Server.Player.Messages(0).Count);
			Assert.Equal(0, game.Server.Player.MessagesSent);
			Assert.NotEqual(MessageManager.Tab.MessageOutbox, MessageManager.ActualTab);
		}
	}
}
