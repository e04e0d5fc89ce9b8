// Stand-in for the Unity engine (UnityEngine): the screen-side components and assets (renderers,
// materials, textures, cameras, lights, animators, particles, audio, colliders). Nothing is drawn or
// played: each keeps the state the code sets and gives it back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's rendering, animation, particle, audio and physics components as plain
	/// holders of the values set on them; where the engine would draw, play or simulate, these
	/// classes return stored state, fixed values or simple arithmetic on the transform.
	/// </summary>
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Shadowmap, RGB565, ARGB4444, ARGB1555, Default }
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum ForceMode2D { Force, Impulse }
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum LightType { Spot, Directional, Point, Area }

	public class Shader : Object
	{
		private static readonly Dictionary<string, object> Globals = new Dictionary<string, object>();

		public static Shader Find(string name)
		{
			// Always returns a new shader with the given name, even a name no shader has, unlike
			// Unity, whose Shader.Find gives null for a shader that is not found.
			return new Shader { name = name };
		}

		public static void SetGlobalColor(string name, Color value) { Globals[name] = value; }

	}

	public class Material : Object
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			foreach (KeyValuePair<string, object> p in source.properties)
			{
				properties[p.Key] = p.Value;
			}
			renderQueue = source.renderQueue;
			name = source.name;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { properties[name] = value; }
		public void SetFloat(string name, float value) { properties[name] = value; }
		public void SetInt(string name, int value) { properties[name] = value; }
		public void SetTexture(string name, Texture value) { properties[name] = value; }

		public Color GetColor(string name) { return Get(name, Color.white); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public int GetInt(string name) { return Get(name, 0); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }

		private T Get<T>(string name, T fallback)
		{
			object v;
			return properties.TryGetValue(name, out v) && v is T ? (T)v : fallback;
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>A texture that holds its pixels in memory.</summary>
	public class Texture2D : Texture
	{
		private Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		public bool Resize(int width, int height)
		{
			base.width = width;
			base.height = height;
			pixels = new Color[Math.Max(0, width * height)];
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are clamped to the edge whatever wrapMode says, unlike
			// Unity, which clamps or repeats them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return pixels.Length == 0 ? Color.clear : pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
			{
				pixels[y * width + x] = color;
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					block[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return block;
		}

		public Color32[] GetPixels32()
		{
			return pixels.Select(c => (Color32)c).ToArray();
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			SetPixels(colors.Select(c => (Color)c).ToArray());
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		/// <summary>
		/// Leaves the pixels unchanged, unlike Unity, which copies the region from the active
		/// render target into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		/// <summary>Image files cannot be decoded here: the texture stays blank at its size.</summary>
		public bool LoadImage(byte[] data)
		{
			// True for any non-empty byte array, even one that is no image, unlike Unity, which
			// returns false when the data cannot be decoded and otherwise resizes the texture to
			// the image.
			return data != null && data.Length > 0;
		}

	}

	public class RenderTexture : Texture
	{
		public int antiAliasing { get; set; } = 1;

		public RenderTexture(int width, int height, int depth)
		{
			base.width = width;
			base.height = height;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
		}

		public static RenderTexture active { get; set; }

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}

	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Mesh : Object
	{
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }

	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		private Material[] materialList = new Material[0];

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }

		public Bounds bounds
		{
			// Built from the transform's position and lossy scale, ignoring any mesh, unlike
			// Unity, whose renderer bounds enclose the rendered geometry in world space.
			get { return new Bounds(transform.position, transform.lossyScale); }
		}

		public Material sharedMaterial
		{
			get { return materialList.Length > 0 ? materialList[0] : null; }
			set { materialList = new[] { value }; }
		}

		/// <summary>Like the engine, the first read gives this renderer its own copy of the material.</summary>
		public Material material
		{
			get
			{
				// A material already present is returned itself, the same object as
				// sharedMaterial; Unity instead makes a copy on the first read and hands that copy
				// back from then on.
				if (materialList.Length == 0)
				{
					materialList = new[] { new Material(Shader.Find("Standard")) };
				}
				return materialList[0];
			}
			set { materialList = new[] { value }; }
		}

		public Material[] materials
		{
			get { return materialList; }
			set { materialList = value ?? new Material[0]; }
		}

	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class LineRenderer : Renderer
	{
	}

	/// <summary>A camera with a real projection (perspective or orthographic) of its transform onto the Screen.</summary>
	public class Camera : Behaviour
	{
		private static Camera mainCamera;

		/// <summary>
		/// The active camera tagged MainCamera; as in the engine, it is kept at hand while it stays
		/// so rather than searched for at each call.
		/// </summary>
		public static Camera main
		{
			get
			{
				if (mainCamera == null || mainCamera.tag != "MainCamera" || !mainCamera.gameObject.activeInHierarchy)
				{
					GameObject tagged = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null);
					mainCamera = tagged != null ? tagged.GetComponent<Camera>() : null;
				}
				return mainCamera;
			}
		}

		public static Camera current
		{
			// Gives the main camera, unlike Unity, where current is the camera rendering at that
			// moment and null outside rendering.
			get { return main; }
		}

		public float fieldOfView { get; set; } = 60f;
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public float aspect
		{
			get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
		}

		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		private float HalfHeightAt(float distance)
		{
			return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeightAt(local.z);
			float halfW = halfH * aspect;
			float sx = halfW == 0f ? 0f : local.x / halfW;
			float sy = halfH == 0f ? 0f : local.y / halfH;
			return new Vector3((sx + 1f) * 0.5f * pixelWidth, (sy + 1f) * 0.5f * pixelHeight, local.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 s = WorldToScreenPoint(position);
			return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeightAt(position.z);
			float halfW = halfH * aspect;
			float sx = position.x / pixelWidth * 2f - 1f;
			float sy = position.y / pixelHeight * 2f - 1f;
			Vector3 local = new Vector3(sx * halfW, sy * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic)
			{
				Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(origin, transform.forward);
			}
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}

	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Directional;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }

		/// <summary>There is no layout to bring up to date.</summary>
		public static void ForceUpdateCanvases()
		{
		}
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public class AnimatorControllerParameter
	{
		public string name { get; set; }
		public AnimatorControllerParameterType type { get; set; }
		public int nameHash { get { return Animator.StringToHash(name); } }
	}

	public struct AnimatorStateInfo
	{
		internal int StateHash;
		internal float Time;

		public int nameHash { get { return StateHash; } }
		public float normalizedTime { get { return Time; } }
		/// <summary>
		/// Length is always 1 and loop always false, unlike Unity, which reports the playing
		/// state's real length and loop setting.
		/// </summary>
		public float length { get { return 1f; } }
		public bool loop { get { return false; } }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == StateHash || StateHash == Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1));
		}

	}

	public class RuntimeAnimatorController : Object
	{
	}

	/// <summary>Keeps its parameters and the state last played; nothing animates.</summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private int stateHash;
		private float stateTime;

		public float speed { get; set; } = 1f;

		/// <summary>The triggers set and not yet consumed by a state change.</summary>
		public readonly HashSet<string> Triggers = new HashSet<string>();

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				return values.Select(p => new AnimatorControllerParameter
				{
					name = p.Key,
					type = p.Value is bool ? AnimatorControllerParameterType.Bool : p.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Float
				}).ToArray();
			}
		}

		/// <summary>
		/// The stub's own hash: its values do not match hashes Unity computes for the same names.
		/// </summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = 17;
				foreach (char c in name)
				{
					hash = hash * 31 + c;
				}
				return hash;
			}
		}

		public void SetBool(string name, bool value) { values[name] = value; }
		public void SetBool(int id, bool value) { values[id.ToString()] = value; }
		public bool GetBool(string name) { object v; return values.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetInteger(string name, int value) { values[name] = value; }
		public int GetInteger(string name) { object v; return values.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { values[name] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { values[name] = value; }
		public float GetFloat(string name) { object v; return values.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetTrigger(string name) { Triggers.Add(name); }
		public void SetTrigger(int id) { Triggers.Add(id.ToString()); }

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			stateHash = StringToHash(stateName);
			stateTime = Math.Max(0f, normalizedTime);
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			stateHash = stateNameHash;
			stateTime = Math.Max(0f, normalizedTime);
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { StateHash = stateHash, Time = stateTime };
		}

		public bool IsInTransition(int layerIndex)
		{
			// Always false, and CrossFade switches state at once, unlike Unity, which reports true
			// while a transition blends.
			return false;
		}

		public void Update(float deltaTime)
		{
			stateTime += deltaTime;
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			// Always null (and an empty array below), unlike Unity, which returns the state
			// machine behaviours of that type.
			return null;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			return new T[0];
		}
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float normalizedTime { get; set; }
		public float length { get { return clip != null ? clip.length : 1f; } }
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
	}

	/// <summary>Legacy animation: keeps its clips and which one plays; nothing moves.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		private string playing;

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		public bool isPlaying
		{
			get { return playing != null; }
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				// A name with no state gets a new one and keeps it, so Play with any non-null name
				// succeeds; Unity gives null here and Play returns false for a name with no clip.
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState { name = name, clip = new AnimationClip { name = name } };
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play()
		{
			return Play(clip != null ? clip.name : states.Keys.FirstOrDefault());
		}

		public bool Play(string animation)
		{
			if (animation == null)
			{
				return false;
			}
			playing = animation;
			this[animation].enabled = true;
			return true;
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Play(animation);
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			playing = null;
		}

		public void Stop(string name)
		{
			if (playing == name)
			{
				playing = null;
			}
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return states.Values.ToList().GetEnumerator();
		}
	}

	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	/// <summary>Keeps whether it plays and its module settings; emits nothing.</summary>
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public float constant;
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
				constantMin = constant;
				constantMax = constant;
			}

			public MinMaxCurve(float min, float max)
			{
				constant = max;
				constantMin = min;
				constantMax = max;
			}

			public static implicit operator MinMaxCurve(float constant)
			{
				return new MinMaxCurve(constant);
			}
		}

		public struct MinMaxGradient
		{
			public Color color;

			public MinMaxGradient(Color color)
			{
				this.color = color;
			}

			public static implicit operator MinMaxGradient(Color color)
			{
				return new MinMaxGradient(color);
			}
		}

		[Serializable]
		internal sealed class Settings
		{
			public bool EmissionEnabled = true;
			public MinMaxCurve RateOverTime = new MinMaxCurve(10f);
			public bool ShapeEnabled = true;
			public float Radius = 1f;
			public Vector3 Box = Vector3.one;
			public float StartDelay;
			public MinMaxGradient StartColor = new MinMaxGradient(Color.white);
			public MinMaxCurve StartSize = new MinMaxCurve(1f);
			public MinMaxCurve StartLifetime = new MinMaxCurve(5f);
			public float Duration = 5f;
			public bool Loop = true;
			public int MaxParticles = 1000;
		}

		public struct EmissionModule
		{
			internal Settings Owner;

			public bool enabled { get { return Owner.EmissionEnabled; } set { Owner.EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return Owner.RateOverTime; } set { Owner.RateOverTime = value; } }
			public MinMaxCurve rate { get { return Owner.RateOverTime; } set { Owner.RateOverTime = value; } }
		}

		public struct ShapeModule
		{
			internal Settings Owner;

			public bool enabled { get { return Owner.ShapeEnabled; } set { Owner.ShapeEnabled = value; } }
			public float radius { get { return Owner.Radius; } set { Owner.Radius = value; } }
			public Vector3 box { get { return Owner.Box; } set { Owner.Box = value; } }
		}

		public struct MainModule
		{
			internal Settings Owner;

			public MinMaxGradient startColor { get { return Owner.StartColor; } set { Owner.StartColor = value; } }
			public MinMaxCurve startSize { get { return Owner.StartSize; } set { Owner.StartSize = value; } }
			public MinMaxCurve startLifetime { get { return Owner.StartLifetime; } set { Owner.StartLifetime = value; } }
			public float duration { get { return Owner.Duration; } set { Owner.Duration = value; } }
			public bool loop { get { return Owner.Loop; } set { Owner.Loop = value; } }
			public int maxParticles { get { return Owner.MaxParticles; } set { Owner.MaxParticles = value; } }
		}

		private readonly Settings settings = new Settings();
		private bool playing;

		public EmissionModule emission { get { return new EmissionModule { Owner = settings }; } }
		public ShapeModule shape { get { return new ShapeModule { Owner = settings }; } }
		public MainModule main { get { return new MainModule { Owner = settings }; } }
		public uint randomSeed { get; set; }
		public float time { get; set; }
		public bool playOnAwake { get; set; } = true;

		public Color startColor
		{
			get { return settings.StartColor.color; }
			set { settings.StartColor = new MinMaxGradient(value); }
		}

		public float startDelay
		{
			get { return settings.StartDelay; }
			set { settings.StartDelay = value; }
		}

		public float startLifetime
		{
			get { return settings.StartLifetime.constant; }
			set { settings.StartLifetime = new MinMaxCurve(value); }
		}

		public int maxParticles
		{
			get { return settings.MaxParticles; }
			set { settings.MaxParticles = value; }
		}

		public bool loop
		{
			get { return settings.Loop; }
			set { settings.Loop = value; }
		}

		public float startSize
		{
			get { return settings.StartSize.constant; }
			set { settings.StartSize = new MinMaxCurve(value); }
		}

		public bool isPlaying { get { return playing; } }
		public bool isStopped { get { return !playing; } }

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			playing = true;
			ForChildren(withChildren, p => p.playing = true);
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			playing = false;
			ForChildren(withChildren, p => p.playing = false);
		}

		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
		{
			Stop(withChildren);
		}

		public void Pause() { playing = false; }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { time += t; }
		public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
		/// <summary>
		/// Follows only the playing flag, unlike Unity, where IsAlive stays true after Stop while
		/// emitted particles remain.
		/// </summary>
		public bool IsAlive() { return playing; }
		public bool IsAlive(bool withChildren) { return playing; }

		private void ForChildren(bool withChildren, Action<ParticleSystem> action)
		{
			if (withChildren && gameObject != null)
			{
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				{
					if (p != this)
					{
						action(p);
					}
				}
			}
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	/// <summary>Keeps its clip and settings and whether it plays; the host makes no sound.</summary>
	public class AudioSource : Behaviour
	{
		private bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public int priority { get; set; } = 128;
		public float time { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }

		/// <summary>Clips given to PlayOneShot, in order.</summary>
		public readonly List<AudioClip> OneShots = new List<AudioClip>();

		public bool isPlaying
		{
			get { return playing && clip != null; }
		}

		public void Play()
		{
			playing = true;
		}

		public void PlayDelayed(float delay)
		{
			playing = true;
		}

		public void PlayOneShot(AudioClip clip)
		{
			OneShots.Add(clip);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			OneShots.Add(clip);
		}

		public void Stop()
		{
			playing = false;
		}

		public void Pause()
		{
			playing = false;
		}

		public void UnPause()
		{
			playing = true;
		}

	}

	public class AudioListener : Behaviour
	{
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Bounds bounds
		{
			// Same transform-based box as Renderer.bounds, not the collider's shape as in Unity.
			get { return new Bounds(transform.position, transform.lossyScale); }
		}

	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;

		public void AddForce(Vector3 force)
		{
			// Adds force divided by mass to velocity at once, with no time step, unlike Unity,
			// whose default ForceMode.Force applies force times the fixed time step over mass in
			// the next physics step.
			velocity += force / mass;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1f;

		public void AddForce(Vector2 force)
		{
			AddForce(force, ForceMode2D.Force);
		}

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.fixedDeltaTime;
		}

		/// <summary>A force given in the body's own axes (its transform's rotation about z).</summary>
		public void AddRelativeForce(Vector2 relativeForce)
		{
			AddRelativeForce(relativeForce, ForceMode2D.Force);
		}

		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode)
		{
			AddForce(transform.rotation * new Vector3(relativeForce.x, relativeForce.y, 0f), mode);
		}

	}

	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }
	}
}
