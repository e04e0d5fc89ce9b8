/*
 * Switches listed scripts and GameObjects on and off as this object's renderer becomes visible or
 * invisible to any camera, through Unity's OnBecameVisible and OnBecameInvisible callbacks. Null
 * lists and null entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class Culling : MonoBehaviour
{
	[SerializeField]
	private List<MonoBehaviour> scripsToDeactivate = new List<MonoBehaviour>();

	[SerializeField]
	private List<GameObject> gameObjectsToDeactivate = new List<GameObject>();

	private void OnBecameVisible()
	{
		if (scripsToDeactivate != null)
		{
			// Every entry is enabled, whatever its state was before it was hidden.
			scripsToDeactivate.ForEach(delegate (MonoBehaviour obj)
			{
				if (obj != null)
				{
					obj.enabled = true;
				}
			});
		}
		if (gameObjectsToDeactivate != null)
		{
			gameObjectsToDeactivate.ForEach(delegate (GameObject obj)
			{
				if (obj != null)
				{
					obj.SetActive(true);
				}
			});
		}
	}

	private void OnBecameInvisible()
	{
		if (scripsToDeactivate != null)
		{
			foreach (MonoBehaviour item in scripsToDeactivate)
			{
				// Only entries that are currently on get changed.
				if (item != null && item.enabled)
				{
					item.enabled = false;
				}
			}
		}
		if (gameObjectsToDeactivate != null)
		{
			foreach (GameObject item2 in gameObjectsToDeactivate)
			{
				if (item2 != null && item2.activeSelf)
				{
					item2.SetActive(false);
				}
			}
		}
	}
}
