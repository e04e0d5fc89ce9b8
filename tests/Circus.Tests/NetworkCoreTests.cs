/*
 * Checks the game's network layer in two parts. The first is the JSON helpers, which read loosely
 * typed reply values and encode requests. The second is NetworkManager's request queue, run
 * against the test server: duplicate dropping, a lost connection with retry, a refused function,
 * and the tutorial step reaching TutorialManager. Count tells how often a function name appears in
 * the server's Calls log.
 */
using System;
using System.Collections.Generic;
using JsonWorkaround;
using UnityEngine;
using Xunit;

public class JsonTests
{
	[Fact]
	public void ReplyValuesConvertWhateverFormTheServerSendsThemIn()
	{
		JsonObject data = Json.Decode("{\"a\": \"12\", \"b\": 7.9, \"c\": true, \"d\": null, \"list\": [1, \"2\", {\"x\": 3}]}").ToObject();
		Assert.Equal(12, data.GetInt("a"));
		// Read as an int, 7.9 gives 7, while GetString returns the number's text "7.9".
		Assert.Equal(7, data.GetInt("b"));
		Assert.Equal(7.9, data.GetDouble("b"));
		Assert.True(data.GetBool("c"));
		// A JSON null and a missing key both yield null rather than zero.
		Assert.Null(data.GetInt("d"));
		Assert.Null(data.GetInt("missing"));
		Assert.Null(data.GetObject("a"));
		Assert.Equal("7.9", data.GetString("b"));
		JsonArray list = data.GetArray("list");
		Assert.Equal(2, list.GetInt(1));
		Assert.Equal(3, list.GetObject(2).GetInt("x"));
		// An array does not convert to an object, so ToObject gives null.
		Assert.Null(list.ToObject());

		JsonTable table = new JsonTable { { "ssid", "s" }, { "requests", new JsonArray { new JsonTable { { "id", 4 } } } } };
		// The expected text has its keys in the order they were added and no whitespace.
		Assert.Equal("{\"ssid\":\"s\",\"requests\":[{\"id\":4}]}", Json.Encode(table));
	}
}

public class NetworkManagerTests
{
	private static int Count(GameRun game, string function)
	{
		return game.Server.Calls.FindAll(c => c == function).Count;
	}

	[Fact]
	public void ARepeatedRequestIsDroppedWhileTheFirstWaitsUnlessNothingIsChecked()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			List<JsonObject> replies = new List<JsonObject>();
			JsonTable stat = new JsonTable { { "ssid", GameManager.TestuserID }, { "type", "visits" }, { "number", 1 } };
			// With Similar, the second identical request is dropped while the first waits. The
			// server sees one call and only one reply arrives.
			NetworkManager.AddRequest("stats__saveStat", stat, r => replies.Add(r.ToObject()), NetworkManager.RequestCancelCheckTypes.Similar);
			NetworkManager.AddRequest("stats__saveStat", stat, r => replies.Add(r.ToObject()), NetworkManager.RequestCancelCheckTypes.Similar);
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.Single(replies);
			Assert.Equal(1, Count(game, "stats__saveStat"));

			// With Nothing, both copies go out, for three calls in all. The third reply's total of
			// 3 shows the server counted each of them.
			NetworkManager.AddRequest("stats__saveStat", stat, r => replies.Add(r.ToObject()), NetworkManager.RequestCancelCheckTypes.Nothing);
			NetworkManager.AddRequest("stats__saveStat", stat, r => replies.Add(r.ToObject()), NetworkManager.RequestCancelCheckTypes.Nothing);
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.Equal(3, Count(game, "stats__saveStat"));
			Assert.Equal(3, replies[2].GetInt("total"));
		}
	}

	[Fact]
	public void ALostConnectionStopsOnTheErrorScreenUntilRetrySendsTheRequestAgain()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			// Points the game's following requests away from the test server; the game reads the
			// address from this environment variable.
			Environment.SetEnvironmentVariable("CIRCUS_GAME_URL", "http://127.0.0.1:9/");
			NetworkRequests.ChangeUserName("Juggler");
			NetworkRequests.SaveStat("visits");
			Assert.True(game.Until(() => GameManager.GetGUIElement<GUIError>().IsOpen, 60f));
			// Ten more frames show the request is still held rather than dropped while the error
			// screen is up.
			Engine.Run(10);
			Assert.True(NetworkManager.RequestInProgress);
			Assert.DoesNotContain("user__changeName", game.Server.Calls);

			Environment.SetEnvironmentVariable("CIRCUS_GAME_URL", game.Server.Url);
			GameManager.GetGUIElement<GUIError>().OnClickConfirm();
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 10f));
			Assert.False(GameManager.GetGUIElement<GUIError>().IsOpen);
			Assert.Equal("Juggler", game.Server.Player.Name);
			Assert.Equal("Juggler", GameManager.Player.Name);
			// After the retry, the name change, queued first, reaches the server before the last
			// stat call.
			Assert.True(game.Server.Calls.IndexOf("user__changeName") < game.Server.Calls.LastIndexOf("stats__saveStat"));
		}
	}

	[Fact]
	public void ARequestTheServerRefusesIsDroppedAndTheQueueGoesOn()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			bool answered = false;
			// The server refuses this unknown function. Its callback never runs and no error
			// screen opens, and the avatar request queued behind it still goes through.
			NetworkManager.AddRequest("user__noSuchFunction", new JsonTable(), r => answered = true, NetworkManager.RequestCancelCheckTypes.Nothing);
			NetworkRequests.ChangeUserAvatar(3);
			Assert.True(game.Until(() => !NetworkManager.RequestInProgress, 5f));
			Assert.False(answered);
			Assert.False(GameManager.GetGUIElement<GUIError>().IsOpen);
			Assert.Equal(3, GameManager.Player.Avatar);
		}
	}
}

public class JoinedClassTests
{
	[Fact]
	public void TheServersTutorialStepReachesTheOneTutorialManager()
	{
		using (GameRun game = new GameRun())
		{
			Assert.True(game.Load());
			NetworkRequests.SetTutorialStep(4);
			Assert.True(game.Until(() => Circus.Tutorials.TutorialManager.TutorialActive, 5f));
			// Sent is cleared first, so the check below sees only the events raised by setting
			// step 0.
			UnityEngine.Analytics.Analytics.Sent.Clear();
			NetworkRequests.SetTutorialStep(0);
			Assert.True(game.Until(() => !Circus.Tutorials.TutorialManager.TutorialActive, 5f));
			Assert.Contains(UnityEngine.Analytics.Analytics.Sent, e => e.Key == "Tutorial completed");
		}
	}

	[Fact]
	public void PasswordsAreSentAsTheirLowerCaseMd5()
	{
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Alvario.Crypto.CryptoHelper.CreateMD5("abc"));
	}
}
