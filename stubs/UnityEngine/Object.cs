// Stand-in for the Unity engine (UnityEngine): Object, Component, GameObject, Behaviour and the
// attributes the scripts carry. Objects live in one scene held by Engine; Destroy is deferred to the
// end of the frame, and a destroyed object compares equal to null as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		private static int nextInstanceId;
		private int instanceId = ++nextInstanceId;
		private string objectName = string.Empty;

		internal bool IsDestroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && o == null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		private static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.IsDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				Engine.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.DestroyNow(obj);
			}
		}

		/// <summary>
		/// A root object outlives scene loads with its children (see Engine.IsKeptOnLoad); for an
		/// object under a parent the engine only warns and keeps nothing.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component component = target as Component;
			if (go == null && component != null)
			{
				go = component.gameObject;
			}
			if (go != null && go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
			}
			else if (go != null)
			{
				go.KeptOnLoad = true;
			}
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			T clone = Instantiate(original);
			Transform t = TransformOf(clone);
			if (t != null)
			{
				t.SetParent(parent, worldPositionStays);
			}
			return clone;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T clone = Instantiate(original);
			Transform t = TransformOf(clone);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T clone = Instantiate(original, parent);
			Transform t = TransformOf(clone);
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return clone;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go == null && component != null)
			{
				go = component.gameObject;
			}
			if (go == null)
			{
				// This is a shallow copy: reference fields such as lists are shared with the
				// original, and the name is kept. Unity copies the serialized data and appends
				// "(Clone)" to the name.
				Object copy = (Object)original.MemberwiseClone();
				copy.instanceId = ++nextInstanceId;
				return copy;
			}
			GameObject clone = Engine.CloneHierarchy(go);
			if (component != null)
			{
				int index = go.Components.IndexOf(component);
				return clone.Components[index];
			}
			return clone;
		}

		private static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go.transform;
			}
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindObjects(type, false).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjects(typeof(T), false).Cast<T>().ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindObjects(type, false).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject Owner;

		public GameObject gameObject
		{
			get { return Owner; }
		}

		public virtual Transform transform
		{
			get { return Owner != null ? Owner.transform : null; }
		}

		public override string name
		{
			get { return Owner != null ? Owner.name : base.name; }
			set
			{
				if (Owner != null)
				{
					Owner.name = value;
				}
			}
		}

		public string tag
		{
			get { return Owner.tag; }
			set { Owner.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return Owner.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return Owner.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return Owner.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return Owner.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return Owner.GetComponents<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return Owner.GetComponents(type);
		}

		public T GetComponentInChildren<T>()
		{
			return Owner.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return Owner.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return Owner.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(Owner.GetComponentsInChildren<T>(includeInactive));
		}

		public T GetComponentInParent<T>()
		{
			return Owner.GetComponentInParent<T>();
		}

		public T[] GetComponentsInParent<T>()
		{
			return Owner.GetComponentsInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return Owner.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			Owner.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			Owner.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Owner.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Owner.SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName)
		{
			Owner.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Owner.BroadcastMessage(methodName, parameter, options);
		}
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && Owner != null && Owner.activeInHierarchy && mb.Awoken)
				{
					if (value)
					{
						Engine.Call(mb, "OnEnable");
					}
					else
					{
						Engine.Call(mb, "OnDisable");
					}
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && Owner != null && Owner.activeInHierarchy; }
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> Components = new List<Component>();
		private Transform ownTransform;
		private bool activeState = true;
		private string tagName = "Untagged";

		/// <summary>
		/// A prefab or loaded asset: active in itself but outside the scene, so none of its scripts
		/// run; Instantiate makes a live copy of it.
		/// </summary>
		internal bool IsAsset;

		internal bool KeptOnLoad;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Contains(typeof(RectTransform));
			ownTransform = rect ? new RectTransform() : new Transform();
			ownTransform.Owner = this;
			Components.Add(ownTransform);
			Engine.Register(this);
			foreach (Type type in components)
			{
				if (type != typeof(RectTransform) && type != typeof(Transform))
				{
					AddComponent(type);
				}
			}
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return tagName; }
			// Any string is accepted here, unlike Unity, which rejects a tag that is not defined
			// in the project. CompareTag and FindGameObjectsWithTag here also just compare
			// strings.
			set { tagName = value; }
		}

		/// <summary>
		/// Any int is stored here, unlike Unity, which accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public SceneManagement.Scene scene
		{
			// This always gives the active scene here, whatever scene the object was loaded into.
			// Unity returns the object's own scene.
			get { return SceneManagement.SceneManager.GetActiveScene(); }
		}

		public bool activeSelf
		{
			get { return activeState; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!activeState || IsDestroyed || IsAsset)
				{
					return false;
				}
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public bool CompareTag(string tag)
		{
			return tagName == tag;
		}

		internal void SetActiveSilently(bool value)
		{
			activeState = value;
		}

		public void SetActive(bool value)
		{
			if (activeState == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			activeState = value;
			if (wasActive != activeInHierarchy)
			{
				Engine.HierarchyActivationChanged(this, value);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
			{
				if (componentType == typeof(RectTransform) && !(ownTransform is RectTransform))
				{
					ReplaceTransform(new RectTransform());
				}
				return ownTransform;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only two required types are read per attribute. Unity's RequireComponent can
				// also name a third.
				foreach (Type needed in new[] { require.m_Type0, require.m_Type1 })
				{
					if (needed != null && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.Owner = this;
			Engine.FillSerializedDefaults(component);
			Components.Add(component);
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null && activeInHierarchy)
			{
				Engine.Activate(mb);
			}
			return component;
		}

		private void ReplaceTransform(Transform replacement)
		{
			Transform old = ownTransform;
			replacement.Owner = this;
			replacement.CopyFrom(old);
			Components[Components.IndexOf(old)] = replacement;
			ownTransform = replacement;
		}

		internal void RemoveComponent(Component component)
		{
			Components.Remove(component);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in Components)
			{
				if (c is T && !c.IsDestroyed)
				{
					return (T)(object)c;
				}
			}
			// Where Unity gives null for a missing component, a placeholder object here adds one
			// of the type Engine.ConcreteType picks and returns it. Other objects still give null.
			return (T)(object)PlaceholderComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed) ?? PlaceholderComponent(type);
		}

		/// <summary>
		/// A blank placeholder that stands for an object of a scene file or prefab: it carries every
		/// component the code asks it for, as the real object would (see Engine.MarkPlaceholder).
		/// </summary>
		internal bool IsPlaceholder;

		private Component PlaceholderComponent(Type type)
		{
			if (!IsPlaceholder || IsDestroyed || !typeof(Component).IsAssignableFrom(type))
			{
				return null;
			}
			Type concrete = Engine.ConcreteType(type);
			return concrete == null ? null : AddComponent(concrete);
		}

		public Component GetComponent(string type)
		{
			return Components.FirstOrDefault(c => c.GetType().Name == type && !c.IsDestroyed);
		}

		public T[] GetComponents<T>()
		{
			return Components.Where(c => c is T && !c.IsDestroyed).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return Components.Where(c => type.IsInstanceOfType(c) && !c.IsDestroyed).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : (T)(object)PlaceholderComponent(typeof(T));
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(ownTransform, includeInactive, result);
			return result.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(ownTransform, includeInactive, result);
			return result.Where(type.IsInstanceOfType).ToArray();
		}

		private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy)
			{
				return;
			}
			result.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.Children)
			{
				CollectInChildren(child, includeInactive, result);
			}
		}

		public T GetComponentInParent<T>()
		{
			T[] all = GetComponentsInParent<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				if (includeInactive || t.gameObject.activeInHierarchy)
				{
					result.AddRange(t.gameObject.GetComponents<T>());
				}
			}
			return result.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour mb in Components.OfType<MonoBehaviour>().ToList())
			{
				received |= Engine.CallWithArgument(mb, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			foreach (GameObject go in GetComponentsInChildren<Transform>().Select(t => t.gameObject).ToList())
			{
				// Each object is sent DontRequireReceiver whatever options says, so nothing is
				// logged when no object receives the message. Unity logs an error for that under
				// RequireReceiver.
				go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject root in Engine.Roots())
				{
					if (root.name == first && root.activeInHierarchy)
					{
						if (path == first)
						{
							return root;
						}
						Transform found = root.transform.Find(path.Substring(first.Length + 1));
						if (found != null && found.gameObject.activeInHierarchy)
						{
							return found.gameObject;
						}
					}
				}
				return null;
			}
			return Engine.AllGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.AllGameObjects().Where(go => go.tagName == tag && go.activeInHierarchy).ToArray();
		}

	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent(Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}
	}

	public sealed class SerializeField : Attribute
	{
	}

	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}

		public AddComponentMenu(string menuName, int order)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute
	{
	}

	public sealed class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public sealed class SpaceAttribute : PropertyAttribute
	{
		public SpaceAttribute()
		{
		}

		/// <summary>
		/// The height is dropped here. Unity keeps it in a public height field.
		/// </summary>
		public SpaceAttribute(float height)
		{
		}
	}

	public sealed class TextAreaAttribute : PropertyAttribute
	{
		public TextAreaAttribute()
		{
		}

		/// <summary>
		/// The line counts are dropped here. Unity keeps them in minLines and maxLines.
		/// </summary>
		public TextAreaAttribute(int minLines, int maxLines)
		{
		}
	}

	public sealed class MultilineAttribute : PropertyAttribute
	{
		public MultilineAttribute()
		{
		}

		/// <summary>
		/// The line count is dropped here. Unity keeps it in a public lines field.
		/// </summary>
		public MultilineAttribute(int lines)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	/// <summary>
	/// AddComponent here never reads this attribute, so a second component of such a type is added.
	/// Unity refuses it and logs an error.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}
}
