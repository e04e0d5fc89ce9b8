/*
 * Scatters spawnCount random decoration objects over spawnRect once the map's extensions are
 * known. Points inside the player's own area get floor objects and all other points get outer
 * objects, each parented under objectsParent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FloordecorationManager : MonoBehaviour
{
	[SerializeField]
	private Rect spawnRect;

	[SerializeField]
	private int spawnCount;

	[SerializeField]
	private Transform objectsParent;

	[SerializeField]
	private List<GameObject> floorObjects;

	[SerializeField]
	private List<GameObject> outerObjects;

	private void Start()
	{
		StartCoroutine(SpawnObjects());
	}

	private IEnumerator SpawnObjects()
	{
		// Waits until ExtensionManager has at least one extension, then one more frame, because
		// the area test below depends on them.
		while (ExtensionManager.Extensions == null || ExtensionManager.Extensions.Count == 0)
		{
			yield return null;
		}
		yield return null;
		for (int i = 0; i < spawnCount; i++)
		{
			// The rect's x and y ranges map to world x and z.
			Vector3 pos = new Vector3(Random.Range(spawnRect.xMin, spawnRect.xMax), -0.0005f, Random.Range(spawnRect.yMin, spawnRect.yMax));
			Quaternion rot = Quaternion.Euler(270f, Random.value * 360f, 0f);
			if (ExtensionManager.IsInOwnArea(pos))
			{
				GameObject gameObject = Object.Instantiate(floorObjects[Random.Range(0, floorObjects.Count)], pos, rot);
				gameObject.transform.parent = objectsParent;
				continue;
			}
			// Points outside the own area are placed lower, at -0.1.
			pos = new Vector3(pos.x, -0.1f, pos.z);
			GameObject gameObject2 = Object.Instantiate(outerObjects[Random.Range(0, outerObjects.Count)], pos, rot);
			gameObject2.transform.parent = objectsParent;
		}
	}
}
