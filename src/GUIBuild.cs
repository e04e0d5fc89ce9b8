using UnityEngine;

/// <summary>
/// Build mode bar: rotate, demolish and close while moving buildings, or accept for a building
/// that was just bought and still has to be put in place.
/// </summary>
public class GUIBuild : GUIBase
{
	[SerializeField]
	private GameObject buildButtons;

	[SerializeField]
	private GameObject acceptButtons;

	[SerializeField]
	private UIButton buttonRotate;

	[SerializeField]
	private UIButton buttonDestroy;

	[SerializeField]
	private UIButton buttonAccept;

	[SerializeField]
	private UIButton buttonAcceptRotate;

	private bool acceptMode;

	/// <summary>
	/// Opens the normal build mode bar.
	/// </summary>
	public override void Open()
	{
		acceptMode = false;
		buildButtons.SetActive(true);
		acceptButtons.SetActive(false);
		base.Open();
	}

	/// <summary>
	/// Opens the bar for placing a new building: only accept and rotate are offered.
	/// </summary>
	public void OpenAccept()
	{
		acceptMode = true;
		buildButtons.SetActive(false);
		acceptButtons.SetActive(true);
		base.Open();
	}

	/// <summary>
	/// Leaving the accept mode makes the other buildings clickable again, which AcceptBuildingMode
	/// turned off; tutorials set the colliders themselves.
	/// </summary>
	public override void Close()
	{
		if (acceptMode)
		{
			acceptMode = false;
			if (!Circus.Tutorials.TutorialManager.InTutorial)
			{
				BuildingManager.Buildings.ForEach(b =>
				{
					Collider coll = b.GetComponent<Collider>();
					if (coll != null)
					{
						coll.enabled = true;
					}
				});
			}
		}
		base.Close();
	}

	/// <summary>
	/// A building is selected: it can be rotated or demolished.
	/// </summary>
	public void EnableButtons()
	{
		buttonRotate.isEnabled = true;
		buttonDestroy.isEnabled = true;
	}

	/// <summary>
	/// Nothing is selected: every action that needs a building is off.
	/// </summary>
	public void DisableButtons()
	{
		buttonRotate.isEnabled = false;
		buttonDestroy.isEnabled = false;
		buttonAccept.isEnabled = false;
		buttonAcceptRotate.isEnabled = false;
	}

	/// <summary>
	/// The new building can be accepted; it can be turned only when it stands on the grid.
	/// </summary>
	public void EnableAcceptButtons()
	{
		Building building = GameManager.SelectedBuilding;
		buttonAccept.isEnabled = true;
		buttonAcceptRotate.isEnabled = building is BuildingMoveable && !building.UseStaticPosition && !building.InTutorial;
	}

	public void OnClickRotate()
	{
		if (GameManager.SelectedBuilding != null)
		{
			GameManager.BuildModeRotate();
		}
	}

	/// <summary>
	/// Asks for the refund first; the demolish popup then calls GameManager.BuildModeDestroy.
	/// </summary>
	public void OnClickDestroy()
	{
		if (GameManager.SelectedBuilding != null)
		{
			BuildingManager.GetDeleteRefundAmount();
		}
	}

	/// <summary>
	/// Puts the new building where it stands and tells the server. A spot that is not free keeps
	/// the bar open so the player can move it on.
	/// </summary>
	public void OnClickAccept()
	{
		Building building = GameManager.SelectedBuilding;
		if (building is BuildingMoveable && !building.UseStaticPosition && !building.InTutorial)
		{
			if (!BuildingManager.Place())
			{
				return;
			}
			// Outside build mode Place keeps the position on the device only.
			NetworkRequests.MoveBuilding(building.Data.ID.Value, (int)building.Data.Coords.x, (int)building.Data.Coords.y, building.Data.Rotation);
		}
		GameManager.CloseOpenWindow();
	}

	public void OnClickClose()
	{
		GameManager.CloseOpenWindow();
	}
}
