/*
 * Holds one building between Open and confirmation. JumpToNextBuilding closes this popup and any
 * open window, then runs that building's click action when one is set.
 */
using UnityEngine;

public class GUIJumpToNextBuilding : GUIBase
{
	private Building buildingToJumpTo;

	public void Initialize(Building building)
	{
		this.buildingToJumpTo = building;
		base.Open();
	}

	public void JumpToNextBuilding()
	{
		base.Close();
		GameManager.CloseOpenWindow();
		if (this.buildingToJumpTo != null)
		{
			this.buildingToJumpTo.ClickAction(false);
		}
	}
}
