/*
 * Popup explaining why a shop entry can't be used yet: a missing required building, a required
 * level, or a reached build limit, checked in that order. Opening it blocks clicks and closes the
 * shop info window, and closing lifts the click block.
 */
using UnityEngine;

public class GUINotEnoughLevel : GUIBase
{
    [SerializeField]
    private UILabel labelHead;
    [SerializeField]
    private UILabel labelDescription;

    public void Initialize(ShopManager.ShopEntry data)
    {
        // Shop info is closed first so only this popup is shown.
        GameManager.GetGUIElement(typeof(GUIShopInfo)).Close();

        Open();
        labelHead.text = TranslationManager.GetTranslation(data.Name);

        // If a building is required, 
        // show the name of the required building
        if (data.RequiredBuilding > 0
            && !BuildingManager.Buildings.Exists(
                delegate (Building obj) {
                    // A building requirement counts as met once any placed building has the
                    // required type.
                    return obj.Data.Type == data.RequiredBuilding;
                }
            )
        ) {
            // The required building's name comes from its shop entry; without an entry the
            // description text is not changed.
            ShopManager.ShopEntry entry = ShopManager.ShopEntries
                .Find(
                    delegate (ShopManager.ShopEntry obj) {
                        return obj.BuildingID == data.RequiredBuilding;
                    }
                );
            if (entry != null) {
                labelDescription.text = TranslationManager.GetTranslation(entry.Name) + " " 
                    + TranslationManager.GetTranslation("shop_buildingRequired");
            }
        }
        // Else show the required level
        else if (data.NextLevel.Value > 0) {
            // %%VARIABLE%% in the translation is replaced with the next level, for example 5.
            labelDescription.text = TranslationManager.GetTranslation("popup_noBuildingLevelBuilding")
                .Replace("%%VARIABLE%%", data.NextLevel.Value.ToString());
        }
        // if this is a buildnumber limited building
        // and the player already reached the limit, say so
        else if (data.MaxCount != null && data.CurrentCount != null
                && data.MaxCount <= data.CurrentCount)
        {
            // Reached only when both counts are set and the limit is not above the current count,
            // for example MaxCount 3 with CurrentCount 3.
            labelDescription.text = TranslationManager.GetTranslation("shop_maximum");
        }
    }

    public override void Open()
    {
        // The click block is set before opening and released in Close, so the two stay paired.
        GameManager.SetClickBlock(true, false);
        base.Open();
    }

    public override void Close()
    {
        GameManager.SetClickBlock(false, false);
        base.Close();
    }
}
