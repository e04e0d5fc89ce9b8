using System.Collections.Generic;
using Characters.Artists;
using UnityEngine;

/// <summary>
/// Trailer building script
/// </summary>
public class BuildingTrailer : BuildingMoveable {
    /// <summary>
    /// the artist type
    /// </summary>
    public int ArtistId;

    /// <summary>
    /// the artist view id
    /// </summary>
    public int ArtistViewId { get; set; }

    /// <summary>Reference to all trailer waypoints</summary>
    public List<Transform> Waypoints = new List<Transform>();

    /// <summary>
    /// Called on game start
    /// </summary>
    public override void LateStart() {
        // load dummy artist when visiting a friend
        if (GameManager.ActualVisitedFriendID != null) {
            ArtistManager.InstantiateDummy(this);
        }

        // load artist
        if (ArtistViewId != 0) {
            // A nonzero view id moves the artist back to its trailer, as when a move is cancelled.
            ArtistManager.OnBuildingMoveCancel(ArtistViewId, this);
        }
    }

    /// <summary>
    /// Called when user selects a moveable
    /// </summary>
    public override void Select() {
        base.Select();

        // make artist walk
        if (ArtistId != 0) {
            // This check uses ArtistId, while the call passes ArtistViewId.
            ArtistManager.OnBuildingMove(ArtistViewId, this);
        }
    }

    /// <summary>
    /// Called when user canceles selecting the moveable
    /// </summary>
    public override void Cancel() {
        base.Cancel();
        // The artist is always sent back to the trailer, whatever its ids are.
        ArtistManager.OnBuildingMoveCancel(ArtistViewId, this);
    }

    /// <summary>
    /// Called when user clicks on this building
    /// </summary>
    /// <param name="overpin">Set true if this action came from pin</param>
    public override void ClickAction(bool overpin) {
        base.ClickAction(overpin);
        // show trailer view
        ShowView();
    }

    /// <summary>
    /// Shows trailer view
    /// </summary>
    private void ShowView() {
        if (!IsEnabled || GameManager.ActualGameState == GameManager.GameState.Build) {
            return;
        }
        if (!CameraController.IsInAction) {
            CameraController.StorePosition();
        }

        ArtistManager.OpenDialog(ArtistViewId);
    }
}
