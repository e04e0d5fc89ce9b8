/*
 * Ring menu of a production booth. Initialize shows a one-time intro dialog, blocks input until
 * Close, stores the recipes and productions, then fills the production slots and the recipe slots
 * and toggles the building arrows. Production slots keep their positions across refreshes through
 * a map from production ID to slot index. Moving to the next or previous free production building
 * resets the initialized flag and asks ProductionManager to rebuild the menu.
 */
using System.Collections.Generic;
using System.Linq;
using Circus.Dialogs;
using UnityEngine;

public class GUIBoothMenu : GUIBase {

    public List<GUIRingMenuProduction> RingMenuProductions;

    private List<ProductionManager.Production> actualProductions;
    private List<ProductionManager.Recipe> actualRecipes;
    [SerializeField] private UIGrid gridProductions;
    private bool initialized;

    [SerializeField] private List<GUIRingMenuRecipe> RingMenuRecipes;
    [SerializeField] private UIButton ScrollDownButton;
    [SerializeField] private UIButton ScrollUpButton;

    /// <summary>
    /// Maps a production ID to the slot it was first shown in, so a running production keeps its
    /// slot across refreshes. IDs of 0 or less are never stored.
    /// </summary>
    private Dictionary<int,int> rememberProductionSlotPosition = new Dictionary<int, int>();

    #region Bottom MEnu
    [SerializeField] private UIButton NextBuildingButton;
    [SerializeField] private UIButton PrevBuildingButton;
    [SerializeField] private GameObject dropArea;
    #endregion

    /// <summary>
    /// This is the number of pages needed for all recipes; 7 recipes on 3 recipe slots give 3
    /// pages.
    /// </summary>
    private int maxRecipePages {
        get {
            return Mathf.CeilToInt(actualRecipes.Count/(float)RingMenuRecipes.Count);
        }
    }

    public void Initialize(List<ProductionManager.Recipe> recipes, List<ProductionManager.Production> productions) {
        // The key includes the player ID, so the intro dialog appears once per player on this
        // device.
        if (PlayerPrefs.HasKey("dialog_booth_" + GameManager.Player.ID) == false) {
            PlayerPrefs.SetInt("dialog_booth_" + GameManager.Player.ID, 1);
            Dialog infoDialog = new Dialog {
                DialogType = Dialog.DialogTypes.SmallRight,
                TransKeyMain = "dialog_booth",
                DialogMode = Dialog.InteractionMode.TapToContinue
            };
            DialogManager.ShowDialog(infoDialog, true);
        }

        // The slot map is cleared when the menu widget is not fully opaque or any production has
        // an ID missing from it. With no productions the map is kept.
        foreach (var production in productions) {
            if (gameObject.GetComponent<UIWidget>().alpha < 1f ||
                rememberProductionSlotPosition.ContainsKey(production.ID) == false) {
                ClearRememberedProductionSlotPositions();
            }
        }

        // Input stays blocked until Close clears it.
        InputManager.BlockInput = true;

        actualRecipes = recipes;

        actualProductions = productions;

        ScrollDownButton.gameObject.SetActive(false);
        ScrollUpButton.gameObject.SetActive(false);

        ShowProductions();
        ShowRecipes();
        UpdateJumpToBuildingButtons();

        initialized = true;
    }

    public void ClearRememberedProductionSlotPositions() {
        rememberProductionSlotPosition.Clear();
    }

    public void OnClickClose() {
        initialized = false;
        GUIRingMenuRecipe.ForceRelease();

        ProductionManager.CloseBoothRingMenu();
        GameManager.CloseOpenWindow();
    }

    public override void Close() {
        base.Close();
        InputManager.BlockInput = false;
    }

    public void ProduceItem(ProductionManager.Recipe recipe) {
        ProductionManager.ProduceItemRequest(recipe);
    }

    /// <summary>
    /// Does nothing until Initialize has stored a recipe list.
    /// </summary>
    public void UpdateRecipes(bool playFullSlotFillAnimation = false) {
        if (actualRecipes != null) {
            ShowRecipes(playFullSlotFillAnimation);
        }
    }

    public void MoveToNextProductionBuilding() {
        // The second argument, false in the previous-building method, is their only difference.
        // With no other free building nothing changes.
        var next = ProductionManager.GetFreeProductionBuilding(GameManager.SelectedBuilding);
        if (next != null) {
            if (GameManager.SelectedBuilding != null) {
                // The old selection goes back to the Building layer and its loop tween stops
                // before the new building is selected.
                GameManager.ChangeLayerOfChildren(GameManager.SelectedBuilding.transform, "Building");
                GameManager.SelectedBuilding.StopLoopTween();
            }
            GameManager.SelectedBuilding = next;
            GameManager.MoveToNextBuilding(next);

            // Resetting initialized makes the rebuilt menu set up its recipe slots as on first
            // open.
            initialized = false;
            ProductionManager.InitializeBoothMenu();
        }
    }

    public void MoveToPreviousProductionBuilding() {
        var prev = ProductionManager.GetFreeProductionBuilding(GameManager.SelectedBuilding, false);
        if (prev != null) {
            if (GameManager.SelectedBuilding != null) {
                GameManager.ChangeLayerOfChildren(GameManager.SelectedBuilding.transform, "Building");
                GameManager.SelectedBuilding.StopLoopTween();
            }
            GameManager.SelectedBuilding = prev;
            GameManager.MoveToNextBuilding(prev);
            
            initialized = false;
            ProductionManager.InitializeBoothMenu();
        }
    }

    void UpdateJumpToBuildingButtons() {
        // These are buildings other than the selected one with the same BaseType, ignoring
        // BaseType 0. Both arrows show only when at least one exists.
        List<Building> otherBuildings = BuildingManager.Buildings.FindAll(obj => (obj.Data.ID != GameManager.SelectedBuilding.Data.ID) && (obj.Data.BaseType != "0") && ( obj.Data.BaseType == GameManager.SelectedBuilding.Data.BaseType));
        NextBuildingButton.gameObject.SetActive(otherBuildings.Count > 0);
        PrevBuildingButton.gameObject.SetActive(otherBuildings.Count > 0);
    }

    private void ShowProductions() {
        // For example, with 4 ring slots, 2 productions and 3 available slots: slots 0 and 1 get
        // the productions and slot 2 stays Empty, then becomes Next. Slot 3 gets the Upgrade tile
        // if the building has an upgrade, otherwise None.
        int slots = ProductionManager.GetAvailableSlots(GameManager.SelectedBuilding);

        bool upgradeTileAdded = false;
        bool first = false;

        // Every slot is reset to Empty first, so any slot not set below stays Empty.
        ClearProductionSlots();
        for (int i = 0; i < RingMenuProductions.Count; i++) {
                    
            if (i < actualProductions.Count) {
                if (actualProductions[i].ID > 0 &&
                    rememberProductionSlotPosition.ContainsKey(actualProductions[i].ID)) {
                    // A remembered production goes back into its stored slot instead of slot i.
                    RingMenuProductions[rememberProductionSlotPosition[actualProductions[i].ID]].Initialize(actualProductions[i]);
                    RingMenuProductions[rememberProductionSlotPosition[actualProductions[i].ID]].PlaySoundCountDown = !first;
                }
                else {
                    RingMenuProductions[i].Initialize(actualProductions[i]);
                    // Only the first production shown gets the countdown sound.
                    RingMenuProductions[i].PlaySoundCountDown = !first;
                    if (actualProductions[i].ID > 0) {
                        rememberProductionSlotPosition.Add(actualProductions[i].ID, i);
                    }
                }
                first = true;
            }
            else if (slots <= i) {
                var upgrade = UpgradeManager.GetUpgrade((int) GameManager.SelectedBuilding.Data.ID);
                // Only the first slot at or past the available count can become the upgrade tile.
                if (upgrade != null && !upgradeTileAdded)
                {
                    RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Upgrade);
                    upgradeTileAdded = true;
                }
                else
                {
                    RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.None);
                }
            }
                    
            gridProductions.repositionNow = true;
            gridProductions.Reposition();
        }

        UpdateEmptyProductionSlots();
    }

    public void ClearProductionSlots() {
        for (int i = 0; i < RingMenuProductions.Count; i++) {
            RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Empty);
            RingMenuProductions[i].PlaySoundCountDown = false;
        }
    }


    /// <summary>
    /// Two passes keep at most one Next slot: any old Next goes back to Empty, then the lowest
    /// Empty slot becomes Next.
    /// </summary>
    public void UpdateEmptyProductionSlots() {
        for (int i = 0; i < RingMenuProductions.Count; i++) {
            if (RingMenuProductions[i].state == GUIRingMenuProduction.GUIRingMenuProductionState.Next) {
                RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Empty);
            }
        }
        for (int i = 0; i < RingMenuProductions.Count; i++) {
            if (RingMenuProductions[i].state == GUIRingMenuProduction.GUIRingMenuProductionState.Empty) {
                RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Next);
                break;
            }
        }
    }
            
    /// <summary>
    /// Each recipe slot gets the recipe at its index, the drop area's widget, a first-time flag
    /// that stays true until Initialize finishes, and the building ID. Slots without a recipe, or
    /// any slot when there is no drop area, get nulls. Without a selected building and its data, a
    /// slot is left unchanged.
    /// </summary>
    void ShowRecipes(bool playFullSlotFillAnimation = false) {
        for (int i = 0; i < RingMenuRecipes.Count; i++) {
            if (i < RingMenuRecipes.Count && RingMenuRecipes[i] != null) {
                if (i < actualRecipes.Count && actualRecipes[i] != null && GameManager.SelectedBuilding != null &&
                    GameManager.SelectedBuilding.Data != null && dropArea != null) {
                    RingMenuRecipes[i].Initialize(actualRecipes[i], dropArea.GetComponent<UIWidget>(), !initialized,
                        GameManager.SelectedBuilding.Data.ID, playFullSlotFillAnimation
                        );
                }
                else if (GameManager.SelectedBuilding != null && GameManager.SelectedBuilding.Data != null) {
                    RingMenuRecipes[i].Initialize(null, null, !initialized, GameManager.SelectedBuilding.Data.ID,
                        playFullSlotFillAnimation);
                }
            }
        }
    }
}
