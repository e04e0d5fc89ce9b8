/*
 * Warns that the silo or shelter is full, with text keys built from "popup_full" plus "Silo" or
 * "Shelter". The jump button is disabled while a friend's farm is being visited. Jumping closes
 * the windows, triggers the first matching storage building's action, and opens the upgrade menu.
 */
using UnityEngine;

public class GUIFullStorage : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UIButton buttonJump;
    [SerializeField]
    private UILabel labelButtonJump;
    private bool isSilo;

    public void Initialize(bool isSilo)
    {
        this.Open();
        this.isSilo = isSilo;

        string part = isSilo ? "Silo" : "Shelter";

        this.labelDescription.text = TranslationManager.GetTranslation("popup_full" + part + "_desc");

        this.buttonJump.isEnabled = GameManager.ActualVisitedFriendID == null;

        this.labelButtonJump.text = TranslationManager.GetTranslation("popup_full" + part + "_btn");
    }

    public void JumpToStorage()
    {
        this.Close();
        GameManager.CloseOpenWindow();
        // Picks the first storage building whose IsSilo matches the stored flag.
        BuildingManager.Buildings.Find(obj => obj is BuildingStorage && ((BuildingStorage)obj).IsSilo == this.isSilo).Action();
        UpgradeManager.InitializeMenu();
    }
}
