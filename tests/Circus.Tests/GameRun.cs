using System;
using System.IO;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the host does: a fresh server stand-in on 127.0.0.1 with its clock on game
/// time, a fresh data folder, the scene built and the frame loop run until loading has finished.
/// </summary>
public sealed class GameRun : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "circus-test-" + Guid.NewGuid().ToString("N"));

	public GameRun(Action before = null)
	{
		Engine.Reset();
		GameManager.Player = null;
		GameManager.GameInitialized = false;
		Application.persistentDataPath = folder;
		Server = new GameServer().Start();
		Environment.SetEnvironmentVariable("CIRCUS_GAME_URL", Server.Url);
		double start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Server.Clock = () => start + Time.realtimeSinceStartup;
		SceneManager.SceneBuilder = GameScene.Reload;
		if (before != null)
		{
			before();
		}
		GameScene.Build();
	}

	public GameServer Server { get; private set; }

	/// <summary>Runs until the game has loaded; false when it did not within a minute of game time.</summary>
	public bool Load()
	{
		return Until(() => GameManager.GameInitialized, 60f);
	}

	public bool Until(Func<bool> condition, float seconds)
	{
		return Engine.RunUntil(condition, (int)(seconds / Engine.FrameStep));
	}

	public void Dispose()
	{
		Engine.Reset();
		Server.Dispose();
		PlayerPrefs.DeleteAll();
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
	}
}
