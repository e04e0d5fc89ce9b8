using System.Reflection;
using UnityEngine;

/// <summary>
/// Small helpers on engine types that the game calls as extension methods.
/// </summary>
public static class GameExtensions
{
	/// <summary>
	/// The ground-plane part of a position: x and z.
	/// </summary>
	public static Vector2 xz(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.z);
	}

	/// <summary>
	/// Every T on the transform and below it, inactive ones included; the transform's own
	/// component comes first.
	/// </summary>
	public static T[] GetAllChildComponents<T>(this Transform transform)
	{
		return transform.GetComponentsInChildren<T>(true);
	}

	/// <summary>
	/// True when child is the transform itself or anywhere below it.
	/// </summary>
	public static bool ContainsChild(this Transform transform, Transform child)
	{
		return child != null && child.IsChildOf(transform);
	}

	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Adds a component of the original's type to destination with the original's public and
	/// serialized field values, and switched on or off as the original is.
	/// </summary>
	public static T CopyComponent<T>(this T original, GameObject destination) where T : Component
	{
		System.Type type = original.GetType();
		Component copy = destination.AddComponent(type);
		for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
				{
					field.SetValue(copy, field.GetValue(original));
				}
			}
		}
		Behaviour behaviour = original as Behaviour;
		if (behaviour != null)
		{
			((Behaviour)copy).enabled = behaviour.enabled;
		}
		return (T)copy;
	}

	/// <summary>
	/// Rounds to the nearest multiple of step, e.g. 23.4 with step 5 gives 25.
	/// </summary>
	public static int RoundToNextNumberStep(this float value, int step)
	{
		return Mathf.RoundToInt(value / step) * step;
	}

	public static string ConvertSecondsToTimeString(this int seconds, TimeAddon.TimeFormatOptions timeFormatOption)
	{
		return TimeAddon.ConvertSecondsToTimeString(seconds, timeFormatOption);
	}

	public static void EnableEmission(this ParticleSystem particleSystem, bool enabled)
	{
		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.enabled = enabled;
	}

	public static void SetEmissionRate(this ParticleSystem particleSystem, float rate)
	{
		ParticleSystem.EmissionModule emission = particleSystem.emission;
		emission.rateOverTime = rate;
	}
}
