// Stand-in for the Unity engine's player loop. Not a Unity type: the host and the tests drive the game
// through it. It holds the scene, runs one frame per Step (Start, FixedUpdate once per fixed step,
// Invoke, Update, coroutines, LateUpdate, end-of-frame coroutines, then deferred Destroy), and
// advances Time by a fixed frame step. Exceptions thrown by a script are logged and the frame goes
// on, as in the engine.
// It also stands in for the asset and scene files: prefab assets (CreateAsset) live outside the
// scene, and objects the host marks as placeholders carry whatever the code looks for on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		private sealed class InvokeEntry
		{
			public MonoBehaviour Target;
			public string Method;
			public float Due;
			public float Rate;
		}

		private sealed class DestroyEntry
		{
			public Object Target;
			public float Due;
		}

		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly List<GameObject> Objects = new List<GameObject>();
		private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
		private static readonly List<DestroyEntry> Destroys = new List<DestroyEntry>();
		private static readonly List<WWW> PendingRequests = new List<WWW>();
		private static readonly Dictionary<(Type, string, int), MethodInfo> MethodCache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>Seconds of game time that one frame advances.</summary>
		public static float FrameStep = 1f / 30f;

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			// What was destroyed between frames goes before the frame starts.
			RunDestroys();
			WaitForRequests();
			Time.Advance(FrameStep);
			List<AI.NavMeshAgent> agents = new List<AI.NavMeshAgent>();
			List<MonoBehaviour> scripts = Behaviours(agents);
			foreach (MonoBehaviour mb in scripts)
			{
				if (!mb.Started && mb.Awoken && mb.isActiveAndEnabled && !mb.IsDestroyed)
				{
					mb.Started = true;
					Call(mb, "Start");
				}
			}
			// One fixed step for each fixedDeltaTime of game time passed: none or several a frame.
			while (Time.NextFixedStep())
			{
				CallEach(scripts, "FixedUpdate");
				ResumeCoroutines(c => c.Wait is WaitForFixedUpdate);
			}
			RunInvokes();
			CallEach(scripts, "Update");
			foreach (AI.NavMeshAgent agent in agents)
			{
				if (agent.enabled && agent.gameObject.activeInHierarchy && !agent.IsDestroyed)
				{
					agent.Move();
				}
			}
			ResumeCoroutines(IsReady);
			CallEach(scripts, "LateUpdate");
			ResumeCoroutines(c => c.Wait is WaitForEndOfFrame);
			RunDestroys();
			Input.EndFrame();
		}

		/// <summary>Calls the message on the started, active and enabled scripts that have it.</summary>
		private static void CallEach(List<MonoBehaviour> scripts, string message)
		{
			Type last = null;
			bool has = false;
			foreach (MonoBehaviour mb in scripts)
			{
				Type type = mb.GetType();
				if (type != last)
				{
					last = type;
					has = FindMethod(type, message, 0) != null;
				}
				if (has && mb.Started && !mb.IsDestroyed && mb.isActiveAndEnabled)
				{
					Call(mb, message);
				}
			}
		}

		/// <summary>Runs the given number of frames.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		/// <summary>Runs frames until the condition holds; false when maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Step();
			}
			return condition();
		}

		/// <summary>Ends the application: OnApplicationQuit on every script, PlayerPrefs saved.</summary>
		public static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				Call(mb, "OnApplicationQuit");
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The application goes to the background (true) or comes back (false): OnApplicationPause
		/// on every script of an active object.
		/// </summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in Behaviours().Where(b => b.gameObject.activeInHierarchy))
			{
				CallWithArgument(mb, "OnApplicationPause", paused);
			}
		}

		/// <summary>
		/// Ends the scene: every object is destroyed (scripts hear OnDisable and OnDestroy), pending
		/// coroutines, invokes and replies are dropped, and the clock goes back to zero.
		/// </summary>
		public static void Reset()
		{
			WaitForRequests();
			foreach (GameObject root in Roots().ToList())
			{
				if (!root.IsDestroyed)
				{
					DestroyNow(root);
				}
			}
			Objects.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			Destroys.Clear();
			PendingRequests.Clear();
			Time.Reset();
		}

		/// <summary>The roots that asked to outlive a scene load (DontDestroyOnLoad).</summary>
		public static bool IsKeptOnLoad(GameObject go)
		{
			return go.transform.root.gameObject.KeptOnLoad;
		}

		internal static void Register(GameObject go)
		{
			Objects.Add(go);
		}

		/// <summary>
		/// Makes a prefab asset: a game object with the given components that stays outside the
		/// scene (not found, not updated, its scripts not woken). Instantiate gives live copies.
		/// </summary>
		public static GameObject CreateAsset(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			foreach (Type type in components)
			{
				go.AddComponent(type);
			}
			MakeAsset(go);
			go.IsPlaceholder = true;
			return go;
		}

		/// <summary>
		/// Marks an object and its children as blank placeholders for what a scene file or prefab
		/// would hold: asked for a component it lacks, such an object gets it; asked for a child by
		/// name or index, it makes one. The host builds its scene this way; the game's own objects
		/// stay as they are.
		/// </summary>
		public static void MarkPlaceholder(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.IsPlaceholder = true;
			}
		}

		internal static Transform PlaceholderChild(Transform parent, string name)
		{
			GameObject child = new GameObject(name);
			child.IsPlaceholder = true;
			if (parent.gameObject.IsAsset)
			{
				child.IsAsset = true;
				Objects.Remove(child);
			}
			child.transform.SetParent(parent, false);
			return child.transform;
		}

		private static readonly Dictionary<Type, Type> Concrete = new Dictionary<Type, Type>();

		/// <summary>The type itself, or for an abstract one its first concrete kind in the loaded code.</summary>
		internal static Type ConcreteType(Type type)
		{
			if (!type.IsAbstract && !type.IsInterface)
			{
				return type;
			}
			Type found;
			if (!Concrete.TryGetValue(type, out found))
			{
				found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
					.Where(t => type.IsAssignableFrom(t) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null)
					.OrderBy(t => t.FullName).FirstOrDefault();
				Concrete[type] = found;
			}
			return found;
		}

		/// <summary>Turns an inactive object and its children into a prefab asset (see CreateAsset).</summary>
		public static void MakeAsset(GameObject go)
		{
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.IsAsset = true;
				// A new asset's parts are the latest objects made: they are looked for from the end.
				int index = Objects.LastIndexOf(t.gameObject);
				if (index >= 0)
				{
					Objects.RemoveAt(index);
				}
			}
			go.IsAsset = true;
			go.SetActiveSilently(true);
		}

		/// <summary>The live objects, read in place: callers must not add or remove objects while reading.</summary>
		internal static IEnumerable<GameObject> AllGameObjects()
		{
			return Objects.Where(go => !go.IsDestroyed);
		}

		internal static IEnumerable<GameObject> Roots()
		{
			return AllGameObjects().Where(go => go.transform.parent == null).ToList();
		}

		private static List<MonoBehaviour> Behaviours()
		{
			return Behaviours(null);
		}

		/// <summary>The scripts of the live objects, in order; the navigation agents go to agents.</summary>
		private static List<MonoBehaviour> Behaviours(List<AI.NavMeshAgent> agents)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			for (int i = 0; i < Objects.Count; i++)
			{
				GameObject go = Objects[i];
				if (go.IsDestroyed)
				{
					continue;
				}
				foreach (Component c in go.Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						list.Add(mb);
					}
					else if (agents != null && c is AI.NavMeshAgent)
					{
						agents.Add((AI.NavMeshAgent)c);
					}
				}
			}
			return list;
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in AllGameObjects().ToList())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					yield return go;
				}
				foreach (Component c in go.Components.ToList())
				{
					if (type.IsInstanceOfType(c) && !c.IsDestroyed)
					{
						yield return c;
					}
				}
			}
		}

		internal static void Activate(MonoBehaviour mb)
		{
			if (!mb.Awoken)
			{
				mb.Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.enabled && !mb.IsDestroyed && mb.gameObject.activeInHierarchy)
			{
				Call(mb, "OnEnable");
			}
		}

		/// <summary>Runs OnEnable (and a first Awake) or OnDisable on a subtree whose activation changed.</summary>
		internal static void HierarchyActivationChanged(GameObject root, bool nowActive)
		{
			List<GameObject> affected = new List<GameObject>();
			Collect(root.transform, affected);
			foreach (GameObject go in affected)
			{
				foreach (MonoBehaviour mb in go.Components.OfType<MonoBehaviour>().ToList())
				{
					if (nowActive)
					{
						Activate(mb);
					}
					else if (mb.Awoken)
					{
						if (mb.enabled)
						{
							Call(mb, "OnDisable");
						}
						StopCoroutines(mb, c => true);
					}
				}
			}
		}

		/// <summary>The object and those of its children that are active themselves.</summary>
		private static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t.Children.ToList())
			{
				if (child.gameObject.activeSelf)
				{
					Collect(child, list);
				}
			}
		}

		private static MethodInfo FindMethod(Type type, string name, int maxParameters)
		{
			(Type, string, int) key = (type, name, maxParameters);
			MethodInfo found;
			if (MethodCache.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				found = t.GetMethods(AnyInstance).FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= maxParameters && !m.IsGenericMethodDefinition);
				if (found != null)
				{
					break;
				}
			}
			MethodCache[key] = found;
			return found;
		}

		/// <summary>Calls a message method without arguments, as the engine does; a returned IEnumerator runs as a coroutine.</summary>
		internal static void Call(Object target, string methodName)
		{
			MethodInfo method = FindMethod(target.GetType(), methodName, 0);
			if (method == null)
			{
				return;
			}
			object result = Invoke(target, method, new object[0]);
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour mb = target as MonoBehaviour;
			if (routine != null && mb != null)
			{
				StartCoroutine(mb, routine, methodName);
			}
		}

		/// <summary>Calls a method by name with no argument or one argument; true when the target has it.</summary>
		internal static bool CallWithArgument(MonoBehaviour target, string methodName, object value)
		{
			MethodInfo method = FindMethod(target.GetType(), methodName, 1);
			if (method == null)
			{
				return false;
			}
			object result = Invoke(target, method, method.GetParameters().Length == 0 ? new object[0] : new[] { value });
			IEnumerator routine = result as IEnumerator;
			if (routine != null)
			{
				StartCoroutine(target, routine, methodName);
			}
			return true;
		}

		internal static object InvokeMethod(MonoBehaviour target, string methodName, object value)
		{
			MethodInfo method = FindMethod(target.GetType(), methodName, 1);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Invoke(target, method, method.GetParameters().Length == 0 ? new object[0] : new[] { value });
		}

		private static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(owner, routine, methodName);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				c.Done = true;
				return c;
			}
			Coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in Coroutines.Where(c => c.Owner == (object)owner && match(c)).ToList())
			{
				c.Done = true;
				Coroutines.Remove(c);
			}
		}

		private static void Advance(Coroutine c)
		{
			while (!c.Done)
			{
				IEnumerator top = c.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					moved = false;
					c.Stack.Clear();
				}
				if (c.Done)
				{
					return;
				}
				if (!moved)
				{
					if (c.Stack.Count > 0)
					{
						c.Stack.Pop();
					}
					if (c.Stack.Count == 0)
					{
						c.Done = true;
						Coroutines.Remove(c);
						return;
					}
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null && !(yielded is CustomYieldInstruction))
				{
					c.Stack.Push(nested);
					continue;
				}
				c.Wait = yielded;
				c.ResumeFrame = Time.frameCount + 1;
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
				{
					c.ResumeTime = Time.time + seconds.Seconds;
				}
				return;
			}
		}

		private static bool IsReady(Coroutine c)
		{
			object wait = c.Wait;
			if (wait is WaitForEndOfFrame || wait is WaitForFixedUpdate)
			{
				return false;
			}
			if (wait is WaitForSeconds)
			{
				return Time.time >= c.ResumeTime;
			}
			if (Time.frameCount < c.ResumeFrame)
			{
				return false;
			}
			Coroutine other = wait as Coroutine;
			if (other != null)
			{
				return other.Done;
			}
			WWW www = wait as WWW;
			if (www != null)
			{
				return www.isDone;
			}
			Networking.UnityWebRequestAsyncOperation request = wait as Networking.UnityWebRequestAsyncOperation;
			if (request != null)
			{
				return request.webRequest.isDone;
			}
			AsyncOperation operation = wait as AsyncOperation;
			if (operation != null)
			{
				return operation.isDone;
			}
			CustomYieldInstruction custom = wait as CustomYieldInstruction;
			if (custom != null)
			{
				return !custom.keepWaiting;
			}
			return true;
		}

		private static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in Coroutines.ToList())
			{
				if (c.Done)
				{
					continue;
				}
				if (c.Owner.IsDestroyed || !c.Owner.gameObject.activeInHierarchy)
				{
					c.Done = true;
					Coroutines.Remove(c);
					continue;
				}
				if (ready(c))
				{
					Advance(c);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float repeatRate)
		{
			Invokes.Add(new InvokeEntry { Target = target, Method = methodName, Due = Time.time + time, Rate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour target, string methodName)
		{
			Invokes.RemoveAll(i => i.Target == (object)target && (methodName == null || i.Method == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour target, string methodName)
		{
			return Invokes.Any(i => i.Target == (object)target && (methodName == null || i.Method == methodName));
		}

		private static void RunInvokes()
		{
			foreach (InvokeEntry entry in Invokes.ToList())
			{
				if (entry.Target.IsDestroyed)
				{
					Invokes.Remove(entry);
					continue;
				}
				if (Time.time < entry.Due || !Invokes.Contains(entry))
				{
					continue;
				}
				if (entry.Rate > 0f)
				{
					entry.Due += entry.Rate;
				}
				else
				{
					Invokes.Remove(entry);
				}
				if (entry.Target.gameObject.activeInHierarchy)
				{
					CallWithArgument(entry.Target, entry.Method, null);
				}
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			Destroys.Add(new DestroyEntry { Target = target, Due = Time.time + delay });
		}

		private static void RunDestroys()
		{
			foreach (DestroyEntry entry in Destroys.ToList())
			{
				if (entry.Due <= Time.time)
				{
					Destroys.Remove(entry);
					if (!entry.Target.IsDestroyed)
					{
						DestroyNow(entry.Target);
					}
				}
			}
		}

		internal static void DestroyNow(Object target)
		{
			GameObject go = target as GameObject;
			Component component = target as Component;
			if (component is Transform)
			{
				go = component.gameObject;
				component = null;
			}
			if (go != null)
			{
				List<GameObject> subtree = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
				foreach (GameObject g in subtree)
				{
					foreach (MonoBehaviour mb in g.Components.OfType<MonoBehaviour>().ToList())
					{
						if (mb.Awoken && mb.enabled && g.activeInHierarchy)
						{
							Call(mb, "OnDisable");
						}
					}
				}
				foreach (GameObject g in subtree)
				{
					foreach (MonoBehaviour mb in g.Components.OfType<MonoBehaviour>().ToList())
					{
						if (mb.Awoken)
						{
							Call(mb, "OnDestroy");
						}
						Forget(mb);
					}
				}
				go.transform.DetachFromParent();
				foreach (GameObject g in subtree)
				{
					g.IsDestroyed = true;
					foreach (Component c in g.Components)
					{
						c.IsDestroyed = true;
					}
				}
				Objects.RemoveAll(g => g.IsDestroyed);
				return;
			}
			if (component != null)
			{
				MonoBehaviour mb = component as MonoBehaviour;
				if (mb != null)
				{
					if (mb.Awoken && mb.enabled && mb.gameObject.activeInHierarchy)
					{
						Call(mb, "OnDisable");
					}
					if (mb.Awoken)
					{
						Call(mb, "OnDestroy");
					}
					Forget(mb);
				}
				component.IsDestroyed = true;
				component.gameObject.RemoveComponent(component);
				return;
			}
			target.IsDestroyed = true;
		}

		private static void Forget(MonoBehaviour mb)
		{
			StopCoroutines(mb, c => true);
			CancelInvoke(mb, null);
		}

		internal static void AddRequest(WWW request)
		{
			PendingRequests.Add(request);
		}

		/// <summary>
		/// Network replies arrive between frames: a frame starts only after every request already
		/// sent has its answer (or its error), so game time does not run past a reply.
		/// </summary>
		private static void WaitForRequests()
		{
			foreach (WWW request in PendingRequests.ToList())
			{
				request.WaitForCompletion();
				PendingRequests.Remove(request);
			}
		}

		private static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsNotSerialized)
			{
				return false;
			}
			return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
		}

		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(AnyInstance))
				{
					if (IsSerialized(field))
					{
						yield return field;
					}
				}
			}
		}

		/// <summary>
		/// What the engine's serializer leaves in a new component's serialized fields: strings empty,
		/// arrays and lists empty, serializable classes built. Object references stay null.
		/// </summary>
		internal static void FillSerializedDefaults(object target)
		{
			FillSerializedDefaults(target, 0);
		}

		private static void FillSerializedDefaults(object target, int depth)
		{
			if (depth > 6)
			{
				return;
			}
			foreach (FieldInfo field in SerializedFields(target.GetType()))
			{
				if (field.GetValue(target) != null)
				{
					continue;
				}
				Type type = field.FieldType;
				object value = null;
				if (type == typeof(string))
				{
					value = string.Empty;
				}
				else if (type.IsArray && type.GetArrayRank() == 1)
				{
					value = Array.CreateInstance(type.GetElementType(), 0);
				}
				else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				{
					value = Activator.CreateInstance(type);
				}
				else if (type.IsClass && !type.IsAbstract && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type) && type != target.GetType() && type.GetConstructor(Type.EmptyTypes) != null)
				{
					value = Activator.CreateInstance(type);
					FillSerializedDefaults(value, depth + 1);
				}
				if (value != null)
				{
					field.SetValue(target, value);
				}
			}
		}

		/// <summary>Instantiate: copies a hierarchy with its components and serialized values; references inside it point at the copies.</summary>
		internal static GameObject CloneHierarchy(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(original, null, map, pairs);
			root.name = original.name + "(Clone)";
			root.transform.localPosition = original.transform.position;
			root.transform.localRotation = original.transform.rotation;
			foreach (KeyValuePair<Component, Component> pair in pairs)
			{
				CopyFields(pair.Key, pair.Value, map);
			}
			if (original.activeSelf)
			{
				root.SetActive(true);
			}
			return root;
		}

		private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			clone.SetActive(false);
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.IsPlaceholder = source.IsPlaceholder;
			map[source] = clone;
			Transform st = source.transform;
			Transform ct = clone.transform;
			map[st] = ct;
			if (parent != null)
			{
				ct.SetParent(parent, false);
			}
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			pairs.Add(new KeyValuePair<Component, Component>(st, ct));
			foreach (Component c in source.Components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Owner = clone;
				clone.Components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in st.Children)
			{
				GameObject childClone = CloneObject(child.gameObject, ct, map, pairs);
				if (child.gameObject.activeSelf)
				{
					childClone.SetActive(true);
				}
			}
			return clone;
		}

		private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			Behaviour sb = source as Behaviour;
			if (sb != null)
			{
				((Behaviour)target).enabled = sb.enabled;
			}
			if (source is Transform)
			{
				RectTransform sr = source as RectTransform;
				RectTransform tr = target as RectTransform;
				if (sr != null && tr != null)
				{
					tr.sizeDelta = sr.sizeDelta;
					tr.pivot = sr.pivot;
					tr.anchorMin = sr.anchorMin;
					tr.anchorMax = sr.anchorMax;
				}
				return;
			}
			// The engine's own components keep all their state; scripts keep their serialized fields.
			IEnumerable<FieldInfo> fields = source is MonoBehaviour ? SerializedFields(source.GetType()) : AllFields(source.GetType());
			foreach (FieldInfo field in fields)
			{
				field.SetValue(target, CopyValue(field.GetValue(source), map, 0));
			}
		}

		private static IEnumerable<FieldInfo> AllFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(AnyInstance))
				{
					if (!field.IsStatic && !field.IsLiteral)
					{
						yield return field;
					}
				}
			}
		}

		/// <summary>
		/// Serialized values are copied, not shared: lists, arrays and serializable objects are
		/// new, and references into the copied hierarchy point at the copies.
		/// </summary>
		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			Type type = value.GetType();
			Delegate handler = value as Delegate;
			if (handler != null)
			{
				Object target = handler.Target as Object;
				Object mapped;
				return target != null && map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(type, mapped, handler.Method) : value;
			}
			IList list = value as IList;
			if (list != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			IDictionary dictionary = value as IDictionary;
			if (dictionary != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry entry in dictionary)
				{
					copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(HashSet<>))
			{
				return Activator.CreateInstance(type, value);
			}
			if (type.IsClass && type.IsSerializable && type.Assembly != typeof(object).Assembly && depth < 7)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(AnyInstance))
					{
						if (!field.IsStatic && !field.IsLiteral)
						{
							field.SetValue(copy, CopyValue(field.GetValue(value), map, depth + 1));
						}
					}
				}
				return copy;
			}
			return value;
		}
	}
}
