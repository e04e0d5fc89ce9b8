/*
 * Decoration that fires its Animator's Action trigger on a pin click before running the base
 * decoration click.
 */
using UnityEngine;

public class BuildingBlossomTree : BuildingDecoration {

    protected override void Awake() {
		base.Awake();
	}

	public override void ClickAction (bool overPin) {
		if (overPin) {
			this.GetComponent<Animator> ().SetTrigger ("Action");
		}
		base.ClickAction (overPin);
	}

}
