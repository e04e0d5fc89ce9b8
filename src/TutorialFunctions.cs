/*
 * Works out which tutorial step the player has reached from the current game state. It also
 * supplies the actions tutorial steps call to lock and unlock the world, move the camera and
 * register the buttons or objects a step uses. GetActualTutorialStep checks the level 2 conditions
 * from the latest step down, then the level 1 ones, and returns the first match, so the order of
 * the checks matters. The Trigger methods add to TutorialManager.ActualTutorialStep.ActionObjects
 * and the Disable methods to its DisabledObjects, so a step must be active when they run.
 * SetTutorialSpecialties locks buildings, characters and info buttons, and
 * UnsetTutorialSpecialties undoes it.
 */
using Circus.Tutorials;
using UnityEngine;

public class TutorialFunctions : MonoBehaviour
{
    /// <summary>
    /// Returns a step from 0 to 10, or -1 for a level other than 1 or 2. For example, a level 2
    /// player with a type 24 building at level 1, a task targeting 44, no type 44 building and no
    /// production of item 25 fails the checks for 10, 9, 8 and 7 and gets 6.
    /// </summary>
    public static int GetActualTutorialStep()
    {
        #region Vergrößerer
        if (GameManager.Player.Level == 2)
        {
            // Exists is checked before Find so the Find result below is never null.
            if (BuildingManager.Buildings.Exists((Building obj) => obj.Data.Type == 24))
            {
                if (BuildingManager.Buildings.Find((Building obj) => obj.Data.Type == 24).Data.Level == 2)
                {
                    return 10;
                }
            }
        }
        #endregion

        #region Straußmutter
        if (GameManager.Player.Level == 2)
        {
            // Step 9 holds while no task has target 44.
            if (!TaskManager.Tasks.Exists((TaskManager.Task obj) => obj.TargetID == 44))
            {
                return 9;
            }
        }
        #endregion

        #region Straußgehege hinzufügen
        if (GameManager.Player.Level == 2)
        {
            if (BuildingManager.Buildings.Exists((Building obj) => obj.Data.Type == 44))
            {
                return 8;
            }
        }
        #endregion

        #region Eiergewinnung
        if (GameManager.Player.Level == 2)
        {
            if (ProductionManager.Productions.Exists((ProductionManager.Production obj) => obj.ItemID == 25))
            {
                return 7;
            }
        }
        #endregion
        
        #region Hinzufügen von Berufsschule
        if (GameManager.Player.Level == 2)
        {
            if (BuildingManager.Buildings.Exists((Building obj) => obj.Data.Type == 24))
            {
                return 6;
            }
        }
        #endregion

        #region Berufsschule
        // Any other level 2 state lands on step 5.
        if (GameManager.Player.Level == 2)
        {
            return 5;
        }
        #endregion

        #region Dekoration
        // Any decoration at level 1 means step 4; the null check covers Decorations not yet
        // filled.
        if (GameManager.Player.Level == 1 && DecorationManager.Decorations != null && DecorationManager.Decorations.Count > 0)
        {
            return 4;
        }
        #endregion

        #region Großhändler
        // Steps 1 to 3 need at least 4 experience; below that, a level 1 player stays at step 0.
        if (GameManager.Player.Level == 1 && GameManager.Player.Experience >= 4)
        {
            // Step 3 applies while no customer has exactly this offer: money 1 and a single item
            // with ID 1 and amount 1.
            if (!TradingManager.Customers.Exists((TradingManager.Customer obj) => obj.Money == 1 && obj.Items.Count == 1 && obj.Items[0].ID == 1 && obj.Items[0].Amount == 1))
            {
                return 3;
            }
        }
        #endregion

        #region Getreide
        if (GameManager.Player.Level == 1 && GameManager.Player.Experience >= 4)
        {
            if (ProductionManager.Productions.Exists((ProductionManager.Production obj) => obj.ItemID == 1))
            {
                // Four or more productions of item 1 mean step 2; fewer fall through to step 1.
                if (ProductionManager.Productions.FindAll((ProductionManager.Production obj) => obj.ItemID == 1).Count >= 4)
                {
                    return 2;
                }
            }
        }
        #endregion

        #region Quest
        if (GameManager.Player.Level == 1 && GameManager.Player.Experience >= 4)
        {
            return 1;
        }
        #endregion

        #region Intro
        if (GameManager.Player.Level == 1)
        {
            return 0;
        }
        #endregion

        return -1;
    }

    /// <summary>
    /// Turns off every building and its collider, the trading post, the wholesale customer,
    /// extensions, characters and their colliders, and the info display buttons. Only what a step
    /// switches back on can then be used.
    /// </summary>
    public static void SetTutorialSpecialties()
    {
        BuildingManager.Buildings.ForEach((Building obj) => obj.IsEnabled = false);
        BuildingManager.Buildings.ForEach((Building obj) => obj.GetComponent<Collider>().enabled = false);
        BuildingTradingPost.Instance.IsEnabled = false;
        BuildingWholesaleCustomer.Instance.IsEnabled = false;
        ExtensionManager.Extensions.ForEach((Extension obj) => obj.IsEnabled = false);
        TaskManager.Characters.ForEach((BuildingCharacter obj) => obj.IsEnabled = false);
        TaskManager.Characters.ForEach((BuildingCharacter obj) => obj.GetComponent<Collider>().enabled = false);
        ObjectInfoDisplayManager.ObjectInfoDisplays.ForEach((UIObjectInfoDisplay obj) => obj.SetButtonEnabled(false));
    }

    /// <summary>
    /// Extensions get SetAppearance rather than an IsEnabled reset.
    /// </summary>
    public static void UnsetTutorialSpecialties()
    {
        BuildingManager.Buildings.ForEach((Building obj) => obj.IsEnabled = true);
        BuildingManager.Buildings.ForEach((Building obj) => obj.GetComponent<Collider>().enabled = true);
        BuildingTradingPost.Instance.IsEnabled = true;
        BuildingWholesaleCustomer.Instance.IsEnabled = true;
        ExtensionManager.Extensions.ForEach((Extension obj) => obj.SetAppearance());
        TaskManager.Characters.ForEach((BuildingCharacter obj) => obj.IsEnabled = true);
        TaskManager.Characters.ForEach((BuildingCharacter obj) => obj.GetComponent<Collider>().enabled = true);
        ObjectInfoDisplayManager.ObjectInfoDisplays.ForEach((UIObjectInfoDisplay obj) => obj.SetButtonEnabled(true));
    }

    public void TriggerFieldPin()
    {
        // Uses the first BuildingField without a null check, so a field must exist.
        Building field = BuildingManager.Buildings.Find((Building obj) => obj is BuildingField);
        field.IsEnabled = true;
        field.finishedDisplay.SetButtonEnabled(true);
        CameraController.CenterOnPoint(new Vector2(field.transform.position.x, field.transform.position.z), 1, 8);
        // Registers the field's info display button as an action object of the current step.
        TutorialManager.ActualTutorialStep.ActionObjects.Add(field.finishedDisplay.InfoDisplayButton);
    }

    public void TriggerFlowerpotPin()
    {
        Building flowerpot = BuildingManager.Buildings.Find((Building obj) => obj is BuildingDecoration);
        flowerpot.IsEnabled = true;
        flowerpot.finishedDisplay.SetButtonEnabled(true);
        CameraController.CenterOnPoint(new Vector2(flowerpot.transform.position.x, flowerpot.transform.position.z), 1, 8);
        TutorialManager.ActualTutorialStep.ActionObjects.Add(flowerpot.finishedDisplay.InfoDisplayButton);
    }

    public void TriggerQuestCharacterPin()
    {
        // Takes the first character, so Characters must not be empty.
        BuildingCharacter character = TaskManager.Characters[0];
        character.IsEnabled = true;
        character.finishedDisplay.SetButtonEnabled(true);
        CameraController.CenterOnPoint(new Vector2(character.transform.position.x, character.transform.position.z), 1, 8);
        TutorialManager.ActualTutorialStep.ActionObjects.Add(character.finishedDisplay.InfoDisplayButton);
    }

    /// <summary>
    /// Unlike the pin methods, registers the building itself rather than a button.
    /// </summary>
    public void TriggerPlacedField()
    {
        Building field = BuildingManager.Buildings.Find((Building obj) => obj is BuildingField);
        CameraController.CenterOnPoint(new Vector2(field.transform.position.x, field.transform.position.z), 1, 8);
        TutorialManager.ActualTutorialStep.ActionObjects.Add(field);
    }

    public void TriggerPlacedBakery()
    {
        // Takes the first BuildingProduction found, despite the local's name.
        Building field = BuildingManager.Buildings.Find((Building obj) => obj is BuildingProduction);
        CameraController.CenterOnPoint(new Vector2(field.transform.position.x, field.transform.position.z), 1, 8);
        TutorialManager.ActualTutorialStep.ActionObjects.Add(field);
    }

    public void CheckForCompletedWheatProduction()
    {
        // PreventExecution becomes true once four or more productions of item 1 exist, the same
        // count GetActualTutorialStep uses for step 2.
        TutorialManager.ActualTutorialStep.PreventExecution = ProductionManager.Productions.FindAll((ProductionManager.Production obj) => obj.ItemID == 1).Count >= 4;
    }

    public void TriggerFlowerpotInShop()
    {
        TriggerBuildingInShop("flowerpot001");
    }

    public void TriggerBakeryInShop()
    {
        TriggerBuildingInShop("bakery");
    }

    public void TriggerBenchInShop()
    {
        // Registers the bench's buy button, then disables the flowerpot's if the decoration tab is
        // open.
        TriggerBuildingInShop("bench");
        DisableFlowerpotInShop();
    }

    public void DisableFlowerpotInShop()
    {
        // Acts only while the decoration tab is the shop tab being shown.
        if (ShopManager.ActualShopTab == ShopManager.ShopTab.Decoration)
        {
            DisableBuildingInShop("flowerpot001");
        }
    }

    public void DisableBenchAndFlowerpotInShop()
    {
        if (ShopManager.ActualShopTab == ShopManager.ShopTab.Decoration)
        {
            DisableBuildingInShop("flowerpot001");
            DisableBuildingInShop("bench");
        }
    }

    /// <summary>
    /// A name not among the current shop elements is skipped. A found element's buy button is
    /// listed as disabled and gets a UIChangeTutorialButtonDisable component.
    /// </summary>
    private void DisableBuildingInShop(string buildingName)
    {
        GUIShopElement shopElement = ShopManager.ActualShopElements.Find((GUIShopElement obj) => obj.Data.Name == buildingName);

        if (shopElement != null)
        {
            UIButton shopButton = shopElement.ButtonBuy;
            TutorialManager.ActualTutorialStep.DisabledObjects.Add(shopButton);
            shopButton.gameObject.AddComponent<UIChangeTutorialButtonDisable>();
        }
    }

    /// <summary>
    /// Matches Data.Name exactly and uses the first match; a missing entry adds nothing.
    /// </summary>
    private void TriggerBuildingInShop(string buildingName)
    {
        GUIShopElement shopElement = ShopManager.ActualShopElements.Find((GUIShopElement obj) => obj.Data.Name == buildingName);

        if (shopElement != null)
        {
            UIButton shopButton = shopElement.ButtonBuy;
            TutorialManager.ActualTutorialStep.ActionObjects.Add(shopButton);
        }
    }

    /// <summary>
    /// Centers on the ground position of the first action object, so the step needs at least one.
    /// </summary>
    public void MoveToActionObject()
    {
        CameraController.CenterOnPoint(new Vector2(TutorialManager.ActualTutorialStep.ActionObjects[0].transform.position.x, TutorialManager.ActualTutorialStep.ActionObjects[0].transform.position.z), 1, 8);
    }
}
