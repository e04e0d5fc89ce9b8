/*
 * Drives the production ring menu for the selected building: pages of recipes, production slots,
 * and buttons that jump between buildings of the same base type. Initialize stores the recipe and
 * production lists, blocks game input, then redraws the productions, the recipes and the jump
 * buttons; Close lifts the input block again. Production slots remember which slot each production
 * ID occupied, so repeated Initialize calls while the menu is fully visible keep productions in
 * place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIRingMenu : GUIBase
{
	[SerializeField]
	private List<GUIRingMenuRecipe> RingMenuRecipes;

	[SerializeField]
	private List<GUIRingMenuProduction> RingMenuProductions;

	[SerializeField]
	private UIButton ScrollDownButton;

	[SerializeField]
	private UIButton ScrollUpButton;

	[SerializeField]
	private UIButton NextBuildingButton;

	[SerializeField]
	private UIButton PrevBuildingButton;

	[SerializeField]
	private UIWidget _dropArea;

	[SerializeField]
	private UIGrid gridProductions;

	private int recipePage;

	private List<ProductionManager.Recipe> actualRecipes;

	private List<ProductionManager.Production> actualProductions;

	private bool _hideUpgradeBtns;

	/// <summary>
	/// Maps a production ID to the slot index it was first shown in; only IDs above 0 are stored.
	/// </summary>
	private Dictionary<int, int> rememberProductionSlotPosition = new Dictionary<int, int>();

	private int maxRecipePages
	{
		get
		{
			// For example, 7 recipes over 3 recipe widgets gives ceil(7 / 3) = 3 pages, numbered 0
			// to 2.
			return Mathf.CeilToInt((float)actualRecipes.Count / (float)RingMenuRecipes.Count);
		}
	}

	public void Initialize(List<ProductionManager.Recipe> recipes, List<ProductionManager.Production> productions)
	{
		foreach (ProductionManager.Production production in productions)
		{
			// The remembered slots are dropped if the widget's alpha is below 1 or if any
			// production ID is unknown, so a new or reopened menu lays productions out fresh; an
			// empty production list keeps them.
			if (!(base.gameObject.GetComponent<UIWidget>().alpha >= 1f) || !rememberProductionSlotPosition.ContainsKey(production.ID))
			{
				ClearRememberedProductionSlotPositions();
				break;
			}
		}
		if (actualRecipes != null)
		{
			// The page is kept only if the new list has the same count and contains every old
			// recipe ID; otherwise paging restarts at 0.
			recipePage = ((actualRecipes.Count == recipes.Count && actualRecipes.TrueForAll((ProductionManager.Recipe oldRecipe) => recipes.Exists((ProductionManager.Recipe newRecipe) => oldRecipe.ID == newRecipe.ID))) ? recipePage : 0);
		}
		InputManager.BlockInput = true;
		// The lists are stored before the Show calls because ShowRecipes and ShowProductions read
		// these fields.
		actualRecipes = recipes;
		actualProductions = productions;
		ShowProductions();
		ShowRecipes(recipePage);
		ShowDropAreaSymbol();
		UpdateJumpToBuildingButtons();
	}

	public void ClearRememberedProductionSlotPositions()
	{
		rememberProductionSlotPosition.Clear();
	}

	public void ProduceItem(ProductionManager.Recipe recipe)
	{
		ProductionManager.ProduceItemRequest(recipe);
	}

	public void ShowUpgradeSlots(bool show)
	{
		_hideUpgradeBtns = !show;
	}

	public void OnClickClose()
	{
		GUIRingMenuRecipe.ForceRelease();
		RingMenuRecipes.ForEach(delegate(GUIRingMenuRecipe r)
		{
			r.Dispose();
		});
		NetworkRequests.SendBatchedRequests();
		GameManager.CloseOpenWindow();
	}

	public void PageUp()
	{
		// There is no range check here; ShowRecipes enables ScrollUpButton only while a later page
		// exists, and ScrollDownButton only above page 0.
		ShowRecipes(recipePage + 1);
	}

	public void PageDown()
	{
		ShowRecipes(recipePage - 1);
	}

	public void MoveToNextProductionBuilding()
	{
		Building freeProductionBuilding = ProductionManager.GetFreeProductionBuilding(GameManager.SelectedBuilding, next: true);
		if (freeProductionBuilding != null)
		{
			if (GameManager.SelectedBuilding != null)
			{
				// The previous selection goes back to the Building layer and its loop tween is
				// stopped before the selection changes.
				GameManager.ChangeLayerOfChildren(GameManager.SelectedBuilding.transform, "Building");
				GameManager.SelectedBuilding.StopLoopTween();
			}
			GameManager.SelectedBuilding = freeProductionBuilding;
			GameManager.MoveToNextBuilding(freeProductionBuilding);
			freeProductionBuilding.ClickAction(false);
		}
	}

	public void MoveToPreviousProductionBuilding()
	{
		Building freeProductionBuilding = ProductionManager.GetFreeProductionBuilding(GameManager.SelectedBuilding, next: false);
		if (freeProductionBuilding != null)
		{
			if (GameManager.SelectedBuilding != null)
			{
				GameManager.ChangeLayerOfChildren(GameManager.SelectedBuilding.transform, "Building");
				GameManager.SelectedBuilding.StopLoopTween();
			}
			GameManager.SelectedBuilding = freeProductionBuilding;
			GameManager.MoveToNextBuilding(freeProductionBuilding);
			freeProductionBuilding.ClickAction(false);
		}
	}

	private void UpdateJumpToBuildingButtons()
	{
		// Counts other buildings that are not under construction and share the selected building's
		// BaseType, excluding BaseType "0"; both jump buttons appear if there is at least one.
		List<Building> otherBuildings = BuildingManager.Buildings.FindAll((Building obj) => obj.Data.ID != GameManager.SelectedBuilding.Data.ID && obj.Data.BaseType != "0" && obj.Data.BaseType == GameManager.SelectedBuilding.Data.BaseType && !obj.UnderConstruction);
		NextBuildingButton.gameObject.SetActive(otherBuildings.Count > 0);
		PrevBuildingButton.gameObject.SetActive(otherBuildings.Count > 0);
	}

	private void ShowDropAreaSymbol()
	{
	}

	private void ShowRecipes(int page)
	{
		recipePage = page;
		ScrollUpButton.isEnabled = recipePage < maxRecipePages - 1;
		ScrollDownButton.isEnabled = recipePage > 0;
		for (int i = 0; i < RingMenuRecipes.Count; i++)
		{
			// On page 2 with 3 widgets and 7 recipes, the indices are 6, 7 and 8; the widgets for
			// 7 and 8 are initialized with null.
			int recipeIndex = recipePage * RingMenuRecipes.Count + i;
			if (recipeIndex < actualRecipes.Count)
			{
				RingMenuRecipes[i].Initialize(actualRecipes[recipeIndex], _dropArea, true, null, false);
			}
			else
			{
				RingMenuRecipes[i].Initialize(null, null, true, null, false);
			}
		}
	}

	private void ShowProductions()
	{
		int availableSlots = ProductionManager.GetAvailableSlots(GameManager.SelectedBuilding);
		bool upgradeSlotTaken = _hideUpgradeBtns;
		bool firstProductionShown = false;
		ClearProductionSlots();
		for (int i = 0; i < RingMenuProductions.Count; i++)
		{
			if (i < actualProductions.Count)
			{
				// A remembered ID goes back to its earlier slot; otherwise slot i is used and
				// recorded. Only the first production shown gets PlaySoundCountDown.
				if (actualProductions[i].ID > 0 && rememberProductionSlotPosition.ContainsKey(actualProductions[i].ID))
				{
					RingMenuProductions[rememberProductionSlotPosition[actualProductions[i].ID]].Initialize(actualProductions[i]);
					RingMenuProductions[rememberProductionSlotPosition[actualProductions[i].ID]].PlaySoundCountDown = !firstProductionShown;
				}
				else
				{
					RingMenuProductions[i].Initialize(actualProductions[i]);
					RingMenuProductions[i].PlaySoundCountDown = !firstProductionShown;
					if (actualProductions[i].ID > 0)
					{
						rememberProductionSlotPosition.Add(actualProductions[i].ID, i);
					}
				}
				firstProductionShown = true;
			}
			else if (i >= availableSlots)
			{
				UpgradeManager.Upgrade upgrade = UpgradeManager.GetUpgrade(GameManager.SelectedBuilding.Data.ID.Value);
				if (upgrade != null && !upgradeSlotTaken)
				{
					RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Upgrade);
					upgradeSlotTaken = true;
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

	public void ClearProductionSlots()
	{
		for (int i = 0; i < RingMenuProductions.Count; i++)
		{
			RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Empty);
			RingMenuProductions[i].PlaySoundCountDown = false;
		}
	}

	/// <summary>
	/// Leaves at most one Next marker: every Next slot becomes Empty, then the first Empty slot
	/// becomes Next.
	/// </summary>
	public void UpdateEmptyProductionSlots()
	{
		for (int i = 0; i < RingMenuProductions.Count; i++)
		{
			if (RingMenuProductions[i].state == GUIRingMenuProduction.GUIRingMenuProductionState.Next)
			{
				RingMenuProductions[i].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Empty);
			}
		}
		for (int j = 0; j < RingMenuProductions.Count; j++)
		{
			if (RingMenuProductions[j].state == GUIRingMenuProduction.GUIRingMenuProductionState.Empty)
			{
				RingMenuProductions[j].Initialize(GUIRingMenuProduction.GUIRingMenuProductionState.Next);
				break;
			}
		}
	}

	public override void Close()
	{
		base.Close();
		// Undoes the input block that Initialize set.
		InputManager.BlockInput = false;
		NoticeManager.Instance.UpdateTimer = 0f;
	}
}
