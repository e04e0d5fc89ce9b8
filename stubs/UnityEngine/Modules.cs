// Stand-in for the Unity engine's smaller modules: UnityEngine.Events, UnityEngine.SceneManagement,
// UnityEngine.AI, UnityEngine.Serialization, UnityEngine.Analytics and UnityEngine.Rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>A list of listeners called in the order they were added.</summary>
	[Serializable]
	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public int GetPersistentEventCount()
		{
			return 0;
		}

		/// <summary>No listeners are set in a scene file here, so every index is out of range.</summary>
		public Object GetPersistentTarget(int index)
		{
			throw new ArgumentOutOfRangeException("index");
		}

		public void Invoke()
		{
			foreach (UnityAction listener in listeners.ToArray())
			{
				listener();
			}
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in listeners.ToArray())
			{
				listener(arg0);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }

	}

	/// <summary>
	/// One scene is open. LoadScene names the new scene and tells the sceneLoaded listeners; the
	/// host builds the objects that scene holds, as the scene file would.
	/// </summary>
	public static class SceneManager
	{
		private static Scene active = new Scene { name = "Main", buildIndex = 0 };

		public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Called by the host with the scene just asked for, to build its objects.</summary>
		public static Action<string> SceneBuilder;

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex.ToString(), LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			active = new Scene { name = sceneName, buildIndex = active.buildIndex };
			if (SceneBuilder != null)
			{
				SceneBuilder(sceneName);
			}
			Events.UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler != null)
			{
				handler(active, mode);
			}
		}

	}
}

namespace UnityEngine.AI
{

	/// <summary>No navigation mesh: an agent walks straight to its destination at its speed, each frame.</summary>
	public class NavMeshAgent : Behaviour
	{
		private Vector3 target;
		private bool hasTarget;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int avoidancePriority { get; set; } = 50;
		public bool isStopped { get; set; }
		public bool updateRotation { get; set; } = true;
		public bool updatePosition { get; set; } = true;

		public bool isOnNavMesh
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		public bool hasPath
		{
			get { return hasTarget; }
		}

		public Vector3 destination
		{
			get { return hasTarget ? target : transform.position; }
			set { SetDestination(value); }
		}

		public Vector3 velocity { get; set; }

		/// <summary>There are no path corners: the agent steers straight at its destination.</summary>
		public Vector3 steeringTarget
		{
			get { return destination; }
		}

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasTarget = true;
			isStopped = false;
			return true;
		}

		public void Stop()
		{
			isStopped = true;
		}

		public void Resume()
		{
			isStopped = false;
		}

		public void ResetPath()
		{
			hasTarget = false;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}

		/// <summary>Engine step: moves the agent toward its destination.</summary>
		internal void Move()
		{
			if (!hasTarget || isStopped || !updatePosition)
			{
				return;
			}
			Vector3 next = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
			velocity = (next - transform.position) / Math.Max(Time.deltaTime, 1E-06f);
			if (updateRotation && (target - transform.position).sqrMagnitude > 1E-06f)
			{
				transform.rotation = Quaternion.LookRotation(new Vector3(target.x - next.x, 0f, target.z - next.z));
			}
			transform.position = next;
			if (Vector3.Distance(next, target) <= Math.Max(stoppingDistance, 1E-04f))
			{
				velocity = Vector3.zero;
			}
		}
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName)
		{
			this.oldName = oldName;
		}

		public string oldName { get; private set; }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

	/// <summary>The analytics service is not reached: events are kept in Sent and nowhere else.</summary>
	public static class Analytics
	{
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Sent = new List<KeyValuePair<string, IDictionary<string, object>>>();

		public static AnalyticsResult SetUserId(string userId)
		{
			Sent.Add(new KeyValuePair<string, IDictionary<string, object>>("userId", new Dictionary<string, object> { { "id", userId } }));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Sent.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			Sent.Add(new KeyValuePair<string, IDictionary<string, object>>("transaction", new Dictionary<string, object> { { "productId", productId }, { "amount", amount }, { "currency", currency } }));
			return AnalyticsResult.Ok;
		}
	}
}

namespace UnityEngine.Rendering
{
	/// <summary>Here so the namespace the game's using lines name exists.</summary>
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
