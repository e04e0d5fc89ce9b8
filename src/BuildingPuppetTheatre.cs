using UnityEngine;

/// <summary>
/// Script for puppet theatre decoration
/// </summary>
public class BuildingPuppetTheatre : BuildingDecoration {
    /// <summary>
    /// Called when building is about to be initialized by game
    /// </summary>
    protected override void Awake() {
        base.Awake();
    }

    /// <summary>
    /// Called when user clicks on this building
    /// </summary>
    /// <param name="overPin">Set true if this action came from pin</param>
    public override void ClickAction(bool overPin) {
        if (overPin) {
            // Only clicks that come from the pin start the show animation; the base click handling
            // runs in both cases.
            GetComponent<Animator>().SetTrigger("StartShow");
        }

        base.ClickAction(overPin);
    }
}
