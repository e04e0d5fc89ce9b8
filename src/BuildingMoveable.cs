/*
 * Lets a building be picked up, dragged, rotated and put down on the grid, keeping its placement
 * in data.Coords and data.Rotation. Initialize builds a hidden ground tile sized to the footprint.
 * Select lifts the building, remembers its spot and shows the tile and arrows. Translate and
 * Rotate change the placement and recolor the tile through IsValidPosition. Place then commits the
 * spot, sending it to the server only in build state, while Cancel restores the remembered spot.
 * Rotation runs 0 to 3, and odd values swap the footprint's width and depth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BuildingData = BuildingManager.BuildingData;

public class BuildingMoveable : Building
{
	/// <summary>
	/// Model transforms that BuildingProduction scales up and back to highlight the building.
	/// </summary>
	public List<Transform> Models;
	/// <summary>
	/// Optional ground decoration, hidden by Select and shown again by Cancel; it may be left null.
	/// </summary>
	public GameObject buildingGround;
	/// <summary>
	/// Placement that Cancel falls back to; set by Select and again by each Place.
	/// </summary>
	protected Vector2 lastValidPosition;
	protected int lastValidRotation;
	private GameObject groundTile;
	/// <summary>
	/// True from Select until Cancel; it keeps ShowSelectedBuildingAnimationCoroutine looping.
	/// </summary>
	private bool chosen;
	/// <summary>
	/// Last position given to Translate, so the move sound plays only when the cell changes and not
	/// on every drag call.
	/// </summary>
	private Vector2 lastTranslatedPos = Vector2.zero;

	public override void Initialize(BuildingData buildingData)
	{
		base.Initialize(buildingData);

		// The tile is parented so it follows the building, sits 0.055 below the pivot, is turned
		// 90 degrees on X to lie flat and is scaled by the footprint Size.
		groundTile = Instantiate(BuildingManager.BuildingGroundTilePrefab);
		groundTile.transform.parent = transform;
		groundTile.transform.localPosition = Vector3.zero - new Vector3(0, 0.055f, 0);
		groundTile.transform.localScale = buildingData.Size;
		groundTile.transform.localRotation = Quaternion.Euler(90, 0, 0);
		groundTile.gameObject.SetActive(false);

		// The arrows are shared BuildingManager objects, so this hides them for every building;
		// color 0 is the idle tint.
		PlaceBuildingArrows(false);
		UpdateMaterials(BuildingManager.Colors[0]);
	}

	public void UpdateData(BuildingData newData)
	{
		// Coordinates and rotation are carried over, so the new data replaces only the other
		// fields before Place commits it.
		newData.Coords = data.Coords;
		newData.Rotation = data.Rotation;
		data = newData;
		Place();
	}

	public virtual void Select()
	{
		PlayTween();

		// A height of 0.1 marks the building as picked up; Place and Cancel drop it back to 0.
		transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);

		lastValidPosition = data.Coords;
		lastValidRotation = data.Rotation;

		groundTile.gameObject.SetActive(true);

		if (buildingGround != null)
			buildingGround.SetActive(false);

		PlaceBuildingArrows(true);
		UpdateMaterials(BuildingManager.Colors[1]);
		gameObject.layer = LayerMask.NameToLayer("SelectedBuilding");

		chosen = true;
	}

	public void OnHold()
	{
		// A hold opens the build menu and hands this building to GameManager as the build-mode
		// selection.
		GameManager.OpenBuildMenu();
		GameManager.BuildModeSelect(this);
	}

	public virtual void Translate(Vector2 pos)
	{
		// A building with a static position ignores both dragging and placing.
		if (UseStaticPosition)
			return;

		data.Coords = pos;
		UpdatePositionIngame();
		// The lift is set again after UpdatePositionIngame, so the building stays raised while it
		// is dragged.
		transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
		UpdateGroundTile(pos);
		if (pos != lastTranslatedPos)
		{
			AudioManager.PlaySound(BuildingManager.instance.MoveBuildingSound, 1, false);
			lastTranslatedPos = pos;
		}
	}

	public virtual void Place()
	{
		if (UseStaticPosition)
			return;

		// The building drops back to ground height once it is committed.
		transform.position = new Vector3(transform.position.x, 0, transform.position.z);

		lastValidPosition = data.Coords;
		lastValidRotation = data.Rotation;

		// Outside build state the spot is kept only locally; data.ID must have a value, because a
		// null Nullable throws on .Value.
		if (GameManager.ActualGameState == GameManager.GameState.Build)
			NetworkRequests.MoveBuilding(data.ID.Value, (int)data.Coords.x, (int)data.Coords.y, data.Rotation);
	}

	protected void UpdateGroundTile(Vector2 pos)
	{
		// A quarter turn swaps the sides: a 2x3 building at Rotation 1 is checked as 3x2. Passing
		// this keeps the building from colliding with itself.
		Vector2 sizeTemp = (data.Rotation % 2 == 0) ? data.Size : new Vector2(data.Size.y, data.Size.x);
		if (IsValidPosition(pos, sizeTemp, this))
		{
			UpdateMaterials(BuildingManager.Colors[1]);
		}
		else
		{
			UpdateMaterials(BuildingManager.Colors[2]);
		}
	}

	public void Rotate()
	{
		// Rotation cycles 3 to 0; validity is then checked again at the same Coords with the
		// turned footprint.
		data.Rotation++;
		if (data.Rotation > 3)
			data.Rotation = 0;
		UpdatePositionIngame();

		UpdateGroundTile(data.Coords);
	}

	public virtual void Cancel()
	{
		transform.position = new Vector3(transform.position.x, 0, transform.position.z);
		gameObject.layer = LayerMask.NameToLayer("Building");

		groundTile.gameObject.SetActive(false);

		if (buildingGround != null)
			buildingGround.SetActive(true);

		PlaceBuildingArrows(false);
		UpdateMaterials(BuildingManager.Colors[0]);

		// The last committed spot is restored, so an unplaced or invalid drag is dropped and
		// nothing is sent to the server.
		data.Coords = lastValidPosition;
		data.Rotation = lastValidRotation;
		UpdatePositionIngame();
		chosen = false;
	}

	public virtual void Decline()
	{
		// Unity's implicit bool is false for a null or destroyed display, so the call only happens
		// when a display exists.
		if (ActualDisplay)
			ObjectInfoDisplayManager.DestroyDisplay(ActualDisplay);
	}

	public virtual void Delete()
	{
		// Pins are removed first, then the server is asked to destroy the building by its ID.
		DestroyAllPins();
		NetworkRequests.DestroyBuilding(data.ID.Value);
	}

	private void UpdateMaterials(Color color)
	{
		// Every material of the tile gets the same color, and the edited array is assigned back to
		// the renderer.
		Material[] tempMaterials = groundTile.GetComponent<Renderer>().materials;

		for (int i = 0; i < tempMaterials.Length; i++)
			tempMaterials[i].color = color;

		groundTile.GetComponent<Renderer>().materials = tempMaterials;
	}

	private void PlaceBuildingArrows(bool active)
	{
		// Footprint along world X and Z; odd rotations swap Size.x and Size.y.
		int tempXSize = data.Rotation % 2 == 0 ? (int)data.Size.x : (int)data.Size.y;
		int tempZSize = data.Rotation % 2 == 0 ? (int)data.Size.y : (int)data.Size.x;

		for (int i = 0; i < BuildingManager.BuildingArrows.Count; i++)
		{
			GameObject buildingArrow = BuildingManager.BuildingArrows[i];
			buildingArrow.SetActive(active);

			if (active)
			{
				// Arrow i is parented to the building so it follows the drag. It is turned i*90
				// degrees and set 0.1 beyond one edge: 0 at +Z, 1 at +X, 2 at -Z, 3 at -X. For
				// example, a Z depth of 4 puts arrow 0 at z+2.1.
				buildingArrow.transform.parent = transform;
				buildingArrow.transform.eulerAngles = new Vector3(0, i * 90f, 0);
				switch (i)
				{
					case 0:
						buildingArrow.transform.position = new Vector3(transform.position.x, 0, transform.position.z + tempZSize * 0.5f + 0.1f);
						break;

					case 1:
						buildingArrow.transform.position = new Vector3(transform.position.x + tempXSize * 0.5f + 0.1f, 0, transform.position.z);
						break;

					case 2:
						buildingArrow.transform.position = new Vector3(transform.position.x, 0, transform.position.z - tempZSize * 0.5f - 0.1f);
						break;

					case 3:
						buildingArrow.transform.position = new Vector3(transform.position.x - tempXSize * 0.5f - 0.1f, 0, transform.position.z);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Returns true only if the area from pos to pos+size lies inside IsInArea and no other
	/// non-booth building has a cell in it. Each building's cells are walked over its turned
	/// footprint. For example, a 2x2 at (3,3) covers x 3..4 and z 3..4, and checking pos (4,2) with
	/// size 2x2 hits cell (4,3), so the result is false.
	/// </summary>
	static public bool IsValidPosition(Vector2 pos, Vector2 size, Building building = null)
	{
		if (Building.IsInArea(pos, size))
		{
			return !BuildingManager.Buildings.Exists(obj =>
			{
				int tempXSize = obj.Data.Rotation % 2 == 0 ? (int)obj.Data.Size.x : (int)obj.Data.Size.y;
				int tempZSize = obj.Data.Rotation % 2 == 0 ? (int)obj.Data.Size.y : (int)obj.Data.Size.x;

				if ((building == null || obj != building))
				{
					if (!(obj is BuildingBooth))
					{
						for (int x = (int)obj.Data.Coords.x; x < (int)obj.Data.Coords.x + tempXSize; x++)
						{
							for (int z = (int)obj.Data.Coords.y; z < (int)obj.Data.Coords.y + tempZSize; z++)
							{
								if ((x >= pos.x && x < pos.x + size.x) && (z >= pos.y && z < pos.y + size.y))
								{
									return true;
								}
							}
						}
					}
				}
				return false;
			});
		}
		return false;
	}

	/// <summary>
	/// Inside the area, it finds the first building of any kind, including booths and the moved
	/// one, with a cell in the area, and returns it through building. It returns true only when
	/// none is found.
	/// </summary>
	static public bool IsValidPosition(Vector2 pos, Vector2 size, out Building building)
	{
		building = null;
		if (Building.IsInArea(pos, size))
		{
			building = BuildingManager.Buildings.Find(obj =>
			{
				int tempXSize = obj.Data.Rotation % 2 == 0 ? (int)obj.Data.Size.x : (int)obj.Data.Size.y;
				int tempZSize = obj.Data.Rotation % 2 == 0 ? (int)obj.Data.Size.y : (int)obj.Data.Size.x;

				for (int x = (int)obj.Data.Coords.x; x < obj.Data.Coords.x + tempXSize; x++)
				{
					for (int z = (int)obj.Data.Coords.y; z < (int)obj.Data.Coords.y + tempZSize; z++)
					{
						if ((x >= pos.x && x < pos.x + size.x) && (z >= pos.y && z < pos.y + size.y))
						{
							return true;
						}
					}
				}
				return false;
			});
		}
		return building == null;
	}

	/// <summary>
	/// The timer starts at -1.5, which gives a delay, then bounces between 0 and 0.3 because factor
	/// flips at each end. In that band the Y scale is 1 + timer*0.5/Size.x, so Size.x 2 peaks at
	/// 1.075. The scale is reset once chosen turns false.
	/// </summary>
	private IEnumerator ShowSelectedBuildingAnimationCoroutine()
	{
		float timer = -1.5f;
		float factor = 1f;
		while (chosen)
		{
			timer += Time.deltaTime * factor;
			if (timer > 0f && timer < 0.3f)
			{
				transform.localScale = new Vector3(1f, (1f + timer * 0.5f / data.Size.x), 1f);
			}
			else if (timer < 0f)
			{
				factor = 1f;
			}
			else if (timer > 0.3f)
			{
				factor = -1f;
			}
			yield return null;
		}
		transform.localScale = Vector3.one;
	}
}
