/*
 * Storage building that, on Awake, registers itself as the static Silo or Shelter according to
 * IsSilo and creates its interface info display. A later Awake of the same kind replaces the
 * earlier one.
 */
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingStorage : BuildingMoveable
{
	public bool IsSilo;
	public static BuildingStorage Silo { get; private set; }
	public static BuildingStorage Shelter { get; private set; }
	[SerializeField]
	private UIObjectInfoDisplay interfacePositionInfoDisplayPrefab;
	public UIObjectInfoDisplay InterfacePositionInfoDisplay { get; private set; }

	private void Awake()
	{
		InterfacePositionInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(interfacePositionInfoDisplayPrefab, transform);
		if (IsSilo)
			Silo = this;
		else
			Shelter = this;
        // Storage counts as enabled from the start.
        IsEnabled = true;
	}
}
