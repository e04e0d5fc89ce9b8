using System;
using UnityEngine;
using Assets.Scripts.Objects.Zirkus.Buildings;
using System.Collections.Generic;

/// <summary>
/// Dolphin show building script
/// </summary>
public class BuildingDolphinShow : Building {
    /// <summary>
    /// Enumeration to describe status for building
    /// </summary>
    public enum BuildingStatus {
        /// <summary>
        /// Teaser not finished
        /// </summary>
        Teaser,
        /// <summary>
        /// Building not finished
        /// </summary>
        Unfinished,
        /// <summary>
        /// Building finished
        /// </summary>
        Finished
    }

    /// <summary>Reference to static singleton instance</summary>
    public static BuildingDolphinShow Instance;

    /// <summary>Reference to finished dolphin pond parts</summary>
    public GameObject[] FinishedParts;
    /// <summary>Reference to unfinished dolphin pond parts</summary>
    public GameObject[] UnFinishedParts;
    /// <summary>Reference to teaser dolphin pond parts</summary>
    public GameObject[] TeaserParts;
    /// <summary>Reference to teaser script</summary>
    private DolphinTeaser _teaser;
    /// <summary>Reference to position info display prefab</summary>
    [SerializeField]
    private UIObjectInfoDisplay interfacePositionInfoDisplayPrefab;
    /// <summary>
    /// Display for UI button at dolphin pond position
    /// </summary>
    public UIObjectInfoDisplay InterfacePositionInfoDisplay { get; private set; }
    /// <summary>Display timer for display to start show</summary>
    private UIObjectInfoDisplay _timeDisplay;
    /// <summary>Display timer for display to get next jackpot</summary>
    private UIObjectInfoDisplay _readyDisplay;
    /// <summary>Reference to transform to put pins on top</summary>
    [SerializeField]
    private Transform _pinTransform;
    /// <summary>Reference to particle system for ready pin sparkle</summary>
    [SerializeField]
    private ParticleSystem _sparkleParticleSystem;

    /// <summary>
    /// Reference to current actual dolphin pond display
    /// </summary>
    public override UIObjectInfoDisplay ActualDisplay {
        get {
            // The first non-null pin in this order wins, so a finished pin hides any timer or
            // ready pin behind it.
            return finishedDisplay != null ? finishedDisplay
                : ConstructionDisplay != null ? ConstructionDisplay
                : EndConstructionDisplay != null ? EndConstructionDisplay
                : _timeDisplay != null ? _timeDisplay
                : _readyDisplay;
        }
    }

    /// <summary>Waypoints before visitor enters pond</summary>
    [SerializeField]
    public List<Transform> visitorWayPoints = new List<Transform>();

    /// <summary>
    /// Called when building is about to be initialized by game
    /// </summary>
    protected override void Awake() {
        base.Awake();
        Instance = this;

        // Every pond starts as a teaser until the status is changed.
        SetBuildingRenovated(BuildingStatus.Teaser);
        _sparkleParticleSystem.Stop();
    }

    /// <summary>
    /// Set visual status of dolphin pond
    /// </summary>
    /// <param name="status"></param>
    public void SetBuildingRenovated(BuildingStatus status) {
        foreach (GameObject finishedPart in FinishedParts) {
            finishedPart.SetActive(status == BuildingStatus.Finished);
        }

        foreach (GameObject unfinishedPart in UnFinishedParts) {
            // Unfinished parts are detached from the pond, so moving or disabling the pond does
            // not affect them.
            unfinishedPart.transform.parent = null;
            // Unfinished parts also stay visible when the pond is finished, so finished parts are
            // drawn on top of them.
            unfinishedPart.SetActive(status == BuildingStatus.Unfinished || status == BuildingStatus.Finished);
        }

        foreach (GameObject teaserPart in TeaserParts) {
            teaserPart.SetActive(status == BuildingStatus.Teaser);
        }
    }

    /// <summary>
    /// Called first frame
    /// </summary>
    private void Start() {
        InterfacePositionInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(interfacePositionInfoDisplayPrefab,
            transform, false, new Vector2(), 0);
    }

    /// <summary>
    /// Initializes building with data
    /// </summary>
    /// <param name="data">Building data</param>
    /// <param name="teaser">Teaser script</param>
    public void Initialize(BuildingManager.BuildingData data, DolphinTeaser teaser) {
        // The teaser must be set before base.Initialize, because SetupConstructionZone places the
        // construction pin on the teaser.
        _teaser = teaser;
        base.Initialize(data);
    }

    /// <summary>
    /// Setups construction zone
    /// </summary>
    protected override void SetupConstructionZone() {
        BuildingManager.AddConstruction(this);
        // IsEnabled and UnderConstruction must both be true, or EndConstruction returns without
        // doing anything.
        IsEnabled = UnderConstruction = true;

        ConstructionDisplay = ObjectInfoDisplayManager.CreateConstructionDisplay(_teaser.transform);
        ConstructionDisplay.ChangeTimer((int)data.ConstructionTime, new EventDelegate(ConstructionTimerEnded));
        ConstructionDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1, false);
        ConstructionDisplay.ChangeButtonEvent(new EventDelegate(Action));

        ConstructionTimerExpired = false;
        UpdatePins();
    }

    /// <summary>
    /// Ends construction of building
    /// </summary>
    public override void EndConstruction() {
        // This guard keeps construction from being finished twice, e.g. by the timer and by a
        // click.
        if (!IsEnabled || !UnderConstruction) {
            return;
        }

        // UnderConstruction is cleared before the renovation starts, so a second call returns at
        // the guard.
        UnderConstruction = false;

        DolphinShowManager.Instance.StartCoroutine(DolphinShowManager.Instance.FinishRenovation(0));

        FinishConstruction();
    }

    /// <summary>
    /// Plays the construction finished effects and removes the end construction display
    /// </summary>
    public void FinishConstruction() {
        Instantiate(BuildingManager.instance.NewBuildingParticleSystem, transform.position + new Vector3(0, 0, 3.55f), Quaternion.identity);

        if (EndConstructionTween != null) {
            EndConstructionTween.enabled = true;
            var buildinGameObject = GetBuildinGameObject();
            // Only the tween's y values are kept; x and z follow the current position, so the
            // building rises in place.
            EndConstructionTween.from = new Vector3(buildinGameObject.transform.localPosition.x,
                EndConstructionTween.from.y, buildinGameObject.transform.localPosition.z);
            EndConstructionTween.to = new Vector3(buildinGameObject.transform.localPosition.x,
                EndConstructionTween.to.y, buildinGameObject.transform.localPosition.z);
            buildinGameObject.transform.localPosition = EndConstructionTween.from;
        }

        if (EndConstructTweenScale != null) {
            EndConstructTweenScale.enabled = true;
        }

        if (EndConstructionDisplay != null) {
            ObjectInfoDisplayManager.DestroyDisplay(EndConstructionDisplay);
        }
    }

    /// <summary>
    /// Called when user clicks on this building
    /// </summary>
    public override void Action() {
        ClickAction(true);
    }

    /// <summary>
    /// Defines click action of building (build-/game-mode)
    /// </summary>
    /// <param name="overPin">Set true if this action came from pin</param>
    public override void ClickAction(bool overPin) {
        if (UnderConstruction) {
            if (data == null) {
                return;
            }

            // When the construction time is over, a click finishes construction; otherwise it
            // offers to skip the renovation.
            if (Time.realtimeSinceStartup >= data.ConstructionStartTime + data.ConstructionTime) {
                this.EndConstruction();
            }
            else {
                DolphinShowManager.Instance.ShowSkipRenovation();
            }

            return;
        }

        GameManager.SelectedBuilding = this;
        DolphinShowManager.Instance.OnClickBuilding();
    }

    /// <summary>
    /// Set timer for ready/finished pin
    /// </summary>
    /// <param name="timeout">Timeout</param>
    public void SetActionTimer(double timeout) {
        // A timeout of zero or less leaves any existing timer pin in place.
        if (timeout <= 0) {
            return;
        }

        // The old timer pin is destroyed first, so only one timer pin exists at a time.
        if (_timeDisplay != null) {
            ObjectInfoDisplayManager.DestroyDisplay(_timeDisplay);
        }

        _timeDisplay = ObjectInfoDisplayManager.CreateWorkingDisplay(_pinTransform);
        // The timeout is truncated to whole seconds, e.g. 12.9 becomes 12.
        _timeDisplay.ChangeTimer((int)timeout, null);
        _timeDisplay.SetMoveAction(new Vector3(0, 0.5f, 0), 1, false);
        _timeDisplay.ChangeButtonEvent(new EventDelegate(Action));
        UpdatePins();
    }

    /// <summary>
    /// Set timer for ready pin
    /// </summary>
    /// <param name="timeout">Timeout</param>
    public void SetCooldonwTimer(double timeout) {
        if (timeout <= 0) {
            return;
        }

        if (_timeDisplay != null) {
            ObjectInfoDisplayManager.DestroyDisplay(_timeDisplay);
        }

        // This uses the same field as the action timer, so a cooldown timer replaces an action
        // timer and the other way round.
        _timeDisplay = ObjectInfoDisplayManager.CreateCooldownDisplay(_pinTransform);
        _timeDisplay.ChangeTimer((int)timeout, null);
        _timeDisplay.SetMoveAction(new Vector3(0, 0.5f, 0), 1, false);
        _timeDisplay.ChangeButtonEvent(new EventDelegate(Action));
        UpdatePins();
    }

    /// <summary>
    /// Hide timer pin
    /// </summary>
    public void HideTimer() {
        if (_timeDisplay == null) {
            return;
        }

        ObjectInfoDisplayManager.DestroyDisplay(_timeDisplay);
    }

    /// <summary>
    /// Set ready pin active
    /// </summary>
    public void ShowReadyPin() {
        if (_readyDisplay != null) {
            return;
        }

        _readyDisplay = ObjectInfoDisplayManager.CreateDolphinShowReadyDisplay(_pinTransform);
        _readyDisplay.SetMoveAction(new Vector3(0, 1f, 0), 1, false);
        _readyDisplay.ChangeButtonEvent(new EventDelegate(Action));
    }

    /// <summary>
    /// Set ready pin inactive
    /// </summary>
    public void HideReadyPin() {
        if (_readyDisplay == null) {
            return;
        }

        ObjectInfoDisplayManager.DestroyDisplay(_readyDisplay);
    }

    /// <summary>
    /// Set finished pin active
    /// </summary>
    public void ShowFinishedPin() {
        // The ready and timer pins are removed before the check, even when a finished pin already
        // exists.
        HideReadyPin();
        HideTimer();

        if (finishedDisplay != null) {
            return;
        }

        finishedDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(_pinTransform);
        finishedDisplay.SetMoveAction(new Vector3(0, 1f, 0), 1, false);
        // A click on the finished pin starts the show directly instead of running the building's
        // Action.
        finishedDisplay.ChangeButtonEvent(new EventDelegate(DolphinShowManager.Instance.StartShow));
        _sparkleParticleSystem.Play();
    }

    /// <summary>
    /// Set finished pin inactive
    /// </summary>
    public void HideFinishedPin() {
        if (finishedDisplay == null) {
            return;
        }

        ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
        _sparkleParticleSystem.Stop();
    }
}
