// Stand-in for NGUI's inventory example (the scripts shipped with the UI library that
// EquipItems, EquipRandomItem, InvAttachmentPoint, UIEquipmentSlot and UIStorageSlot build on):
// item definitions in databases, items, an equipment holder, a storage of item slots, and the slot
// widget that shows an item and swaps it with the one being carried.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The definition of an item kind, as kept in an InvDatabase.</summary>
[Serializable]
public class InvBaseItem
{
	/// <summary>Where an item is worn.</summary>
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket }

	public int id;
	public string name;
	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	public UIAtlas iconAtlas;
	public string iconName;
}

/// <summary>One item: a kind from the database with its own quality and level.</summary>
[Serializable]
public class InvGameItem
{
	/// <summary>Twelve grades, worst first.</summary>
	public enum Quality { Junk, Broken, Worn, Plain, Common, Fine, Good, Superior, Rare, Epic, Legendary, Mythic }

	public int id;
	public InvBaseItem baseItem;
	public Quality quality = Quality.Common;
	public int itemLevel = 1;

	public InvGameItem(int id, InvBaseItem baseItem)
	{
		this.id = id;
		this.baseItem = baseItem;
	}

	public string name
	{
		get { return baseItem != null ? baseItem.name : null; }
	}
}

/// <summary>A list of item definitions. Every enabled database can be searched by item id.</summary>
public class InvDatabase : MonoBehaviour
{
	private static readonly List<InvDatabase> databases = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	/// <summary>The enabled databases, in the order they were enabled.</summary>
	public static List<InvDatabase> list
	{
		get
		{
			databases.RemoveAll(d => d == null);
			return databases;
		}
	}

	/// <summary>The first definition with this id in the enabled databases; null when none has it.</summary>
	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
		{
			InvBaseItem item = db.items.Find(i => i != null && i.id == id);
			if (item != null)
			{
				return item;
			}
		}
		return null;
	}

	private void OnEnable()
	{
		databases.Add(this);
	}

	private void OnDisable()
	{
		databases.Remove(this);
	}
}

/// <summary>The items a character wears, one per slot.</summary>
public class InvEquipment : MonoBehaviour
{
	[NonSerialized]
	private readonly Dictionary<InvBaseItem.Slot, InvGameItem> worn = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	/// <summary>
	/// Puts item in the slot and returns the item it replaces (null if the slot was empty). An item
	/// made for another slot is refused and handed back; a null item empties the slot.
	/// </summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (slot == InvBaseItem.Slot.None || (item != null && (item.baseItem == null || item.baseItem.slot != slot)))
		{
			return item;
		}
		InvGameItem previous = GetItem(slot);
		if (item != null)
		{
			worn[slot] = item;
		}
		else
		{
			worn.Remove(slot);
		}
		return previous;
	}

	/// <summary>Wears the item in the slot its kind is made for; returns what was there before.</summary>
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null)
		{
			return item;
		}
		return Replace(item.baseItem.slot, item);
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return worn.TryGetValue(slot, out item) ? item : null;
	}
}

/// <summary>A storage of maxItemCount numbered slots, each holding one item or none.</summary>
public class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;

	[NonSerialized]
	private readonly List<InvGameItem> stored = new List<InvGameItem>();

	/// <summary>The item in the slot; null for an empty slot or a number out of range.</summary>
	public InvGameItem GetItem(int slot)
	{
		return slot >= 0 && slot < stored.Count ? stored[slot] : null;
	}

	/// <summary>Puts item in the slot and returns the item it replaces; a slot number out of range refuses the item and hands it back.</summary>
	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0 || slot >= maxItemCount)
		{
			return item;
		}
		while (stored.Count <= slot)
		{
			stored.Add(null);
		}
		InvGameItem previous = stored[slot];
		stored[slot] = item;
		return previous;
	}
}

/// <summary>
/// A slot widget that shows the item it observes and, when clicked, swaps it with the item being
/// carried: a click on a filled slot with empty hands picks the item up, a click with an item in
/// hand puts it in (taking what was there, or handing it back if the slot refuses it).
/// </summary>
public abstract class UIItemSlot : MonoBehaviour
{
	/// <summary>The item picked up from a slot and not yet put down.</summary>
	public static InvGameItem carriedItem;

	/// <summary>Shows the observed item's icon; hidden when the slot is empty.</summary>
	public UISprite icon;

	/// <summary>Shows the observed item's name.</summary>
	public UILabel label;

	protected abstract InvGameItem observedItem { get; }

	/// <summary>Puts item in the slot and returns what the slot gives back.</summary>
	protected abstract InvGameItem Replace(InvGameItem item);

	private void OnClick()
	{
		if (carriedItem != null || observedItem != null)
		{
			carriedItem = Replace(carriedItem);
			ShowItem();
		}
	}

	private void Update()
	{
		ShowItem();
	}

	private void ShowItem()
	{
		InvGameItem item = observedItem;
		if (icon != null)
		{
			icon.enabled = item != null && item.baseItem != null;
			if (icon.enabled)
			{
				if (item.baseItem.iconAtlas != null)
				{
					icon.atlas = item.baseItem.iconAtlas;
				}
				icon.spriteName = item.baseItem.iconName;
			}
		}
		if (label != null)
		{
			label.text = item != null ? item.name : string.Empty;
		}
	}
}
