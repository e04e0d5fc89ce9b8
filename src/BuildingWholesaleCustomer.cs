/*
 * Single wholesale customer, stored in Instance at Start. A click saves the camera position before
 * the base click handling.
 */
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingWholesaleCustomer : Building
{
	public static BuildingWholesaleCustomer Instance;

	public override void ClickAction(bool overPin)
	{
		CameraController.StorePosition();
		base.ClickAction(overPin);
	}

	private void Start()
	{
		Instance = this;
	}
}
