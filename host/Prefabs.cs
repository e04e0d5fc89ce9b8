using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The asset files the engine would load: each area of the game adds, in a Prefabs.Area.cs file,
/// how the prefabs under a path prefix are made (a prefab asset with the components its scripts
/// need), and the music is a clip under MusicFolder. A path is made once and then given out again.
/// Paths nobody knows get the engine's blank placeholder.
/// </summary>
public static partial class Prefabs
{
	private static Dictionary<string, Func<string, GameObject>> builders;
	private static readonly Dictionary<string, UnityEngine.Object> Made = new Dictionary<string, UnityEngine.Object>();

	/// <summary>Where the playlist's music lies (AudioPlaylistManager.filePath): three-minute clips.</summary>
	public const string MusicFolder = "Music/";

	private static Dictionary<string, Func<string, GameObject>> Builders
	{
		get { return builders ?? (builders = new Dictionary<string, Func<string, GameObject>>()); }
	}

	/// <summary>
	/// Registers how the prefabs whose path starts with prefix are made; build gets the rest of
	/// the path (e.g. "12" for "Buildings/Building_12").
	/// </summary>
	private static bool Add(string prefix, Func<string, GameObject> build)
	{
		Builders[prefix] = build;
		return true;
	}

	/// <summary>A prefab asset with the given components (see Engine.CreateAsset).</summary>
	private static GameObject Prefab(string name, params Type[] components)
	{
		return Engine.CreateAsset(name, components);
	}

	/// <summary>The engine's Resources.Provider.</summary>
	public static UnityEngine.Object Load(string path, Type type)
	{
		UnityEngine.Object asset;
		if (Made.TryGetValue(path, out asset) && asset != null)
		{
			return Convert(asset, type);
		}
		if (path.StartsWith(MusicFolder, StringComparison.Ordinal))
		{
			return Made[path] = new AudioClip { name = path.Substring(MusicFolder.Length), length = 180f };
		}
		foreach (KeyValuePair<string, Func<string, GameObject>> builder in Builders)
		{
			if (path.StartsWith(builder.Key, StringComparison.Ordinal))
			{
				GameObject prefab = builder.Value(path.Substring(builder.Key.Length));
				if (prefab != null)
				{
					Made[path] = prefab;
					return Convert(prefab, type);
				}
			}
		}
		return null;
	}

	private static UnityEngine.Object Convert(UnityEngine.Object asset, Type type)
	{
		GameObject prefab = asset as GameObject;
		if (prefab != null && typeof(Component).IsAssignableFrom(type))
		{
			return prefab.GetComponent(type);
		}
		return asset;
	}
}
