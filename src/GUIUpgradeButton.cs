/*
 * Enables the upgrade button only while UpgradeManager has an upgrade for the selected building's
 * ID, and leaves the button as it was when nothing is selected. A click opens the upgrade menu.
 */
using UnityEngine;

public class GUIUpgradeButton : MonoBehaviour
{
    public UIButton Button;

    public void CheckAvailability()
    {
        if (GameManager.SelectedBuilding != null)
        {
            bool hasNextUpgrade = UpgradeManager.GetUpgrade(GameManager.SelectedBuilding.Data.ID.Value) != null;
            Button.isEnabled = hasNextUpgrade;
        }
    }

    public void OnClickUpgrade()
    {
        UpgradeManager.InitializeMenu();
    }
}
