using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Confetti fountain building script
/// </summary>
[RequireComponent(typeof(Animator))]
public class BuildingConfettiFountain : Building {
    /// <summary>
    /// Delegate for an action that is run when collection treasures is finished
    /// </summary>
    /// <param name="parameter">Parameters</param>
    public delegate void FinishAction(params object[] parameter);

    /// <summary>Reference to static singleton instance</summary>
    public static BuildingConfettiFountain Instance;
    /// <summary>Reference to circus camera</summary>
    public GameObject FountainCamera;
    /// <summary>Reference to various particle systems</summary>
    public ParticleSystem[] DribbleConfettiParticleSystems;
    /// <summary>Reference to collect particle system</summary>
    public ParticleSystem CollectParticleSystem;

    [SerializeField]
    [Range(0f, 1f)]
    private float _fillState;

    /// <summary>
    /// Current fill state (0-1)
    /// </summary>
    public float FillState {
        get { return _fillState; }
        set {
            // The value is clamped to the range 0 to 1, e.g. 1.3 becomes 1 and -0.2 becomes 0;
            // every assignment refreshes the visuals through Validate.
            _fillState = value > 1f ? 1f : value < 0f ? 0f : value;
            Validate();
        }
    }

    [SerializeField]
    private UIObjectInfoDisplay _interfacePositionInfoDisplayPrefab;

    /// <summary>
    /// Display for UI button at fountain position
    /// </summary>
    public UIObjectInfoDisplay InterfacePositionInfoDisplay;

    /// <summary>
    /// Range only limits the inspector slider; the Level setter clamps the value to 0 or 1 because
    /// Validate indexes two-element arrays with Level and 1 - Level.
    /// </summary>
    [SerializeField]
    [Range(0f, 1f)]
    private int _level;

    /// <summary>
    /// Levels of fountain (0 or 1)
    /// </summary>
    public int Level {
        get { return _level; }
        set {
            _level = value < 0 ? 0 : (value > 1 ? 1 : value);
            Validate();
        }
    }

    /// <summary>Reference to fountain building transforms</summary>
    public Transform[] BuildingLevels;
    /// <summary>Reference to fountain confetti transforms</summary>
    public Transform[] BuildingLevelConfetti;
    /// <summary>Reference to parent of confetti levels</summary>
    public Transform ConfettiLevelsParent;

    /// <summary>Reference to finish action</summary>
    private FinishAction _finishAction;
    /// <summary>Reference to finish action parameters</summary>
    private object[] _finishParameter;

    /// <summary>Reference to attached animator</summary>
    private Animator _animator;

    /// <summary>
    /// Called when building is about to be initialized by game
    /// </summary>
    protected override void Awake() {
        base.Awake();
        Instance = this;
        // The fountain camera starts inactive.
        FountainCamera.SetActive(false);

        // The animator must be fetched before FillState is set, since the setter calls Validate.
        _animator = GetComponent<Animator>();

        FillState = 0f;
    }

    /// <summary>
    /// Called first frame
    /// </summary>
    private void Start() {
        InterfacePositionInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(_interfacePositionInfoDisplayPrefab,
            transform, false, new Vector2(), 0);
    }

    /// <summary>
    /// Initialize fountain with data
    /// </summary>
    /// <param name="data">Data</param>
    public void Initialize(JsonWorkaround.JsonObject data) {
    }

    /// <summary>
    /// Validate new level/state
    /// </summary>
    private void Validate() {
        // The setter can run before Awake, for example from the inspector, so the animator is
        // fetched lazily.
        if (_animator == null) {
            _animator = GetComponent<Animator>();
        }

        // While the final animation plays, state changes do not touch particles, levels or the
        // pin.
        if (_animator.GetBool("PlayFinalAnimation")) {
            return;
        }

        foreach (ParticleSystem particleSystem in DribbleConfettiParticleSystems) {
            ParticleSystem.EmissionModule module = particleSystem.emission;
            // Full fountains emit 18 to 20 particles; otherwise the rate is 2 to 4 scaled by
            // fillState squared, e.g. 0.5 gives a quarter of that, and 0 gives none.
            module.rate = new ParticleSystem.MinMaxCurve {
                constantMax = FillState >= 1f ? UnityEngine.Random.Range(18, 21) : UnityEngine.Random.Range(2, 5) * Mathf.Pow(_fillState, 2f)
            };
        }

        // The confetti rises linearly from a height of 0.002 when empty to 0.069 when full.
        ConfettiLevelsParent.localPosition = new Vector3(ConfettiLevelsParent.localPosition.x,
            0.002f + 0.067f * _fillState, ConfettiLevelsParent.localPosition.z);

        // BuildingLevels and BuildingLevelConfetti must each hold exactly two entries; Level 0 or
        // 1 shows one entry and hides the other.
        BuildingLevels[Level].gameObject.SetActive(true);
        BuildingLevels[1 - Level].gameObject.SetActive(false);

        BuildingLevelConfetti[Level].gameObject.SetActive(true);
        BuildingLevelConfetti[1 - Level].gameObject.SetActive(false);

        // The finished pin and the collect particles are shown only when the fountain is full.
        SetFinishedDisplay(_fillState >= 1f);

        CollectParticleSystem.gameObject.SetActive(_fillState >= 1f);
    }

    /// <summary>
    /// Initialize treasure collect animation
    /// </summary>
    /// <param name="action">Finish action</param>
    /// <param name="parameter">Finish action parameter</param>
    public void PlayCollectTreasureAnimation(FinishAction action = null, params object[] parameter) {
        _finishAction = action;
        _finishParameter = parameter;

        // The final animation starts half a second later; the method is found by name, so renaming
        // SetPlayFinalAnimation breaks this call.
        Invoke("SetPlayFinalAnimation", 0.5f);
    }

    /// <summary>
    /// Plays final animation with delay
    /// </summary>
    private void SetPlayFinalAnimation() {
        // Emptying the fountain before the flag is set lets Validate reset the visuals once before
        // it starts being skipped.
        FillState = 0f;
        _animator.SetBool("PlayFinalAnimation", true);
    }

    /// <summary>
    /// Called when end of final animation is triggered
    /// </summary>
    public void EndFinalAnimation() {
        // EndFinalAnimation is expected to be triggered from the animation when it ends; the fill
        // state is reset while the flag is still set, so Validate returns early.
        FillState = 0f;
        _animator.SetBool("PlayFinalAnimation", false);

        if (_finishAction != null) {
            // The callback runs once and is then cleared, so a second trigger does not repeat it.
            _finishAction(_finishParameter);
        }

        _finishAction = null;
        _finishParameter = null;
    }

    /// <summary>
    /// Show the display wheter parent is inactive or not
    /// </summary>
    /// <param name="setActive">Set true to activate display</param>
    protected override void SetFinishedDisplay(bool setActive) {
        if (setActive) {
            if (finishedDisplay == null) {
                finishedDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(transform);
                finishedDisplay.ChangeButtonEvent(new EventDelegate(Action));
                finishedDisplay.SetMoveAction(new Vector3(0, 2.25f, 0), 1, false);
                UpdatePins();
            }
        }
        else {
            if (finishedDisplay != null) {
                // The tween plays only when an existing pin is removed.
                PlayTween();
                ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
            }
        }
    }
}
