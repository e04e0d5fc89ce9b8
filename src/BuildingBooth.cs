/*
 * Drives a booth's production visuals from ProductionManager.Productions filtered by this
 * building's ID. A running production (Duration above zero) plays the particle systems and enables
 * the listed scripts. A finished one (Duration at or below zero with a Started value) activates
 * the finished particle object and is passed to SetFinishedDisplay. A booth with no productions
 * gets a sleep display. Awake switches all effects off, and LateStart registers a Booth entry for
 * the building ID before the first refresh.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows whether this booth has running, finished or no productions, refreshed on start, after
/// construction and on each production change.
/// </summary>
public class BuildingBooth : Building {
	public List<ParticleSystem> ProductionParticles;
	public List<MonoBehaviour> ProductionScripts;
	public UIObjectInfoDisplay InterfacePositionInfoDisplay;

	[SerializeField] private UIObjectInfoDisplay interfacePositionInfoDisplayPrefab;
	[SerializeField] private GameObject particleFinished;

	private UIObjectInfoDisplay sleepDisplay;

	protected override void Awake () {
		InterfacePositionInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay (interfacePositionInfoDisplayPrefab, transform, false, new Vector2 ());

		// Effects stay off until ChangeProductionState finds a running production.
		foreach (ParticleSystem part in ProductionParticles) {
			part.Stop (true);
		}
		foreach (MonoBehaviour scr in ProductionScripts) {
			scr.enabled = false;	
		}
	}

	public override void LateStart () {
		// The check means a repeated LateStart adds no second entry for the same building ID.
		if(!ProductionManager.BoothSetup.ContainsKey(data.ID.Value))
			ProductionManager.BoothSetup.Add(data.ID.Value, new ProductionManager.Booth());
		
		// A disabled booth skips this refresh and is refreshed later by EndConstruction or a
		// Production state change.
		if(IsEnabled)
			ChangeProductionState();
	}

	public override void EndConstruction () {
		base.EndConstruction ();

		ChangeProductionState ();
	}

	public override void ChangeState (BuildingActionState buildingState) {
		// Only the Production state triggers a refresh, and every other state is ignored.
		if(buildingState == BuildingActionState.Production)
			ChangeProductionState ();
	}

	private void ChangeProductionState () {
		List<ProductionManager.Production> boothProductions = ProductionManager.Productions.FindAll (obj => obj.BuildingID == data.ID.Value);
		// Example: productions with Durations 0 and 12 give true, while a single production at 0
		// gives false.
		bool isRunning = boothProductions.Exists (obj => obj.Duration > 0f);

		if(ProductionParticles != null) {
			foreach (ParticleSystem part in ProductionParticles) {
				if (isRunning)
					part.Play (true);
				else
					part.Stop (true);
			}
		}
		if(ProductionScripts != null) {
			foreach (MonoBehaviour scr in ProductionScripts) {
				scr.enabled = isRunning;
			}
		}

		// A zero-duration entry with no Started value counts as neither running nor finished.
		bool isFinished = boothProductions.Exists (obj => obj.Duration <= 0f && obj.Started != null); //render hakerl (+)
		particleFinished.SetActive (isFinished);
		SetFinishedDisplay (isFinished);

		// Only an empty list shows the sleep display; a booth whose productions are all finished
		// or unstarted does not get one.
		SetSleepDisplay (boothProductions.Count == 0);
	}

	private void SetSleepDisplay (bool setActive) {
		// Sleep displays are only created or removed when no friend's village is being visited.
		if (!GameManager.ActualVisitedFriendID.HasValue) { //nicht auf Freundesdorf anzeigen
			// At most one display is created, and never during construction; it is removed once
			// productions exist or construction starts.
			if (setActive == true && sleepDisplay == null && UnderConstruction == false)
				sleepDisplay = ObjectInfoDisplayManager.CreateSleepDisplay (transform);
			else if (sleepDisplay != null && (setActive == false || UnderConstruction))
				ObjectInfoDisplayManager.DestroyDisplay (sleepDisplay);
		}
	}
}
