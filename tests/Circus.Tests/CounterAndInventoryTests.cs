/*
 * Two component tests built by hand in the engine host. The first checks that the digit counter
 * counts toward each target over frames and plays queued changes one after another. The second
 * checks that items listed for a character end up in their equipment slots, and that clicking a
 * filled slot picks its item up. Each test starts with Engine.Reset and builds its objects while
 * they are inactive.
 */
using UnityEngine;
using Xunit;

public class CounterAndInventoryTests
{
	[Fact]
	public void CounterCountsUpOverFramesAndPlaysQueuedChangesInTurn()
	{
		Engine.Reset();
		GameObject root = new GameObject("Counter");
		// Kept inactive so the counter's Awake and OnEnable run only after its labels and tween
		// are wired in below; Unity delays both until the object is activated.
		root.SetActive(false);
		UIDigitIncrement counter = root.AddComponent<UIDigitIncrement>();
		UILabel digit = Scene.Child<UILabel>(root, "Digit");
		UILabel change = Scene.Child<UILabel>(root, "Change");
		Scene.Set(counter, "labelDigit", digit);
		Scene.Set(counter, "labelDigitChange", change);
		Scene.Set(counter, "tweenPlayed", Scene.Child<TweenScale>(root, "Tween"));
		root.SetActive(true);
		counter.ChangeValueImmediately(100);

		counter.ChangeValue(250, 1f);
		counter.ChangeValue(250, 1f);
		counter.ChangeValue(200, 1f);
		// The first change shows at once as 250 minus the 100 start. The later 200 waits its turn
		// and appears afterwards as -50 against 250.
		Assert.Equal("+150", change.text);
		Engine.Run(15);
		int halfway = int.Parse(digit.text);
		// Fifteen frames into the one-second count from 100 toward 250, the digit must sit in the
		// 150 to 200 band, so it neither jumped to the end nor stood still.
		Assert.InRange(halfway, 150, 200);

		Engine.Run(20);
		Assert.Equal("-50", change.text);
		Engine.Run(40);
		Assert.Equal("200", digit.text);
		Assert.Equal(200, counter.ActualValue);
		// Once every queued change has played, the change label is hidden.
		Assert.False(change.gameObject.activeSelf);
	}

	[Fact]
	public void ItemsListedOnTheCharacterAreEquippedIntoTheirSlots()
	{
		Engine.Reset();
		GameObject database = new GameObject("Database");
		InvDatabase db = database.AddComponent<InvDatabase>();
		db.items.Add(new InvBaseItem { id = 1, name = "Sword", slot = InvBaseItem.Slot.Weapon, minItemLevel = 3, maxItemLevel = 5 });
		db.items.Add(new InvBaseItem { id = 2, name = "Boots", slot = InvBaseItem.Slot.Boots });

		GameObject hero = new GameObject("Hero");
		hero.SetActive(false);
		EquipItems equip = hero.AddComponent<EquipItems>();
		// ID 99 has no database entry; only the two known slots are checked below.
		equip.itemIDs = new[] { 1, 2, 99 };
		hero.SetActive(true);
		Engine.Step();

		InvEquipment equipment = hero.GetComponent<InvEquipment>();
		Assert.Equal("Sword", equipment.GetItem(InvBaseItem.Slot.Weapon).baseItem.name);
		Assert.InRange(equipment.GetItem(InvBaseItem.Slot.Weapon).itemLevel, 3, 5);
		Assert.Equal(2, equipment.GetItem(InvBaseItem.Slot.Boots).id);
		// EquipItems removes itself after equipping on its first step.
		Assert.Null(hero.GetComponent<EquipItems>());

		GameObject slotObject = new GameObject("Slot");
		slotObject.SetActive(false);
		UIEquipmentSlot slot = slotObject.AddComponent<UIEquipmentSlot>();
		slot.equipment = equipment;
		slot.slot = InvBaseItem.Slot.Weapon;
		slotObject.SetActive(true);
		// carriedItem is static, so it is cleared to keep a value left by another test from
		// changing what the click does.
		UIItemSlot.carriedItem = null;
		UICamera.Notify(slotObject, "OnClick", null);
		Assert.Equal("Sword", UIItemSlot.carriedItem.baseItem.name);
		// Clicking a filled slot with nothing carried picks its item up and leaves the slot empty.
		Assert.Null(equipment.GetItem(InvBaseItem.Slot.Weapon));
	}
}
