using UnityEngine;

/// <summary>
/// Script for easter bunny decoration
/// </summary>
public class BuildingEasterBunny : BuildingDecoration {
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
            // Only clicks that come from the pin start the juggling; the base click handling runs
            // in both cases.
            GetComponent<Animator>().SetTrigger("StartJuggling");
        }

        base.ClickAction(overPin);
    }
}
