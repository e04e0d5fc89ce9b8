/*
 * Opens the tree production menu for the selected building. It finds the tree decoration tied to
 * that building's ID and the building's data for its name, shows how many crop cycles remain, and
 * hands the tree to the ring-menu production view. base.Open runs only when the selected building
 * and both lookups are found; otherwise the window stays closed without notice.
 */
using UnityEngine;

public class GUITreeMenu : GUIBase
{
    [SerializeField]
    private GUIRingMenuProduction productionGUI;

    [SerializeField]
    private UILabel labelHead;

    [SerializeField]
    private UILabel labelDescription;

    public override void Open()
    {
        if (GameManager.SelectedBuilding == null || GameManager.SelectedBuilding.Data == null)
        {
            return;
        }

        DecorationManager.TreeDecoration tree =
            (DecorationManager.TreeDecoration)DecorationManager.Decorations.Find(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID.Value);
        if (tree != null)
        {
            BuildingManager.BuildingData buildingData = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == tree.BuildingID).Data;
            if (buildingData != null)
            {
                this.labelHead.text = TranslationManager.GetTranslation(buildingData.Name);
                this.labelDescription.text = TranslationManager.GetTranslation("ringmenu_cropRemaining") + ": " + tree.CyclesRemaining;
                productionGUI.Initialize(tree);
                base.Open();
            }
        }
    }

    public void OnClickClose()
    {
        GameManager.CloseOpenWindow();
    }
}
