/*
 * Starts the whole game against the local test server through GameRun and checks four start-up
 * paths: a normal login that loads the farm, a new player's first click, a stored wrong password,
 * and the news shown once a day. Each test compares the client's static managers with the server's
 * recorded Player and its Calls log.
 */
using UnityEngine;
using Xunit;

public class GameStartTests
{
	[Fact]
	public void GameLogsInAndLoadsThePlayersFarmFromTheServer()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Assert.Equal(game.Server.Player.ID, GameManager.Player.ID);
			Assert.Equal(game.Server.Player.Money, GameManager.Player.Money);
			Assert.Equal(game.Server.Player.Level, GameManager.Player.Level);
			Assert.Equal(game.Server.Player.Ssid, GameManager.TestuserID);
			Assert.Equal(PlayerPrefs.GetString("SSID"), GameManager.TestuserID);
			Assert.Equal(game.Server.Player.Buildings.Count, BuildingManager.Buildings.Count);
			Assert.Equal(GameServerStandIn.PlayerState.Items.Count, ProductionManager.Items.Count);
			Assert.Equal(game.Server.Player.Amount(1), ProductionManager.GetItemAmount(1));
			Assert.True(TranslationManager.IsInitialized);
			Assert.True(GameManager.GetGUIElement<GUIPlayerData>().IsOpen);
			Assert.False(GameManager.GetGUIElement<GUILoading>().IsOpen);
			// Calls records function names in the order they arrive, so login must reach the
			// server before the game data is fetched.
			Assert.True(game.Server.Calls.IndexOf("user__login") < game.Server.Calls.IndexOf("user__initGame"));
		}
	}

	/// <summary>
	/// The tutorials are scene content that is not written here: the scene holds none, so the
	/// first click of a new player, which starts the tutorial, starts nothing.
	/// </summary>
	[Fact]
	public void ANewPlayersFirstClickStartsNoBlankTutorial()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			Assert.True(game.Until(() => !CameraController.IsInAction, 5f));
			Mouse.Click(new Vector3(400f, 300f, 0f));
			// The condition never holds, so this simply runs three seconds of frames for the click
			// to take effect.
			game.Until(() => false, 3f);
			// GetType with true throws if the type name does not resolve, so a renamed class fails
			// the test instead of finding nothing.
			Assert.Empty(Object.FindObjectsOfType(typeof(GameManager).Assembly.GetType("Circus.Tutorials.Tutorial", true)));
			Assert.False(Circus.Tutorials.TutorialManager.InTutorial);
			Assert.Equal(0, game.Server.Player.TutorialStep);
			Assert.DoesNotContain("user__incTutorial", game.Server.Calls);
			Assert.Empty(game.Errors);
		}
	}

	[Fact]
	public void LoginWithAWrongPasswordEndsOnTheAccountScreen()
	{
		using (GameRun game = new GameRun(() =>
		{
			// These prefs are written in the before action, which GameRun runs before the scene
			// loads, so the login reads them.
			PlayerPrefs.SetString("username", "Player");
			PlayerPrefs.SetString("userpassword", Alvario.Crypto.CryptoHelper.CreateMD5("wrong"));
		}))
		{
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIChangeAccount>().IsOpen, 30f));
			Assert.False(GameManager.GameInitialized);
			Assert.Equal(string.Empty, GameManager.TestuserID);
			Assert.Null(GameManager.Player);
			Assert.DoesNotContain("user__initGame", game.Server.Calls);
		}
	}

	[Fact]
	public void TheNewsOfTheDayShowOnceAtTheStartAndNotAgainThatDay()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			GUINews news = GameManager.GetGUIElement<GUINews>();
			Assert.True(game.Until(() => news.IsOpen, 5f));
			Assert.Equal(game.Server.News[0].Headline, news.GetComponentsInChildren<UILabel>()[0].text);
			Assert.True(GameManager.GetGUIElement<GUINewsPatch>().IsOpen);
			news.Close();
			Assert.False(news.IsOpen);

			NetworkRequests.GetUserStatusUpdate();
			// A status update is requested to check that its reply does not reopen the news
			// already closed for the day.
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.False(news.IsOpen);
		}
	}
}
