/*
 * Shows a ruin's countdown and its finished display from the ObstacleManager event that has its
 * building ID. Only Production state changes update it, and the displays are removed when the ruin
 * is destroyed.
 */
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingRuin : Building
{
	private UIObjectInfoDisplay timeDisplay;

	public override void ChangeState(Building.BuildingActionState buildingState)
	{
		if (buildingState == Building.BuildingActionState.Production)
			ChangeObjectInfoDisplay();
	}

	private void ChangeObjectInfoDisplay()
	{
		ObstacleManager.ObstacleEvent tempEvent = ObstacleManager.ObstacleEvents.Find(obj => obj.BuildingID == data.ID.Value);

		if (tempEvent != null)
		{
			// A positive Duration shows the countdown and zero or less the finished display; if no
			// event matches, nothing changes.
			SetTimeDisplay(tempEvent.Duration > 0);
			SetFinishedDisplay(tempEvent.Duration <= 0);

			if (timeDisplay != null)
				timeDisplay.ChangeTimer((int)tempEvent.Duration);
		}
	}

	private void SetTimeDisplay(bool setActive)
	{
		if (setActive)
		{
			if (timeDisplay == null)
			{
				PlayTween();
				timeDisplay = ObjectInfoDisplayManager.CreateTimeDisplay(transform, 0);
				timeDisplay.SetMoveAction(new Vector3(0, 1.25f, 0));
			}
		}
		else
		{
			if (timeDisplay != null)
				ObjectInfoDisplayManager.DestroyDisplay(timeDisplay);
		}
	}

	private void OnDestroy()
	{
		if (finishedDisplay)
			ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);

		if (timeDisplay)
			ObjectInfoDisplayManager.DestroyDisplay(timeDisplay);
	}

	protected override void SetFinishedDisplay(bool setActive)
	{
		if (setActive)
		{
			if (finishedDisplay == null)
			{
				finishedDisplay = ObjectInfoDisplayManager.CreateObstacleFinishedDisplay(transform, 0);
				// The finished button calls this object's "Action" method by name.
				finishedDisplay.ChangeButtonEvent(new EventDelegate(this, "Action"));
				finishedDisplay.SetMoveAction(new Vector3(0, 1.25f, 0));
			}
		}
		else
		{
			if (finishedDisplay != null)
				ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
		}
	}
}
