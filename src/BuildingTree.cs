/*
 * Fruit tree decoration whose look follows its DecorationManager entry. It shows fruit, the ready
 * objects and the finished display once the entry's time is up, and shows blossom otherwise.
 * LateStart and Production state changes refresh it.
 */
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingTree : BuildingMoveable
{
	[SerializeField]
	private MeshRenderer meshRenderer;
	[SerializeField]
	private Material materialFruit;
	[SerializeField]
	private Material materialBlossom;
	[SerializeField]
	private GameObject gameObjectProductReady;
	[SerializeField]
	private GameObject gameObjectInProduction;
	[SerializeField]
	private GameObject particleFinished;

	public override void LateStart()
	{
		ChangeAppearance();
	}

	public override void ChangeState(Building.BuildingActionState buildingState)
	{
		if (buildingState == Building.BuildingActionState.Production)
			ChangeAppearance();
	}

	private void ChangeAppearance()
	{
		// No entry counts as not ready and shows blossom.
		DecorationManager.Decoration tempOrder = DecorationManager.Decorations.Find(obj => obj.BuildingID == data.ID);

		// Both objects are hidden first, then switched on for the case below.
		if (gameObjectInProduction != null)
			gameObjectInProduction.SetActive(false);
		if (gameObjectProductReady != null)
			gameObjectProductReady.SetActive(false);

		if (tempOrder != null && tempOrder.Duration <= 0)
		{
			// particleFinished is used without a null check, so it must be assigned.
			particleFinished.SetActive(true);
			if (materialFruit != null)
				meshRenderer.sharedMaterial = materialFruit;

			if (gameObjectInProduction != null)
				gameObjectInProduction.SetActive(true);
			if (gameObjectProductReady != null)
				gameObjectProductReady.SetActive(true);

			// Visitors see fruit but get no collect display.
			if (GameManager.ActualVisitedFriendID == null)
				SetFinishedDisplay(true);
		}
		else
		{
			particleFinished.SetActive(false);
			if (materialBlossom != null)
				meshRenderer.sharedMaterial = materialBlossom;

			if (gameObjectInProduction != null)
				gameObjectInProduction.SetActive(true);

			if (GameManager.ActualVisitedFriendID == null)
				SetFinishedDisplay(false);
		}
	}

	protected override void SetFinishedDisplay(bool setActive)
	{
		if (setActive)
		{
			if (finishedDisplay == null)
			{
				finishedDisplay = ObjectInfoDisplayManager.CreateTreeFinishedDisplay(transform, 0);
				finishedDisplay.ChangeButtonEvent(new EventDelegate(this, "Action"));
				finishedDisplay.SetMoveAction(new Vector3(0, 1.25f, 0));
			}
		}
		else
		{
			if (finishedDisplay != null)
			{
				// The tween plays when the finished display is removed.
				PlayTween();
				ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
			}
		}
	}
}
