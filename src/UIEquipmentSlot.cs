using UnityEngine;

/// <summary>
/// Attaching this script to a widget will assign it as an equipment slot. Such widget should
/// have a collider and a UISprite component attached to it.
///
/// You can see the final result by opening up the "Item Slots" scene in Example 10.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	protected override InvGameItem observedItem
	{
		// Without equipment the slot always shows as empty.
		get { return (equipment != null) ? equipment.GetItem(slot) : null; }
	}

	protected override InvGameItem Replace (InvGameItem item)
	{
		// Without equipment the item is handed back unchanged, so nothing is consumed.
		return (equipment != null) ? equipment.Replace(slot, item) : item;
	}
}
