/*
 * A click target that takes the player to whatever its JumpType names: a building free to make an
 * item, a building on the map, a shop entry or shop tab, an extension, or the friend list. The
 * Initialize overloads store the type, an optional id and a building, and OnClick dispatches on
 * them. If no building is free for an item, OnClick finds the item's recipe and shop entry and
 * asks through a popup. JumpToShop, which the Yes button calls, then uses the saved shopEntry. It
 * either opens the shop or centres the camera on the building of the obstacle type whose NewID is
 * that building.
 */
using System;
using UnityEngine;

public class GUIJumpToBuilding : MonoBehaviour
{
	public enum JumpType
	{
		Item,
		Building,
		ShopBuilding,
		ShopCategory,
		FriendList,
        Extension,
	}

	/// <summary>
	/// Its meaning depends on jumpType: an item ID, a building ID, an extension ID, or a ShopTab
	/// value cast to int.
	/// </summary>
	private int? id;
	private Building building;
	private GUIJumpToBuilding.JumpType jumpType;
	private ShopManager.ShopEntry shopEntry;

	public void Initialize(GUIJumpToBuilding.JumpType jumpType, int? id = null)
	{
		this.jumpType = jumpType;
		this.id = id;
	}

	public void Initialize(ProductionManager.Item item)
	{
		this.Initialize(GUIJumpToBuilding.JumpType.Item, new int?(item.ID));
	}

	/// <summary>
	/// Only this overload stores a building; the Building jump type relies on it.
	/// </summary>
	public void Initialize(Building building)
	{
		this.building = building;
		this.Initialize(GUIJumpToBuilding.JumpType.Building, null);
	}

	/// <summary>
	/// Only id is cleared; jumpType, building and shopEntry stay as they were.
	/// </summary>
	public void Reset()
	{
		this.id = null;
	}

	public void OnClick()
	{
		if (!base.enabled)
		{
			return;
		}
		switch (jumpType)
		{
		case GUIJumpToBuilding.JumpType.Item:
		{
			if (!this.id.HasValue)
			{
				break;
			}
			// If a building is free to produce the item, the jump opens it directly and no shop
			// popup appears.
			this.building = ProductionManager.GetFreeBuildingFromItem(this.id.Value);
			if (this.building != null)
			{
				GameManager.CloseOpenWindow();
				this.building.ClickAction(false);
				break;
			}
			if (ProductionManager.Recipes == null || ShopManager.ShopEntries == null)
			{
				break;
			}
			var recipe = ProductionManager.Recipes.Find((ProductionManager.Recipe obj) => obj.Item.ID == this.id);
			if (recipe == null)
			{
				break;
			}
			// shopEntry is kept in a field because the popup's Yes button calls JumpToShop later,
			// which reads it.
			this.shopEntry = ShopManager.ShopEntries.Find((ShopManager.ShopEntry obj) => obj.BuildingID == recipe.BuildingID);
			if (this.shopEntry == null)
			{
				break;
			}
			string translation = TranslationManager.GetTranslation("popup_jumpToShop").Replace("%%VARIABLE1%%", TranslationManager.GetTranslation(recipe.Item.Name));
			translation = translation.Replace("%%VARIABLE2%%", TranslationManager.GetTranslation(this.shopEntry.Name));
			PopupManager.ChangePopupNumber(1);
			// The Yes button calls JumpToShop on this component by name, while the No button has
			// no target.
			PopupManager.NewPopup(translation, new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), this, "JumpToShop"), new PopupManager.PopupButton(TranslationManager.GetTranslation("No"), null, string.Empty));
			PopupManager.ChangePopupNumber(0);
			break;
		}
		case GUIJumpToBuilding.JumpType.Building:
			if (this.building != null)
			{
				GameManager.CloseOpenWindow();
				// The building's world X and Z become the 2D point the camera centres on.
				CameraController.CenterOnPoint(new Vector2(this.building.transform.position.x, this.building.transform.position.z), 1f, 5f, null);
			}
			else
			{
				// A null building shows a warning popup instead of moving the camera.
				PopupManager.NewPopup(TranslationManager.GetTranslation("popup_jumpToObstacleWarning"), TranslationManager.GetTranslation("Okay"));
			}
			break;
        case GUIJumpToBuilding.JumpType.Extension:
            if (this.id.HasValue)
            {
                GameManager.CloseOpenWindow();
                // If no extension matches, the open window still closes but the camera does not
                // move.
                Extension ext = ExtensionManager.Extensions.Find((Extension obj) => obj.Data.ID == this.id);
                if (ext != null)
                CameraController.CenterOnPoint(new Vector2(ext.transform.position.x, ext.transform.position.z), 1f, 5f, null);
            }
            break;
		case GUIJumpToBuilding.JumpType.ShopBuilding:
		{
			if (ShopManager.ShopEntries == null)
			{
				break;
			}
			// Here id is matched against the shop entry's BuildingID. The entry is cleared once
			// the shop opens.
			this.shopEntry = ShopManager.ShopEntries.Find((ShopManager.ShopEntry obj) => obj.BuildingID == this.id);
			if (this.shopEntry == null)
			{
				break;
			}
			ShopManager.Initialize(this.shopEntry);
			this.shopEntry = null;
			break;
		}
		case GUIJumpToBuilding.JumpType.ShopCategory:
			if (this.id.HasValue)
			{
				int? num = this.id;
				// The id is cast directly to a ShopTab, so it must hold that enum's numeric value.
				ShopManager.Initialize((ShopManager.ShopTab)num.Value);
			}
			break;
		case GUIJumpToBuilding.JumpType.FriendList:
			RelationsManager.Initialize();
			break;
		}
	}

	private void JumpToShop()
	{
		GameManager.CloseOpenWindow();
		if (this.shopEntry.PurchaseableInShop)
		{
			ShopManager.Initialize(this.shopEntry);
		}
		else
		{
			// Maps the shop building back to the obstacle type that turns into it. Then the first
			// building of that obstacle type is the camera target.
			int ruinID = ObstacleManager.ObstacleTypes.Find((ObstacleManager.ObstacleType obj) => obj.NewID == this.shopEntry.BuildingID).ID;
			this.building = BuildingManager.Buildings.Find((Building obj) => obj.Data.Type == ruinID);
			if (this.building != null)
			{
				CameraController.CenterOnPoint(new Vector2(this.building.transform.position.x, this.building.transform.position.z), 1f, 5f, null);
			}
		}
		// Cleared so a later popup cannot act on this entry.
		this.shopEntry = null;
	}
}
