using UnityEngine;

/// <summary>
/// Example script showing how items can be equipped in runtime, and proper bonuses (custom and stat-based) attached.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	/// <summary>
	/// List of IDs from the item database that should be attached to the player object.
	/// </summary>

	public int[] itemIDs;

	void Start ()
	{
		// With a null or empty array nothing is equipped, yet the component still removes itself.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			// Make sure we have an InvEquipment on the target
			InvEquipment equip = GetComponent<InvEquipment>();
			if (equip == null) equip = gameObject.AddComponent<InvEquipment>();

			var maxQuality = 12;

			// Go through all specified item IDs
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					// Create an item
					InvGameItem item = new InvGameItem(id, bi);
					// Random.Range with ints excludes the maximum, so quality falls in 0..11.
					item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

					// Equip all items in the inventory
					equip.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		// One-shot setup: the component is removed after equipping once.
		Destroy(this);
	}
}
