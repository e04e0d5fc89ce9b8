/*
 * Creates and tracks the screen-space info displays (pins, timers, need bubbles and similar) that
 * follow world objects, and spawns short-lived "flying" icons that tween from a source to a UI
 * target. A single scene instance registers itself in Awake, and every static factory goes through
 * that instance, so nothing here works before Awake has run. Pinned displays pass through
 * CreateDisplay, which parents them under the info-display container and records them in a list.
 * DeactivateAllDisplays, ActivateAllDisplays and UpdateAllDisplays act on that list. Flying icons
 * are parented elsewhere and never enter the list, so those bulk calls do not affect them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectInfoDisplayManager : MonoBehaviour
{
  /// <summary>
  /// Set only in Awake; every static member below dereferences it without a check, so calls made
  /// before Awake throw a NullReferenceException.
  /// </summary>
  public static ObjectInfoDisplayManager instance = (ObjectInfoDisplayManager) null;
  public static Transform UIcameraTransform;
  public AudioClip soundClock;
  public AudioClip soundReady;
  public AudioClip soundLoupe;
  public AudioClip soundScissors;
  [SerializeField]
  private UIObjectInfoDisplay productionFinishedDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay decorationFinishedDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay taskFinishedDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay taskFinishedDisplayPrefab2;
  [SerializeField]
  private UIObjectInfoDisplay treeFinishedDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay obstacleFinishedDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay getMoneyDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay visitorItemDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay confettiVisitorDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay constructionDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay sleepDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay charNeedDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay charNeedForPremDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay CanTrainDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay clickShowPin;
  [SerializeField]
  private UIObjectInfoDisplay timeDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay timerDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay buildingTimeDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay cooldownDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay workingDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay animalTrainingDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay animalCooldownDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay nameDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay flyingDisplayPrefab;
  /// <summary>
  /// Unlike the other prefabs this one is public, but it is used the same way, as a template passed
  /// to CreateDisplay.
  /// </summary>
  public UIObjectInfoDisplay DolphinShowReadyDisplay;
  [SerializeField]
  private UIObjectInfoDisplay happinessBonusDisplayPrefab;
  [SerializeField]
  private UIObjectInfoDisplay characterNeedDisplay;
  [SerializeField]
  private Transform expFlyingTo;
  [SerializeField]
  private Transform moneyFlyingTo;
  [SerializeField]
  public Transform diamondFlyingTo;
  [SerializeField]
  private Transform visitorFlyingTo;
  [SerializeField]
  private Transform transformFlyingDisplaysSpawnContainer;
  [SerializeField]
  private Transform transformInfoDisplayContainer;
  /// <summary>
  /// Holds every display made by CreateDisplay until DestroyDisplay removes it; flying icons are
  /// not added here.
  /// </summary>
  private List<UIObjectInfoDisplay> objectInfoDisplays = new List<UIObjectInfoDisplay>();
  /// <summary>
  /// Mirrors the last value given to SetDisplaysActive; CreateDisplay reads it so new displays
  /// match the current shown or hidden state.
  /// </summary>
  public bool DisplaysActive = true;
  [SerializeField]
  public AudioClip ExclamationPinSound;
  /// <summary>
  /// Time of the last on-screen task-finished display, shared by all calls to throttle the
  /// exclamation sound.
  /// </summary>
  private static float _lastBoingSoundTime;

  /// <summary>
  /// Set only by DeactivateAllDisplays and ActivateAllDisplays. CreateDisplay also checks it, so
  /// after DeactivateAllDisplays new displays stay hidden even if SetDisplaysActive(true) is called
  /// directly, until ActivateAllDisplays clears it.
  /// </summary>
  public static bool AllHidden { get; set; }

  public static GameObject Container => ObjectInfoDisplayManager.instance.transformInfoDisplayContainer.gameObject;

  /// <summary>
  /// Returns the manager's live list itself, so callers see later additions and removals and can
  /// change it directly.
  /// </summary>
  public static List<UIObjectInfoDisplay> ObjectInfoDisplays => ObjectInfoDisplayManager.instance.objectInfoDisplays;

  public static Transform DiamondFlyingTo => ObjectInfoDisplayManager.instance.diamondFlyingTo;

  public static UIObjectInfoDisplay CreateProductionFinishedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.productionFinishedDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateCharacterNeedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.characterNeedDisplay, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateDecorationFinishedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.decorationFinishedDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateTaskFinishedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    Vector3 screenPoint = CameraController.TheCamera.WorldToScreenPoint(transformObject.position);
    // The display is created whether the object is visible or not; this viewport test on the main
    // camera only decides whether the sound may play.
    if ((double) screenPoint.x > 0.0 && (double) screenPoint.x < (double) CameraController.TheCamera.pixelWidth && ((double) screenPoint.y > 0.0 && (double) screenPoint.y < (double) CameraController.TheCamera.pixelHeight))
    {
      if (!GameManager.IsInLoadingScreen)
      {
        // The timestamp below is refreshed on every on-screen call, even when no sound plays, so a
        // steady stream of calls less than 2 seconds apart stays silent. For example, calls at
        // 10.0, 11.5 and 13.0 only play at 10.0, because 13.0 is not greater than 11.5 + 2. Since
        // the field starts at 0, no sound plays while Time.time is 2 or less.
        if ((double) Time.time > (double) ObjectInfoDisplayManager._lastBoingSoundTime + 2.0)
          AudioManager.PlaySound(ObjectInfoDisplayManager.instance.ExclamationPinSound, 1f, 1f);
        ObjectInfoDisplayManager._lastBoingSoundTime = Time.time;
      }
      return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.taskFinishedDisplayPrefab, transformObject, prio);
    }
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.taskFinishedDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateTaskFinishedDisplay2(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.taskFinishedDisplayPrefab2, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateHappinessBonusDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.happinessBonusDisplayPrefab, transformObject, prio);
  }

  public static UIVisitorInfoDisplay CreateVisitorItemDisplay(
    Transform transformObject,
    int prio = 0)
  {
    // The cast throws InvalidCastException if the instance built from visitorItemDisplayPrefab is
    // not a UIVisitorInfoDisplay.
    return (UIVisitorInfoDisplay) ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.visitorItemDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateConfettiVisitorDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.confettiVisitorDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateTreeFinishedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.treeFinishedDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateObstacleFinishedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.obstacleFinishedDisplayPrefab, transformObject, prio);
  }

  public static UICharacterNeedDisplay CreateCharacterNeedDisplayForPremium(
    Transform transform,
    int prio = 0)
  {
    // As with the visitor display, the cast requires the premium need prefab to produce a
    // UICharacterNeedDisplay.
    return (UICharacterNeedDisplay) ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.charNeedForPremDisplayPrefab, transform, prio);
  }

  public static UIObjectInfoDisplay CreateGetMoneyDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.getMoneyDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateSleepDisplay(
    Transform transformObject,
    int prio = 0)
  {
    // Passes true so the display anchors to the object itself, even if the object has a
    // "PINTransform" child.
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.sleepDisplayPrefab, transformObject, prio, true);
  }

  public static UIObjectInfoDisplay CreateCharNeedDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.charNeedDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateTimeDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.timeDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateBuildingTimeDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.buildingTimeDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateCooldownDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.cooldownDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateWorkingDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.workingDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateTimerDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.timerDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateClickShowDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.clickShowPin, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateCharacterTrainingDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.animalTrainingDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateCharacterCooldownDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.animalCooldownDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateConstructionDisplay(
    Transform transformObject,
    int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.constructionDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateNameDisplay(Transform transformObject, int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.nameDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateCanTrainDisplay(Transform transformObject, int prio = 0)
  {
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.CanTrainDisplayPrefab, transformObject, prio);
  }

  public static UIObjectInfoDisplay CreateDolphinShowReadyDisplay(
    Transform transformObject,
    int prio = 0)
  {
    // Like the sleep display, this skips the "PINTransform" lookup and attaches to the given
    // transform directly.
    return ObjectInfoDisplayManager.instance.CreateDisplay(ObjectInfoDisplayManager.instance.DolphinShowReadyDisplay, transformObject, prio, true);
  }

  public static void CreateFlyingConfetti(
    int amount,
    Transform flyToTransform,
    Vector2 spriteSize,
    Transform fromTransform = null)
  {
    // With 9 or more pieces the amount is split evenly across three shapes, and the trapezium call
    // takes the remainder. For example, 10 gives 3, 3 and 4. Each call is then capped again by
    // CreateFlyingDisplay, so 300 gives three calls of 100, each halved to 50. Every call routes
    // to the confetti fountain target through FlyingDisplayType.Confetti.
    if (amount >= 9)
    {
      int perShape = amount / 3;
      int remainder = amount % 3;
      ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform ?? GameManager.CameraFrontObject, perShape, "particle_circle", ObjectInfoDisplayManager.FlyingDisplayType.Confetti, spriteSize);
      ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform ?? GameManager.CameraFrontObject, perShape, "particle_star", ObjectInfoDisplayManager.FlyingDisplayType.Confetti, spriteSize);
      ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform ?? GameManager.CameraFrontObject, perShape + remainder, "particle_trapezium", ObjectInfoDisplayManager.FlyingDisplayType.Confetti, spriteSize);
    }
    else
    {
      // Below 9, each piece gets an independent random shape and its own one-piece call. Zero or a
      // negative amount spawns nothing.
      for (int index = 0; index < amount; ++index)
      {
        int shape = UnityEngine.Random.Range(0, 3);
        string iconName = shape == 0 ? "particle_circle" : (shape == 1 ? "particle_star" : "particle_trapezium");
        ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform ?? GameManager.CameraFrontObject, 1, iconName, ObjectInfoDisplayManager.FlyingDisplayType.Confetti, spriteSize);
      }
    }
  }

  public static void CreateFlyingDisplay(
    Transform transformObjectStart,
    int amount,
    string iconName,
    Transform flyToTransform,
    Vector2 spriteSize,
    float initialDelay = 0.0f,
    bool fromTransformIsUIElement = false,
    EventDelegate afterEventDelegate = null)
  {
    // Caps the icon count. Over 120 becomes 60, 51 to 120 is halved with integer division (100
    // gives 50, 51 gives 25), and 26 to 50 becomes 25. The result never exceeds 60.
    if (amount > 120)
      amount = 60;
    else if (amount > 50)
      amount /= 2;
    else if (amount > 25)
      amount = 25;
    float baseDelay = initialDelay;
    for (int index = 0; index < amount; ++index)
    {
      // The UI-element flag goes both to the factory and onto the display, so placement code that
      // reads either source sees the same value.
      UIObjectInfoDisplay infoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(ObjectInfoDisplayManager.instance.flyingDisplayPrefab, transformObjectStart, fromTransformIsUIElement);
      infoDisplay.transform.parent = ObjectInfoDisplayManager.instance.transformFlyingDisplaysSpawnContainer;
      infoDisplay.FromTransformIsUIElement = fromTransformIsUIElement;
      infoDisplay.ChangeSprite(iconName);
      infoDisplay.InfoDisplaySprite.width = (int) spriteSize.x;
      infoDisplay.InfoDisplaySprite.height = (int) spriteSize.y;
      // Every flying icon gets the same fixed sprite size and a depth of -20.
      infoDisplay.InfoDisplaySprite.depth = -20;
      TweenTransform component = infoDisplay.GetComponent<TweenTransform>();
      component.to = flyToTransform;
      // Each icon gets a random offset with x and z in [-1.5, 1.5] and y in [-0.5, 1.0]. Its start
      // is staggered by up to 0.5 seconds after baseDelay, so icons spread out instead of moving
      // as one.
      infoDisplay.SetMoveAction(new Vector3(-1.5f + UnityEngine.Random.value * 3f, -0.5f + UnityEngine.Random.value * 1.5f, -1.5f + UnityEngine.Random.value * 3f), baseDelay + UnityEngine.Random.value * 0.5f);
      // The same delegate is added to every icon's tween, so it runs once per icon that finishes.
      // For example, five icons run it five times.
      if (afterEventDelegate != null)
        component.AddOnFinished(afterEventDelegate);
    }
  }

  public static void CreateFlyingDisplay(
    Transform transformObjectStart,
    int amount,
    string iconName,
    ObjectInfoDisplayManager.FlyingDisplayType flyingDisplayType,
    Vector2 spriteSize,
    UIObjectInfoDisplay emptyDisplay = null,
    Building goToBuilding = null)
  {
    if (amount > 120)
      amount = 60;
    else if (amount > 50)
      amount /= 2;
    else if (amount > 25)
      amount = 25;
    // This is also the fallback target. A FlyingDisplayType.Other call without a usable
    // emptyDisplay flies toward the experience target.
    Transform target = ObjectInfoDisplayManager.instance.expFlyingTo;
    float baseDelay = 0.0f;
    // Each type picks a target and a base delay. Exp starts at 0.1 s, Money at 0.4 s, Diamonds at
    // 1 s, Confetti at 0.5 s, and the rest at 0.7 s. The Silo, Shelter and confetti fountain
    // targets are read through their static instances when this runs.
    switch (flyingDisplayType)
    {
      case ObjectInfoDisplayManager.FlyingDisplayType.Exp:
        target = ObjectInfoDisplayManager.instance.expFlyingTo;
        baseDelay = 0.1f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.Money:
        target = ObjectInfoDisplayManager.instance.moneyFlyingTo;
        baseDelay = 0.4f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.Diamonds:
        target = ObjectInfoDisplayManager.instance.diamondFlyingTo;
        baseDelay = 1f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct:
        target = BuildingStorage.Silo.InterfacePositionInfoDisplay.transform;
        baseDelay = 0.7f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.ShelterProduct:
        target = BuildingStorage.Shelter.InterfacePositionInfoDisplay.transform;
        baseDelay = 0.7f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.Visitor:
        target = ObjectInfoDisplayManager.instance.visitorFlyingTo;
        baseDelay = 0.7f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.Confetti:
        target = BuildingConfettiFountain.Instance.InterfacePositionInfoDisplay.transform;
        baseDelay = 0.5f;
        break;
      case ObjectInfoDisplayManager.FlyingDisplayType.Other:
        // Uses Unity's object truth test, so a destroyed emptyDisplay counts as absent just like
        // null.
        if (emptyDisplay)
          target = emptyDisplay.transform;
        baseDelay = 0.7f;
        break;
      default:
        // Reached only for integer values cast to the enum that are not among its eight named
        // members.
        throw new ArgumentOutOfRangeException(nameof (flyingDisplayType), (object) flyingDisplayType, (string) null);
    }
    for (int index = 0; index < amount; ++index)
    {
      UIObjectInfoDisplay infoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(ObjectInfoDisplayManager.instance.flyingDisplayPrefab, transformObjectStart);
      infoDisplay.transform.parent = ObjectInfoDisplayManager.instance.transformFlyingDisplaysSpawnContainer;
      infoDisplay.ChangeSprite(iconName);
      infoDisplay.InfoDisplaySprite.width = (int) spriteSize.x;
      infoDisplay.InfoDisplaySprite.height = (int) spriteSize.y;
      infoDisplay.InfoDisplaySprite.depth = -20;
      TweenTransform component = infoDisplay.GetComponent<TweenTransform>();
      component.to = target;
      infoDisplay.SetMoveAction(new Vector3(-1.5f + UnityEngine.Random.value * 3f, -0.5f + UnityEngine.Random.value * 1.5f, -1.5f + UnityEngine.Random.value * 3f), baseDelay + UnityEngine.Random.value * 0.5f);
      // Storage, Other and Confetti icons add a "PlayTween" callback by method name on the
      // receiving object when their tween ends. Exp, Money, Diamonds and Visitor add none.
      if (flyingDisplayType == ObjectInfoDisplayManager.FlyingDisplayType.ShelterProduct)
        component.AddOnFinished(new EventDelegate((MonoBehaviour) BuildingStorage.Shelter, "PlayTween"));
      else if (flyingDisplayType == ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct)
        component.AddOnFinished(new EventDelegate((MonoBehaviour) BuildingStorage.Silo, "PlayTween"));
      else if (flyingDisplayType == ObjectInfoDisplayManager.FlyingDisplayType.Other)
        component.AddOnFinished(new EventDelegate((MonoBehaviour) goToBuilding, "PlayTween"));
      else if (flyingDisplayType == ObjectInfoDisplayManager.FlyingDisplayType.Confetti)
      {
        int colorIndex = UnityEngine.Random.Range(0, 3);
        // Each confetti piece independently gets one of three fixed hex colours.
        infoDisplay.InfoDisplaySprite.color = colorIndex == 0 ? ColorConverter.HexToColor("#d61751") : (colorIndex == 1 ? ColorConverter.HexToColor("#14e1ee") : ColorConverter.HexToColor("#f6c43a"));
        component.AddOnFinished(new EventDelegate((MonoBehaviour) BuildingConfettiFountain.Instance, "PlayTween"));
      }
    }
  }

  public static void DestroyDisplay(UIObjectInfoDisplay display)
  {
    // Removing the display from the list before destroying it keeps the bulk activate and update
    // passes from touching a destroyed object.
    ObjectInfoDisplayManager.instance.objectInfoDisplays.Remove(display);
    display.Destroy();
  }

  public static void DeactivateAllDisplays()
  {
    ObjectInfoDisplayManager.AllHidden = true;
    ObjectInfoDisplayManager.instance.SetDisplaysActive(false);
  }

  public static void ActivateAllDisplays()
  {
    ObjectInfoDisplayManager.AllHidden = false;
    ObjectInfoDisplayManager.instance.SetDisplaysActive(true);
  }

  public static void UpdateAllDisplays()
  {
    // Calls PlaceInfoDisplay once on each tracked display; flying icons are not repositioned by
    // this.
    ObjectInfoDisplayManager.instance.objectInfoDisplays.ForEach((Action<UIObjectInfoDisplay>) (obj => obj.PlaceInfoDisplay()));
  }

  public void SetDisplaysActive(bool active)
  {
    this.DisplaysActive = active;
    // A display flagged TotallyDisabled stays inactive even when activating. Unlike CreateDisplay,
    // this does not check AllHidden.
    this.objectInfoDisplays.ForEach((Action<UIObjectInfoDisplay>) (obj => obj.gameObject.SetActive(active && !obj.TotallyDisabled)));
  }

  private void Awake()
  {
    ObjectInfoDisplayManager.instance = this;
    // Caches the UI camera's transform in a static field; this needs UICamera.mainCamera to exist
    // when this Awake runs.
    ObjectInfoDisplayManager.UIcameraTransform = UICamera.mainCamera.transform;
  }

  private UIObjectInfoDisplay CreateDisplay(
    UIObjectInfoDisplay display,
    Transform transformObject,
    int prio,
    bool ignorePINTransform = false)
  {
    UIObjectInfoDisplay uiObjectInfoDisplay;
    // When allowed, a child named "PINTransform" becomes the anchor. The display is pivoted at its
    // bottom edge so it sits above that point, and it is marked as nailed to the object. Otherwise
    // the object's own transform is used.
    if (!ignorePINTransform && transformObject.Find("PINTransform") != null)
    {
      uiObjectInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(display, transformObject.Find("PINTransform"), prio: prio);
      uiObjectInfoDisplay.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Bottom;
      uiObjectInfoDisplay.NailToTransformObject = true;
    }
    else
      uiObjectInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(display, transformObject, prio: prio);
    // New displays start hidden if global display is off, the display is TotallyDisabled, or
    // AllHidden is set. All three must allow it for the display to show.
    uiObjectInfoDisplay.gameObject.SetActive(this.DisplaysActive && !uiObjectInfoDisplay.TotallyDisabled && !ObjectInfoDisplayManager.AllHidden);
    // Parenting happens after creation, so every pinned display ends up under the shared
    // container, whichever anchor was chosen.
    uiObjectInfoDisplay.transform.parent = this.transformInfoDisplayContainer;
    this.objectInfoDisplays.Add(uiObjectInfoDisplay);
    return uiObjectInfoDisplay;
  }

  /// <summary>
  /// Selects the target and timing for CreateFlyingDisplay. Other relies on the emptyDisplay and
  /// goToBuilding arguments, while the rest use fixed targets.
  /// </summary>
  public enum FlyingDisplayType
  {
    Exp,
    Money,
    Diamonds,
    SiloProduct,
    ShelterProduct,
    Visitor,
    Confetti,
    Other,
  }
}
