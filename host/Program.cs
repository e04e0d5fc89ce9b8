using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part: starts the game-server stand-in on 127.0.0.1 and points the game at it
/// (the setting CIRCUS_GAME_URL, and CIRCUS_PAYMENT_URL at its purchase validation) with its clock
/// following the game's time, builds the scene, runs the frame loop for the given seconds of
/// game time (default 30) and prints the game's Debug log. The player's saved state (PlayerPrefs)
/// is kept in the data folder beside the program.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0]) : 30f;
		Application.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "data");
		using (GameServer server = new GameServer().Start())
		{
			Environment.SetEnvironmentVariable("CIRCUS_GAME_URL", server.Url);
			Environment.SetEnvironmentVariable("CIRCUS_PAYMENT_URL", server.Url + GameServer.PaymentValidationPath);
			double start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			server.Clock = () => start + Time.realtimeSinceStartup;
			Console.WriteLine("Game server stand-in on " + server.Url);
			SceneManager.SceneBuilder = GameScene.Reload;
			SceneManager.LoadScene(SceneManager.GetActiveScene().name);
			bool loaded = false;
			int frames = (int)(seconds / Engine.FrameStep);
			for (int i = 0; i < frames && !Application.QuitRequested; i++)
			{
				Engine.Step();
				if (!loaded && GameManager.GameInitialized)
				{
					loaded = true;
					Console.WriteLine("Loaded after " + Time.time.ToString("0.0") + " s: player " + GameManager.Player.Name + " (id " + GameManager.Player.ID + "), level " + GameManager.Player.Level + ", money " + GameManager.Player.Money + ", coins " + GameManager.Player.Coins);
				}
			}
			Engine.Quit();
			Console.WriteLine(loaded ? "Stopped after " + Time.time.ToString("0.0") + " s of game time." : "The game did not finish loading.");
			return loaded ? 0 : 1;
		}
	}
}
