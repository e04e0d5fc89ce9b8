using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the host does: a fresh server stand-in on 127.0.0.1 with its clock on game
/// time, a fresh data folder, the scene built and the frame loop run until loading has finished.
/// The errors the game logs meanwhile are kept in Errors.
/// </summary>
public sealed class GameRun : IDisposable
{
	private readonly string folder = Path.Combine(Path.GetTempPath(), "circus-test-" + Guid.NewGuid().ToString("N"));

	public GameRun(Action before = null)
	{
		Application.logMessageReceived += Logged;
		Engine.Reset();
		StaticState.Restore();
		GameManager.Player = null;
		GameManager.GameInitialized = false;
		Application.persistentDataPath = folder;
		Server = new GameServer().Start();
		Environment.SetEnvironmentVariable("CIRCUS_GAME_URL", Server.Url);
		Environment.SetEnvironmentVariable("CIRCUS_PAYMENT_URL", Server.Url + GameServer.PaymentValidationPath);
		double start = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Server.Clock = () => start + Time.realtimeSinceStartup;
		SceneManager.SceneBuilder = GameScene.Reload;
		if (before != null)
		{
			before();
		}
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public GameServer Server { get; private set; }

	/// <summary>The errors, exceptions and failed assertions of the game's Debug log.</summary>
	public List<string> Errors { get; } = new List<string>();

	private void Logged(string condition, string stackTrace, LogType type)
	{
		if (type != LogType.Log && type != LogType.Warning)
		{
			Errors.Add(condition);
		}
	}

	/// <summary>Runs until the game has loaded; false when it did not within a minute of game time.</summary>
	public bool Load()
	{
		return Until(() => GameManager.GameInitialized, 60f);
	}

	public bool Until(Func<bool> condition, float seconds)
	{
		return Engine.RunUntil(condition, (int)(seconds / Engine.FrameStep));
	}

	/// <summary>
	/// Lets what the game still has under way (replies, downloads) finish before the scene goes,
	/// so no half-done work is left in the game's static state for the next run.
	/// </summary>
	public void Dispose()
	{
		Until(() => !NetworkManager.RequestInProgress, 2f);
		Engine.Run(3);
		Application.logMessageReceived -= Logged;
		Engine.Reset();
		Server.Dispose();
		PlayerPrefs.DeleteAll();
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
	}
}

/// <summary>
/// The static state of the game's code, the UI library and the SDKs as a fresh process has it:
/// taken once, and put back before every run, so one test's game leaves nothing to the next.
/// </summary>
internal static class StaticState
{
	private static List<KeyValuePair<FieldInfo, object>> initial;

	public static void Restore()
	{
		if (initial == null)
		{
			initial = new List<KeyValuePair<FieldInfo, object>>();
			foreach (FieldInfo field in Fields())
			{
				initial.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> entry in initial)
		{
			object value = Copy(entry.Value);
			if (!entry.Key.IsInitOnly)
			{
				entry.Key.SetValue(null, value);
				continue;
			}
			IList list = entry.Key.GetValue(null) as IList;
			IDictionary dictionary = entry.Key.GetValue(null) as IDictionary;
			if (list != null && !list.IsFixedSize)
			{
				list.Clear();
				foreach (object item in (IList)value)
				{
					list.Add(item);
				}
			}
			else if (dictionary != null)
			{
				dictionary.Clear();
				foreach (DictionaryEntry item in (IDictionary)value)
				{
					dictionary.Add(item.Key, item.Value);
				}
			}
		}
	}

	private static IEnumerable<FieldInfo> Fields()
	{
		Assembly[] assemblies = { typeof(GameManager).Assembly, typeof(UIWidget).Assembly, typeof(UnityEngine.Purchasing.Product).Assembly, typeof(TuneSDK.Tune).Assembly };
		foreach (Type type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral)
				{
					yield return field;
				}
			}
		}
	}

	private static object Copy(object value)
	{
		if (value is Array)
		{
			return ((Array)value).Clone();
		}
		Type type = value == null ? null : value.GetType();
		if (type != null && type.IsGenericType && (value is IList || value is IDictionary || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
		{
			return Activator.CreateInstance(type, value);
		}
		return value;
	}
}
