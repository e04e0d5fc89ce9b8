// Prefab assets of the circus show and its characters, as the game loads them with Resources.Load:
// the animals of the stables (Animals/Animal<n>) and the artists of the trailers (Artists/Artist<n>)
// with their views, the performers of the show cutscene and the arena carousel
// (Character/Animal_<n>, Character/Artist_<n>), the visitors (Character/Character_<n>) and the
// spawn effect of the cutscene (Particles/SpawnEffect); and what the scene holds for the show
// (ShowSceneDetails): the bonus balloons, the show menu's performer slot.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public static partial class Prefabs
{
	/// <summary>The animal type (a stable's AnimalId, 1-12) living in each stable building type.</summary>
	public static readonly Dictionary<int, int> StableAnimalIds = new Dictionary<int, int>
	{
		{ 12, 9 }, { 13, 6 }, { 14, 4 }, { 15, 10 }, { 16, 5 }, { 17, 3 }, { 18, 2 }, { 19, 8 }, { 20, 7 }, { 21, 1 }, { 31, 11 }, { 32, 12 }
	};

	/// <summary>The artist type (a trailer's ArtistId, 1-9) living in each trailer building type.</summary>
	public static readonly Dictionary<int, int> TrailerArtistIds = new Dictionary<int, int>
	{
		{ 35, 1 }, { 34, 2 }, { 39, 3 }, { 37, 4 }, { 33, 5 }, { 38, 6 }, { 40, 7 }, { 36, 8 }, { 114, 9 }
	};

	/// <summary>Skins of a visitor; a task's character shows one of three.</summary>
	private const int VisitorSkins = 3;

	private static readonly bool ShowRegistered =
		Add("Animals/Animal", rest => ShowFigure("Animal", rest, 12, "Characters.Animals.AnimalView"))
		&& Add("Artists/Artist", rest => ShowFigure("Artist", rest, 9, "Characters.Artists.ArtistView"))
		&& Add("Character/Animal_", rest => ShowCharacter("Animal_", rest, 1, 12, 1))
		&& Add("Character/Artist_", rest => ShowCharacter("Artist_", rest, 1, 9, 1))
		&& Add("Character/Character_", rest => ShowCharacter("Character_", rest, 0, int.MaxValue, VisitorSkins))
		&& Add("Particles/SpawnEffect", rest => rest.Length == 0 ? Prefab("SpawnEffect", typeof(ParticleSystem)) : null);

	/// <summary>
	/// An animal or artist figure of a stable or trailer: its view (an internal class of the
	/// game, found by name) and an animator whose one-shot clips end in idle.
	/// </summary>
	private static GameObject ShowFigure(string name, string rest, int count, string viewType)
	{
		int id;
		if (!int.TryParse(rest, out id) || id < 1 || id > count)
		{
			return null;
		}
		Type view = typeof(GameManager).Assembly.GetType(viewType, true);
		return Prefab(name + id, view, typeof(Animator), typeof(ShowAnimatorClips), typeof(BoxCollider));
	}

	/// <summary>
	/// A walking character (BuildingCharacter): navigation, animator, its sound source (the arena
	/// sets it on each performer), the model with its skin, the close-up camera of the preview
	/// windows (off), and the shadow parts.
	/// </summary>
	private static GameObject ShowCharacter(string name, string rest, int first, int last, int skins)
	{
		int id;
		if (!int.TryParse(rest, out id) || id < first || id > last)
		{
			return null;
		}
		GameObject prefab = new GameObject(name + id);
		prefab.SetActive(false);
		NavMeshAgent agent = prefab.AddComponent<NavMeshAgent>();
		Animator animator = prefab.AddComponent<Animator>();
		prefab.AddComponent<ShowAnimatorClips>();
		prefab.AddComponent<BoxCollider>();
		prefab.AddComponent<AudioSource>();
		BuildingCharacter character = prefab.AddComponent<BuildingCharacter>();

		GameObject model = ShowChild(prefab, "Model");
		SkinnedMeshRenderer skin = model.AddComponent<SkinnedMeshRenderer>();
		GameObject camera = ShowChild(prefab, "CharacterCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<CharacterCameraAnimation>().enabled = false;
		camera.SetActive(false);
		GameObject shadowCamera = ShowChild(prefab, "ShadowCamera");
		shadowCamera.AddComponent<Camera>();
		shadowCamera.SetActive(false);
		GameObject dropShadow = ShowChild(prefab, "DropShadow");
		MeshRenderer dropShadowRenderer = dropShadow.AddComponent<MeshRenderer>();
		GameObject dropShadowPlane = ShowChild(prefab, "DropShadowPlane");
		dropShadowPlane.SetActive(false);

		character.CharacterModel = model;
		character.CharacterMeshRenderer = skin;
		character.CharacterCamera = camera.GetComponent<Camera>();
		character.ShadowCamera = shadowCamera.GetComponent<Camera>();
		character.Textures = new List<Texture2D>();
		for (int i = 0; i < skins; i++)
		{
			character.Textures.Add(new Texture2D(64, 64) { name = name + id + "_" + i });
		}
		SetShowField(character, "animator", animator);
		SetShowField(character, "navAgent", agent);
		SetShowField(character, "dropShadow", dropShadowRenderer);
		SetShowField(character, "dropShadowPlane", dropShadowPlane);
		SetShowField(character, "normalSpeed", 1.5f);
		SetShowField(character, "rotationSpeed", 8f);
		agent.speed = 1.5f;

		Engine.MakeAsset(prefab);
		return prefab;
	}

	/// <summary>
	/// The balloon prefabs of the happiness bonus (BalloonManager._balloonViewPrefabs, a
	/// BalloonView[] the scene holds): three balloons, each a view with a collider on the
	/// Interactable layer, the one the game clicks during the bonus, and an input trigger whose
	/// click catches the balloon (BalloonView.Collect).
	/// </summary>
	public static Array ShowBalloonPrefabs()
	{
		Type view = typeof(GameManager).Assembly.GetType("Characters.Balloons.BalloonView", true);
		Array balloons = Array.CreateInstance(view, 3);
		for (int i = 0; i < balloons.Length; i++)
		{
			string path = "Balloons/Balloon_" + (i + 1);
			UnityEngine.Object made;
			if (!Made.TryGetValue(path, out made) || made == null)
			{
				GameObject balloon = Prefab("Balloon_" + (i + 1), view, typeof(BoxCollider), typeof(InputTrigger));
				balloon.layer = LayerMask.NameToLayer("Interactable");
				InputTrigger trigger = balloon.GetComponent<InputTrigger>();
				trigger.OnClickTrigger = new UnityEvent();
				trigger.OnClickTrigger.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), balloon.GetComponent(view), "Collect"));
				made = balloon;
				Made[path] = made;
			}
			balloons.SetValue(((GameObject)made).GetComponent(view), i);
		}
		return balloons;
	}

	/// <summary>
	/// What the scene file holds for the show beyond blank placeholders, set on the scene's single
	/// objects (given by type): the balloon prefabs of the happiness bonus and the curve of their
	/// rise, the performer slot prefab of the show menu, and the four slots of the picked
	/// performers, numbered in their order.
	/// </summary>
	public static void ShowSceneDetails(Func<Type, Component> single)
	{
		Component balloons = single(typeof(GameManager).Assembly.GetType("Characters.Balloons.BalloonManager", true));
		SetShowField(balloons, "_balloonViewPrefabs", ShowBalloonPrefabs());
		SetShowField(balloons, "_ballonFlyingCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f)));

		Component menu = single(typeof(GUICircusShowNew));
		SetShowField(menu, "prefabCharSlot", ShowCharacterSlotPrefab());
		FieldInfo pickedField = typeof(GUICircusShowNew).GetField("selectedCharSlot", BindingFlags.Instance | BindingFlags.NonPublic);
		List<GUICircusShowSelectedCharacterSlot> picked = ((List<GUICircusShowSelectedCharacterSlot>)pickedField.GetValue(menu)).Take(4).ToList();
		for (int i = 0; i < picked.Count; i++)
		{
			SetShowField(picked[i], "slotID", i);
		}
		pickedField.SetValue(menu, picked);
	}

	/// <summary>
	/// The performer slot of the show menu (GUICircusShowNew.prefabCharSlot, a prefab the scene
	/// holds): the slot script with each of its widgets on a child object of its own.
	/// </summary>
	private static GameObject ShowCharacterSlotPrefab()
	{
		GameObject prefab = new GameObject("CircusShowCharacterSlot");
		prefab.SetActive(false);
		GUICircusShowCharacterSlot slot = prefab.AddComponent<GUICircusShowCharacterSlot>();
		foreach (FieldInfo field in typeof(GUICircusShowCharacterSlot).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
		{
			if (!field.IsDefined(typeof(SerializeField), false))
			{
				continue;
			}
			if (field.FieldType == typeof(GameObject))
			{
				field.SetValue(slot, ShowChild(prefab, field.Name));
			}
			else if (field.FieldType == typeof(Transform))
			{
				field.SetValue(slot, ShowChild(prefab, field.Name).transform);
			}
			else if (typeof(Component).IsAssignableFrom(field.FieldType))
			{
				field.SetValue(slot, ShowChild(prefab, field.Name).AddComponent(field.FieldType));
			}
			else if (field.FieldType == typeof(List<UISprite>))
			{
				field.SetValue(slot, new List<UISprite> { ShowChild(prefab, field.Name).AddComponent<UISprite>() });
			}
		}
		Engine.MakeAsset(prefab);
		return prefab;
	}

	private static GameObject ShowChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>Sets a serialized private field of a script, as the prefab or scene file would.</summary>
	private static void SetShowField(Component target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				info.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}

	/// <summary>
	/// The animator controller of the character prefabs: the one-shot clips (the show's
	/// "Special", the cheering "Happy") return to "Idle" when they have played, as the
	/// controller's exit transitions do. Other states (idle, walking) loop.
	/// </summary>
	private sealed class ShowAnimatorClips : MonoBehaviour
	{
		private static readonly Dictionary<string, float> ClipLengths = new Dictionary<string, float>
		{
			{ "Special", 2.5f },
			{ "Happy", 1.5f }
		};

		private Animator animator;
		private string playing;
		private float played;

		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		private void Update()
		{
			if (animator == null)
			{
				return;
			}
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			string current = null;
			foreach (string clip in ClipLengths.Keys)
			{
				if (state.IsName(clip))
				{
					current = clip;
				}
			}
			if (current != playing)
			{
				playing = current;
				played = 0f;
				return;
			}
			if (playing == null)
			{
				return;
			}
			played += Time.deltaTime;
			if (played >= ClipLengths[playing])
			{
				animator.Play("Idle");
				playing = null;
			}
		}
	}
}
