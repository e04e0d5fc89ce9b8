/*
 * Drives a production building's visuals from the ProductionManager entries with its ID. LateStart
 * (only when enabled), EndConstruction and Production state changes all run ChangeProductionState.
 * That method toggles particles, scripts and the animator by whether any entry still has time
 * left. It also shows the finished marker when one has run out, and a sleep display when there are
 * no entries.
 */
using System.Collections.Generic;
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingProduction : BuildingMoveable
{
	public List<ParticleSystem> ProductionParticles;
	public List<MonoBehaviour> ProductionScripts;
	[SerializeField] protected GameObject particleFinished;
	protected UIObjectInfoDisplay sleepDisplay;
	[SerializeField] protected Animator ProductionAnimator;

	/// <summary>
	/// Effects start off whatever the scene setup, and ChangeProductionState turns them on.
	/// </summary>
	protected override void Awake()
	{
		foreach (ParticleSystem tempParticle in ProductionParticles)
			tempParticle.Stop();

		foreach (MonoBehaviour tempScript in ProductionScripts)
			tempScript.enabled = false;
	}

	public override void LateStart()
	{
		if (IsEnabled)
			ChangeProductionState();
	}

	public override void EndConstruction()
	{
		base.EndConstruction();

		ChangeProductionState();
	}

	public override void ChangeState(Building.BuildingActionState buildingState)
	{
		if (buildingState == Building.BuildingActionState.Production)
			ChangeProductionState();
	}

	private void ChangeProductionState()
	{
		List<ProductionManager.Production> tempProductions = ProductionManager.Productions.FindAll(obj => obj.BuildingID == data.ID.Value);
		// Running means some entry has time left, and the effects follow that flag.
		bool hasProduction = tempProductions.Exists(obj => obj.Duration > 0f);

		if (ProductionParticles != null)
		{
			foreach (ParticleSystem tempParticles in ProductionParticles)
			{
				if (hasProduction)
					tempParticles.Play(true);
				else
					tempParticles.Stop(true);
			}
		}

		if (ProductionScripts != null)
			ProductionScripts.ForEach(obj => obj.enabled = hasProduction);

		if (ProductionAnimator != null)
			ProductionAnimator.SetBool("HasProduction", hasProduction);

		// Finished means time used up and Started set; an entry at zero that was never started
		// counts as neither running nor finished.
		bool existsFinishedProduction = tempProductions.Exists(obj => obj.Duration <= 0f && obj.Started != null);

		// particleFinished has no null check, so it must be assigned.
		particleFinished.SetActive(existsFinishedProduction);

		SetFinishedDisplay(existsFinishedProduction);
		SetSleepDisplay(tempProductions.Count == 0);
	}

	private void SetSleepDisplay(bool setActive)
	{
		// The sleep display is handled only on the player's own farm, not while visiting a friend,
		// and it is not created during construction.
		if (GameManager.ActualVisitedFriendID == null)
		{
			if (setActive)
			{
				if (sleepDisplay == null && !UnderConstruction)
				{
					sleepDisplay = ObjectInfoDisplayManager.CreateSleepDisplay(transform, 0);
				}
			}
			else
			{
				if (sleepDisplay != null)
					ObjectInfoDisplayManager.DestroyDisplay(sleepDisplay);
			}
		}
	}

	public void HighlightBuildingForProduction()
	{
		// Highlighting scales each model to 1.125, and ResetHighlightForProduction puts it back to
		// 1.
		Models.ForEach(obj => obj.transform.localScale = Vector3.one * 1.125f);
	}

	public void ResetHighlightForProduction()
	{
		Models.ForEach(obj => obj.transform.localScale = Vector3.one);
	}
}
