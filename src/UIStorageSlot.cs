using UnityEngine;

/// <summary>
/// Attaching this script to a widget will assign it as an storage slot. Such widget should
/// have a collider and a UISprite component attached to it.
///
/// You can see the final result by opening up the "Item Slots" scene in Example 10.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot = 0;

	/// <summary>
	/// Unity's bool conversion is false both for an unassigned and for a destroyed storage, which
	/// shows the slot as empty.
	/// </summary>
	protected override InvGameItem observedItem { get { return storage ? storage.GetItem(slot) : null; } }

	/// <summary>
	/// Without storage the item is handed back unchanged.
	/// </summary>
	protected override InvGameItem Replace (InvGameItem item) { return (storage != null) ? storage.Replace(slot, item) : item; }
}
