// Stand-in for NGUI (the UI library): EventDelegate, the handler that buttons, toggles, inputs and
// tweens call (a Callback, or a target script and method name found by reflection), and NGUITools,
// the helpers for adding children, activity and the hierarchy root.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	[SerializeField]
	private MonoBehaviour target;

	[SerializeField]
	private string methodName;

	[NonSerialized]
	private Callback callback;

	public EventDelegate()
	{
	}

	/// <summary>A callback on a script is kept as its target and method name too, so it compares equal to one made by name.</summary>
	public EventDelegate(Callback call)
	{
		callback = call;
		if (call != null)
		{
			target = call.Target as MonoBehaviour;
			methodName = target != null ? call.Method.Name : null;
		}
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>True when there is something to call: a callback, or a live target with a method name.</summary>
	public bool isValid
	{
		get
		{
			if (!ReferenceEquals(target, null))
			{
				return target != null && !string.IsNullOrEmpty(methodName);
			}
			return callback != null;
		}
	}

	/// <summary>
	/// Calls the handler: the callback, or the zero-parameter instance method (public or private,
	/// declared on the target's class or a base class) named methodName. False when there was
	/// nothing to call. An exception thrown by the handler reaches the caller unwrapped.
	/// </summary>
	public bool Execute()
	{
		if (!isValid)
		{
			return false;
		}
		if (callback != null)
		{
			callback();
			return true;
		}
		MethodInfo method = FindMethod(target.GetType(), methodName);
		if (method == null)
		{
			Debug.LogError("Could not find method '" + methodName + "' on " + target.GetType().Name);
			return false;
		}
		try
		{
			method.Invoke(target, null);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
		}
		return true;
	}

	public void Clear()
	{
		target = null;
		methodName = null;
		callback = null;
	}

	/// <summary>
	/// Runs every valid delegate in the list. A handler may change the list while it runs: one
	/// removed by an earlier handler is not called.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list.ToArray())
		{
			if (del != null && list.Contains(del))
			{
				del.Execute();
			}
		}
	}

	private static MethodInfo FindMethod(Type type, string name)
	{
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(AnyInstance))
			{
				if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
				{
					return m;
				}
			}
		}
		return null;
	}

	/// <summary>Two delegates are equal when they name the same target and method, or hold the same callback.</summary>
	public override bool Equals(object obj)
	{
		EventDelegate other = obj as EventDelegate;
		if (other == null)
		{
			return false;
		}
		if (!ReferenceEquals(target, null) || !ReferenceEquals(other.target, null))
		{
			return ReferenceEquals(target, other.target) && methodName == other.methodName;
		}
		return Equals(callback, other.callback);
	}

	public override int GetHashCode()
	{
		if (!ReferenceEquals(target, null))
		{
			return target.GetHashCode() ^ (methodName ?? string.Empty).GetHashCode();
		}
		return callback != null ? callback.GetHashCode() : 0;
	}

	public override string ToString()
	{
		if (!ReferenceEquals(target, null))
		{
			return target.GetType().Name + "/" + methodName;
		}
		return callback != null ? callback.Method.Name : "[delegate]";
	}
}

public static class NGUITools
{
	/// <summary>Instantiates the prefab as a child of parent, with identity local position, rotation and scale and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>The topmost ancestor of go (go itself when it has no parent).</summary>
	public static GameObject GetRoot(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		Transform t = go.transform;
		while (t.parent != null)
		{
			t = t.parent;
		}
		return t.gameObject;
	}

	/// <summary>A random integer from min to max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max)
		{
			return min;
		}
		return UnityEngine.Random.Range(min, max + 1);
	}

	/// <summary>Whether a widget-like component counts as enabled: the behaviour is on and its collider, if any, too.</summary>
	internal static bool IsEnabledWithCollider(Behaviour b)
	{
		if (!b.enabled)
		{
			return false;
		}
		Collider col = b.GetComponent<Collider>();
		return col == null || col.enabled;
	}

	/// <summary>Switches the collider when there is one, otherwise the behaviour itself.</summary>
	internal static void SetEnabledWithCollider(Behaviour b, bool value)
	{
		Collider col = b.GetComponent<Collider>();
		if (col != null)
		{
			col.enabled = value;
			if (value)
			{
				b.enabled = true;
			}
		}
		else
		{
			b.enabled = value;
		}
	}
}
