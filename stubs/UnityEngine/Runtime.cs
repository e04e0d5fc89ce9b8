// Stand-in for the Unity engine (UnityEngine): Time, Debug, Application, Screen, SystemInfo, Input,
// Physics, PlayerPrefs (a key-value file under Application.persistentDataPath), Resources (blank
// placeholders) and JsonUtility (handed on to Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Time
	{
		private static float unscaledFrameTime;
		private static float frameDeltaTime;
		private static float fixedTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get { return unscaledFrameTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }

		/// <summary>Seconds since start, driven by the frame loop (unscaled), so runs repeat exactly.</summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledFrameTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			frameDeltaTime = deltaTime;
			time += deltaTime;
		}

		/// <summary>
		/// Starts the next fixed step when game time has reached it; deltaTime reads fixedDeltaTime inside
		/// it, and the frame's own again once the frame's steps are done.
		/// </summary>
		internal static bool NextFixedStep()
		{
			if (fixedTime + fixedDeltaTime > time)
			{
				deltaTime = frameDeltaTime;
				return false;
			}
			fixedTime += fixedDeltaTime;
			deltaTime = fixedDeltaTime;
			return true;
		}

		internal static void Reset()
		{
			time = 0f;
			fixedTime = 0f;
			unscaledTime = 0f;
			deltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{

		/// <summary>
		/// The context object is ignored here, where Unity uses it to link the console entry to
		/// that object.
		/// </summary>
		private static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? string.Empty : type + ": ";
			Console.WriteLine(prefix + text);
			Application.RaiseLog(text, type == LogType.Log ? string.Empty : new StackTrace(2, false).ToString(), type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
		public static void LogError(object message) { Write(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write(LogType.Assert, "Assertion failed", null);
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write(LogType.Assert, message, null);
			}
		}

		/// <summary>
		/// Does nothing in this stub; in Unity this pauses the editor.
		/// </summary>
		public static void Break()
		{
		}

		/// <summary>
		/// These do nothing in this stub; in Unity they draw lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
		Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian,
		Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
		Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
		ChineseTraditional, Unknown, Hungarian = Hugarian
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static string dataFolder;

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				handler(condition, stackTrace, type);
			}
		}

		/// <summary>The host runs as a Linux player; it sets this to try another platform's branch.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
		/// <summary>
		/// Always true in this stub, where Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "game";
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Folder for files the game keeps (PlayerPrefs among them); the host names it.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataFolder == null)
				{
					dataFolder = Path.Combine(Path.GetTempPath(), "unity-stand-in");
				}
				Directory.CreateDirectory(dataFolder);
				return dataFolder;
			}
			set
			{
				dataFolder = value;
				PlayerPrefs.Reload();
			}
		}

		/// <summary>URLs the game asked to open; nothing is opened.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		public static bool QuitRequested { get; private set; }

		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
		}

		/// <summary>
		/// Only sets QuitRequested and the process keeps running; a Unity player shuts down here.
		/// </summary>
		public static void Quit()
		{
			QuitRequested = true;
		}

		/// <summary>
		/// Does nothing in this stub; Unity calls the named function in the page that hosts a WebGL
		/// player.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
		}

	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed values in this stub, whatever the machine; Unity reports the actual memory,
		/// processor and device model.
		/// </summary>
		public static int systemMemorySize { get { return 8192; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return "x86_64"; } }
		public static string deviceModel { get { return "Stand-in host"; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }

		/// <summary>A fixed id for this machine, kept in the data folder once made.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "device-id");
				if (!File.Exists(file))
				{
					File.WriteAllText(file, Guid.NewGuid().ToString("N"));
				}
				return File.ReadAllText(file).Trim();
			}
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>
	/// No device is attached: nothing is pressed or touched unless a test sets it here. What the
	/// engine reports for one frame (buttons and keys going down or up, the axes' moves, the
	/// scroll wheel's among them) holds for the next frame only.
	/// </summary>
	public static class Input
	{
		public static readonly List<Touch> Touches = new List<Touch>();
		public static readonly HashSet<int> HeldMouseButtons = new HashSet<int>();
		public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
		public static readonly HashSet<int> MouseButtonsUp = new HashSet<int>();
		public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static readonly HashSet<KeyCode> KeysUp = new HashSet<KeyCode>();
		public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }
		public static bool touchSupported { get; set; }
		/// <summary>
		/// Always zero in this stub; Unity reads the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static int touchCount
		{
			get { return Touches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return Touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			return HeldMouseButtons.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return MouseButtonsDown.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return MouseButtonsUp.Contains(button);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return KeysDown.Contains(key);
		}

		/// <summary>
		/// Always false in this stub, where Unity looks the key up by its name.
		/// </summary>
		public static bool GetKeyDown(string name)
		{
			return false;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return KeysUp.Contains(key);
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return Axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		/// <summary>The frame is over: what held for it alone is let go.</summary>
		internal static void EndFrame()
		{
			MouseButtonsDown.Clear();
			MouseButtonsUp.Clear();
			KeysDown.Clear();
			KeysUp.Clear();
			Axes.Clear();
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.GetComponent<Rigidbody>() : null; }
		}
	}

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	/// <summary>There is no physics scene: a ray hits nothing unless a test sets HitTest.</summary>
	public static class Physics
	{
		/// <summary>Set by a test to answer rays; the layer mask is passed on.</summary>
		public static Func<Ray, int, RaycastHit[]> HitTest;

		public const int DefaultRaycastLayers = -5;

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return RaycastAll(ray, maxDistance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			if (HitTest == null)
			{
				return new RaycastHit[0];
			}
			return HitTest(ray, layerMask).Where(h => h.distance <= maxDistance).OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		/// <summary>
		/// The trigger setting is ignored here, so hits from HitTest come back whether or not Unity
		/// would count triggers.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			return Raycast(ray, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}
	}

	/// <summary>A key-value store kept as JSON in Application.persistentDataPath/PlayerPrefs.json.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> values;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						Dictionary<string, object> loaded = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
						foreach (KeyValuePair<string, object> pair in loaded)
						{
							object v = pair.Value;
							if (v is long)
							{
								v = (int)(long)v;
							}
							else if (v is double)
							{
								v = (float)(double)v;
							}
							values[pair.Key] = v;
						}
					}
				}
				return values;
			}
		}

		internal static void Reload()
		{
			values = null;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static string GetString(string key) { return GetString(key, string.Empty); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		/// <summary>
		/// This call is the only one that writes the file; Unity also writes PlayerPrefs to disk
		/// when the application quits.
		/// </summary>
		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}
	}

	/// <summary>
	/// There are no asset files: Load gives what the host's asset provider has for the path (the
	/// prefabs a scene's scripts need), else a blank placeholder of the asked type.
	/// </summary>
	public static class Resources
	{
		/// <summary>Set by the host: the asset at a path, or null for a blank placeholder.</summary>
		public static Func<string, Type, Object> Provider;

		public static Object Load(string path)
		{
			return Load(path, typeof(GameObject));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object provided = Provider != null ? Provider(path, systemTypeInstance) : null;
			if (provided != null)
			{
				return provided;
			}
			// Unity gives null when no asset exists at the path; this stub instead makes a
			// placeholder named after the path's last part.
			string name = Path.GetFileName(path);
			if (systemTypeInstance == typeof(GameObject) || systemTypeInstance == typeof(Object))
			{
				return Engine.CreateAsset(name);
			}
			if (typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject prefab = Engine.CreateAsset(name);
				return prefab.GetComponent(systemTypeInstance) ?? prefab.AddComponent(systemTypeInstance);
			}
			if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(systemTypeInstance);
				so.name = name;
				return so;
			}
			Object asset;
			if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
			{
				asset = new Texture2D(8, 8);
			}
			else if (systemTypeInstance == typeof(RenderTexture))
			{
				asset = new RenderTexture(8, 8, 0);
			}
			else if (systemTypeInstance == typeof(Material))
			{
				asset = new Material(Shader.Find("Standard"));
			}
			else
			{
				asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
			}
			asset.name = name;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			// Always empty in this stub; Unity gives every asset of the type found in the folder
			// at the path.
			return new T[0];
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Nothing is unloaded in this stub; the operation is only a new object.
			return new AsyncOperation();
		}

	}

	/// <summary>
	/// Handed on to Newtonsoft.Json with the engine's rules: public fields and [SerializeField]
	/// fields are written and read; properties are not.
	/// </summary>
	public static class JsonUtility
	{
		private sealed class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
		{
			protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
			{
				List<System.Reflection.MemberInfo> members = new List<System.Reflection.MemberInfo>();
				for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (System.Reflection.FieldInfo field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					{
						// The field's type is not checked here, so Newtonsoft.Json writes
						// dictionaries and classes without [Serializable], which Unity's
						// serializer leaves out.
						if (!field.IsNotSerialized && !field.IsInitOnly && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
						{
							members.Add(field);
						}
					}
				}
				return members;
			}

			protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
			{
				Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = true;
				property.Writable = true;
				return property;
			}
		}

		private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly(), ObjectCreationHandling = ObjectCreationHandling.Replace };

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		}

		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, Settings);
		}

		public static object FromJson(string json, Type type)
		{
			return JsonConvert.DeserializeObject(json, type, Settings);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, Settings);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; set; } = string.Empty;
		/// <summary>
		/// These bytes are the UTF-8 encoding of text, while Unity gives the file's raw bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}
}
