using System.Security.Authentication.ExtendedProtection;
using Characters.Animals;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Script for building stable
/// </summary>
public class BuildingStable : BuildingMoveable {
    /// <summary>
    /// the animal type
    /// </summary>
    public int AnimalId;

    /// <summary>
    /// the animal view id
    /// </summary>
    public int AnimalViewId { get; set; }

    public float CameraMoveToBuildingSpeed;

    /// <summary>
    /// Called on game start
    /// </summary>
    public override void LateStart() {
        // When visiting a friend, a dummy animal is created for this stable.
        if (GameManager.ActualVisitedFriendID != null) {
            AnimalManager.InstantiateDummy(this);
        }
    }

    /// <summary>
    /// Show the display wheter parent is inactive or not
    /// </summary>
    /// <param name="setActive">Set true to activate display</param>
    private void SetSleepDisplay(bool setActive) {
    }

    /// <summary>
    /// Highlights animal for production, if available
    /// </summary>
    public void HighlightAnimalForProduction() {
    }

    /// <summary>
    /// Resets animal highlight
    /// </summary>
    public void ResetHighlightForProduction() {
    }

    /// <summary>
    /// Plays selected animal sound
    /// </summary>
    public void PlayAnimalSound() {
    }

    /// <summary>
    /// Called when user clicks on this building
    /// </summary>
    /// <param name="overpin">Set true if this action came from pin</param>
    public override void ClickAction(bool overpin) {
        base.ClickAction(overpin);
        // The view opens only outside the tutorial, after the base click handling has run.
        if (!InTutorial && IsEnabled) {
            ShowView();
        }
    }

    /// <summary>
    /// Shows stable view
    /// </summary>
    private void ShowView() {
        // No dialog opens in build mode, where a click is used to select the building.
        if (!IsEnabled || GameManager.ActualGameState == GameManager.GameState.Build) {
            return;
        }
        // The camera position is stored only when the camera is not moving, so a position in
        // mid-move is never saved.
        if (!CameraController.IsInAction) {
            CameraController.StorePosition();
        }

        AnimalManager.OpenDialog(AnimalViewId);
    }
}
