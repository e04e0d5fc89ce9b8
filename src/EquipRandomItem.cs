using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Example script showing how items can be equipped in runtime, and proper bonuses (custom and stat-based) attached.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Get a list of all items
		List<InvBaseItem> items = InvDatabase.list[0].items;
		// Only the first database is used. An empty item list makes the click do nothing.
		if (items.Count == 0) return;

		// We're going to equip a random item
		var maxQuality = 12;
		int index = Random.Range(0, items.Count);
		InvBaseItem bi = items[index];

		// Create an item
		InvGameItem item = new InvGameItem(index, bi);
		// The int maximum is exclusive, so quality falls in 0..11.
		item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

		// Equip it in the InvEquipment
		equipment.Equip(item);
	}
}
