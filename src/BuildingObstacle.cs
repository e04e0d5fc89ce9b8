/*
 * Controls an obstacle on the map. It is shown only inside an extension that is owned or has an
 * owned neighbour. Its timer and finished displays follow the ObstacleManager event that has its
 * building ID.
 */
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingObstacle : Building
{
	private UIObjectInfoDisplay timeDisplay;

	public override void LateStart()
	{
		ChangeActiveState();
	}

	public override void ChangeState(Building.BuildingActionState buildingState)
	{
		if (buildingState == Building.BuildingActionState.Extend)
			ChangeActiveState();
		else if (buildingState == Building.BuildingActionState.Production)
			ChangeObjectInfoDisplay();
	}

	private void ChangeActiveState()
	{
		// Start bounds are inclusive and end bounds exclusive: StartPos (0,0) with EndPos (10,10)
		// holds coords 0 to 9 on each axis.
		gameObject.SetActive(ExtensionManager.Extensions.Exists(obj => (obj.Data.Owned || obj.Data.HasOwnedNeighbour) && data.Coords.x >= obj.Data.StartPos.x && data.Coords.x < obj.Data.EndPos.x && data.Coords.y >= obj.Data.StartPos.y && data.Coords.y < obj.Data.EndPos.y));
	}

	private void ChangeObjectInfoDisplay()
	{
		// If no event matches, the displays stay as they are. A positive Duration shows the
		// countdown, and zero or less shows the finished display.
		ObstacleManager.ObstacleEvent tempEvent = ObstacleManager.ObstacleEvents.Find(obj => obj.BuildingID == data.ID.Value);

		if (tempEvent != null)
		{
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
			// The tween and the display are made only once, so repeated calls while it exists do
			// nothing.
			if (timeDisplay == null)
			{
				PlayTween();
				timeDisplay = ObjectInfoDisplayManager.CreateBuildingTimeDisplay(transform, 0);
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
		// Displays are removed with the obstacle so none are left behind.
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
				// The button calls this object's method named "Action" through the EventDelegate.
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
