/*
 * A building that only enables itself, joins the Building layer and places itself from its data;
 * clicks, construction end and zone setup do nothing.
 */
using UnityEngine;

public class BuildingBlocker : Building {

    public override void Initialize (BuildingManager.BuildingData buildingData) {
		IsEnabled = true;

		gameObject.layer = LayerMask.NameToLayer ("Building");

		data = buildingData;
		UpdatePositionIngame ();
	}

	public override void ClickAction (bool overPin) {
	}

	public override void EndConstruction () {
	}

	protected override void SetupConstructionZone () {
	}
}
