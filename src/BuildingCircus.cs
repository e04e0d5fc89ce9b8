using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Circus building script
/// </summary>
public class BuildingCircus : Building {
    /// <summary>Static reference to singleton instance</summary>
    public static BuildingCircus Instance;
    /// <summary>Reference to animator attached to circus</summary>
    public Animator Animator;

    [SerializeField]
    private ParticleSystem showAvailableParticle;

    [SerializeField]
    [FormerlySerializedAs("playShowParticles")]
    public ParticleSystem[] PlayShowParticles;

    /// <summary>
    /// Camera position for zooming to circus in attraction upgrade
    /// </summary>
    public Vector3 TentUpgradCameraPosition = new Vector3(-2.56f, 7.1f, -1.2f);

    /// <summary>
    /// Camera rotation for zooming to circus in attraction upgrade
    /// </summary>
    public Quaternion TentUpgradCameraRotation = new Quaternion(0f, 0f, 0f, 1f);

    /// <summary>
    /// Initializes circus display
    /// </summary>
    public void ShowPin() {
        // Pins and sparkles are not shown while visiting a friend's circus.
        if (GameManager.ActualVisitedFriendID.HasValue) {
            return;
        }

        // The display is created before the particle starts, so a click on the pin always has a
        // target.
        SetFinishedDisplay(true);
        showAvailableParticle.Play();
    }

    /// <summary>
    /// Hide circus display
    /// </summary>
    public void HidePin() {
        SetFinishedDisplay(false);
        // Stop alone leaves particles already emitted on screen; Clear removes them at once.
        this.showAvailableParticle.Stop();
        this.showAvailableParticle.Clear();
    }

    /// <summary>
    /// Initializes circus building with current level data
    /// </summary>
    /// <param name="buildingData"></param>
    public override void Initialize(BuildingManager.BuildingData buildingData) {
        IsEnabled = true;
        data = buildingData;
    }

    /// <summary>
    /// Show the display wheter parent is inactive or not
    /// </summary>
    /// <param name="setActive">Set true to activate display</param>
    protected override void SetFinishedDisplay(bool setActive) {
        // While visiting a friend, no pin is created or destroyed, so an existing pin is left as
        // it is.
        if (GameManager.ActualVisitedFriendID.HasValue) {
            return;
        }

        if (setActive) {
            // Only one finished pin exists at a time; repeated calls while it is shown do nothing.
            if (finishedDisplay == null) {
                finishedDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(transform);
                // Clicking the pin runs the same Action as clicking the building.
                finishedDisplay.ChangeButtonEvent(new EventDelegate(Action));
                finishedDisplay.SetMoveAction(new Vector3(0, 2.7f, 0), 1, false);
            }
        }
        else {
            if (finishedDisplay != null) {
                ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
            }
        }
    }

    /// <summary>
    /// Called when building is about to be initialized by game
    /// </summary>
    protected override void Awake() {
        base.Awake();
        // Emission is zeroed on Awake so confetti only shows after SpawnConfetti is called.
        StopSpawningConfetti();
        IsEnabled = true;
        Instance = this;
    }

    /// <summary>
    /// Starts particle systems on show
    /// </summary>
    public void SpawnConfetti() {
        foreach (ParticleSystem particleSystem in PlayShowParticles) {
            // A fresh seed per system and per show keeps the bursts from looking identical each
            // time.
            particleSystem.randomSeed = (uint) UnityEngine.Random.Range(1000, 1000000);
            ParticleSystem.EmissionModule module = particleSystem.emission;
            // Emission varies between 5 and 8 particles per second.
            module.rate = new ParticleSystem.MinMaxCurve(5f, 8f);
            particleSystem.Play();
        }
    }

    /// <summary>
    /// Stops particle systems
    /// </summary>
    public void StopSpawningConfetti() {
        foreach (ParticleSystem particleSystem in PlayShowParticles) {
            ParticleSystem.EmissionModule module = particleSystem.emission;
            // Only constantMax is set to zero, which stops new emission while particles already
            // alive finish their lifetime.
            module.rate = new ParticleSystem.MinMaxCurve {
                constantMax = 0f
            };
        }
    }
}
