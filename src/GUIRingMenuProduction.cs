/*
 * Drives one production slot in a building's ring menu. It shows running or finished work (a
 * product or a tree decoration) with icon, countdown, progress bar and finish particles, or else
 * an empty, next-recipe preview, upgrade or hidden slot. Initialize(state) hides the optional
 * widgets and turns on what the chosen state needs. The data overloads store the production or
 * tree first, because that call reads it. Update then polls each frame, either refreshing timers
 * through UpdateInfo or mirroring the recipe pressed in GUIRingMenuRecipe, while click handlers
 * forward actions to the managers and dialogs.
 */
using UnityEngine;
using Circus.Dialogs;

public class GUIRingMenuProduction : MonoBehaviour
{
	[SerializeField]
	private UISprite icon;
	
	[SerializeField]
	private UIWidget timeDisplay;
	
	[SerializeField]
	private UILabel timeText;

	[SerializeField]
	private UIProgressBar progressBar;
	
	[SerializeField]
	private UIButton buttonProgressBar;
	
	[SerializeField]
	private UIButton buttonInstantFinish;
	
	[SerializeField]
	private ParticleSystem particleFinish;
	
	[SerializeField]
	private UISprite spritePlus;
	
	[SerializeField]
	private GameObject containerNextProduction;
	
	[SerializeField]
	private UILabel labelNextProductionTime;
	
	[SerializeField]
	private UILabel labelNextProductionExp;
	
	[SerializeField]
	private UILabel labelNextProductionItem;
	
	[SerializeField]
	private UISprite spriteNextProductionItem;
	
	[SerializeField]
	private UIButton buttonAbortProduction;
	
	[SerializeField]
	private UIButton buttonSellAnimal;

	[SerializeField]
	private UISprite spriteEmptySlotGraphic;

	/// <summary>
	/// Production shown in Product state; it counts as running work only when its ID is zero or
	/// more, so a record with a negative ID gets no timer or instant-finish button.
	/// </summary>
	private ProductionManager.Production dataProduction;
	
	/// <summary>
	/// Tree shown in Decoration state; SetActive prefers it over dataProduction when both are set.
	/// </summary>
	private DecorationManager.TreeDecoration dataTree;
	
	/// <summary>
	/// Interaction gate set through SetActive; when false, buttons stay disabled, finish particles
	/// stay off and an Upgrade slot hides itself.
	/// </summary>
	private bool isEnabled = true;
	
    /// <summary>
    /// Reset to -1 by Initialize(state) and set once by UpdateInfo to the item ID when the
    /// remaining duration first reaches zero.
    /// </summary>
    public int LastProducedItemID;
    /// <summary>
    /// When true, each change of the countdown text plays the timer sound, which is at most once
    /// per displayed second.
    /// </summary>
    public bool PlaySoundCountDown;

    /// <summary>
    /// Current mode; Update uses it to choose between refreshing timers and previewing the chosen
    /// recipe.
    /// </summary>
    public GUIRingMenuProductionState state; 
	
	public enum GUIRingMenuProductionState
	{
		Product,
		Decoration,
		Empty,
		Next,
		Upgrade,
		None
	}
	
	private void Awake()
	{
		// Finish particles start hidden until UpdateInfo sees finished work on an enabled slot.
		this.particleFinish.gameObject.SetActive(false);
	}
	
	public void Initialize(GUIRingMenuProductionState state)
	{		
		// Cleared so that UpdateInfo records the item again for the newly shown content.
		LastProducedItemID = -1;
		this.state = state;
		
		base.gameObject.SetActive(true);
		
		// Optional widgets are hidden first so each state turns on only its own and nothing from
		// the previous state lingers.
		this.progressBar.gameObject.SetActive(false);
		this.timeDisplay.gameObject.SetActive(false);
		this.spritePlus.gameObject.SetActive(false);
		this.icon.gameObject.SetActive(false);
		this.particleFinish.gameObject.SetActive(false);
		this.containerNextProduction.SetActive(false);
		this.buttonAbortProduction.gameObject.SetActive(false);
		buttonSellAnimal.gameObject.SetActive(false);
		spriteEmptySlotGraphic.gameObject.SetActive(false);
		
		// Undoes the 1.4 enlargement that CheckForChosenRecipe applies while a next-production
		// preview is open.
		transform.localScale = Vector3.one;
		
		switch(state)
		{
			case GUIRingMenuProductionState.Product:
			case GUIRingMenuProductionState.Decoration:
				// Reads the data assigned before this call; without data the slot shows only icon,
				// bar and particles, with its buttons disabled.
				bool isProductionOrTreeProgress = ((this.dataProduction != null && this.dataProduction.ID >= 0) || this.dataTree != null);
				
				this.progressBar.gameObject.SetActive(true);
				this.timeDisplay.gameObject.SetActive(isProductionOrTreeProgress);
				this.icon.gameObject.SetActive(true);
				this.particleFinish.gameObject.SetActive(isEnabled);
				this.buttonInstantFinish.gameObject.SetActive(isProductionOrTreeProgress);
			
				this.buttonProgressBar.isEnabled = (isEnabled && isProductionOrTreeProgress);
				this.buttonInstantFinish.isEnabled = (isEnabled && isProductionOrTreeProgress);
				this.buttonAbortProduction.isEnabled = (isEnabled && isProductionOrTreeProgress);
			
				break;
			
			case GUIRingMenuProductionState.Empty :
				// Empty and Next drop any held data so SetActive and UpdateInfo no longer treat
				// the slot as busy; the sell button appears only for stables.
				this.dataProduction = null;
				this.dataTree = null;
				buttonSellAnimal.gameObject.SetActive(GameManager.SelectedBuilding is BuildingStable);
				SetGraphicForEmptySlot();
				break;
			
			case GUIRingMenuProductionState.Next :
				this.dataProduction = null;
				this.dataTree = null;
				buttonSellAnimal.gameObject.SetActive(GameManager.SelectedBuilding is BuildingStable);
				SetGraphicForEmptySlot();
				break;
			
			case GUIRingMenuProductionState.Upgrade :
				this.dataProduction = null;
				this.dataTree = null;
				
				if(this.isEnabled)
				{
					this.spritePlus.gameObject.SetActive(true);
				}
                else
                {
                    // hide upgrade sign it is disabled
                    gameObject.SetActive(false);
                }
				break;
			
			case GUIRingMenuProductionState.None :
				this.dataProduction = null;
				this.dataTree = null;
				base.gameObject.SetActive(false);
			break;
		}	
	}
	
	public void Initialize(ProductionManager.Production production)
	{
		// Must be set before the state call, which reads it to decide whether timer and buttons
		// appear.
		this.dataProduction = production;
		this.Initialize(GUIRingMenuProductionState.Product);
		// Icon sprite name is Icon_ plus the item ID, e.g. item 12 uses Icon_12.
		this.icon.spriteName = "Icon_" + production.ItemID;
		// Fills timer, bar and buttons at once instead of waiting for the next Update.
		UpdateInfo();
	}
	
	public void Initialize(DecorationManager.TreeDecoration tree)
	{
		// Set before the state call for the same reason as in the production overload.
		this.dataTree = tree;
		this.Initialize(GUIRingMenuProductionState.Decoration);
		this.icon.spriteName = "Icon_" + tree.ItemID;
		UpdateInfo();
	}
	
	/// <summary>
	/// Collects a decoration item or a finished production; a successful production collect turns
	/// the slot Empty and has both ring and booth menus recount their empty slots.
	/// </summary>
	public void OnClickCollect()
	{	
		// prevent fast clicking
		if (NetworkRequests.RequestBatchInProgress)
        {
            // While a request batch runs, the click is ignored only if this slot holds a
            // production and some production in the same building still has time left; otherwise
            // the collect goes ahead.
            if (this.dataProduction != null && ProductionManager.Productions.Find((obj) => { return (obj.BuildingID == this.dataProduction.BuildingID) && obj.Duration >  0;  }) != null)
            {
                return;
            }
        }

		if (this.state == GUIRingMenuProductionState.Decoration)
		{
			DecorationManager.CollectDecorationItemRequest();
		}
		else
		{
			// CollectItemRequest reports whether the collect started; only then is the slot
			// cleared, so a refused collect leaves the product shown.
			if(ProductionManager.CollectItemRequest(this.dataProduction, null))
			{
				this.Initialize(GUIRingMenuProductionState.Empty);
				
				GameManager.GetGUIElement<GUIRingMenu>().UpdateEmptyProductionSlots();
				GameManager.GetGUIElement<GUIBoothMenu>().UpdateEmptyProductionSlots();
			}
		}
	}
	
	public void OnClickFinishInstant()
	{
		// prevent fast clicking
		if (NetworkRequests.RequestBatchInProgress)
            return;

		// Asks the decoration or production manager for the instant-finish cost of what this slot
		// shows.
		if (this.state == GUIRingMenuProductionState.Decoration)
		{
			DecorationManager.GetInstantFinishProductionCostRequest(this.dataTree);
		}
		else
		{				
			ProductionManager.GetInstantFinishProductionCostRequest(this.dataProduction);
		}
	}
	
	public void OnClickAbort()
	{
		// Both menus forget their remembered slot positions before the cancel dialog opens for
		// this production.
		GUIRingMenu ringMenu = (GUIRingMenu)GameManager.GetGUIElement(typeof(GUIRingMenu));
		ringMenu.ClearRememberedProductionSlotPositions();
		GUIBoothMenu boothMenu = (GUIBoothMenu)GameManager.GetGUIElement(typeof(GUIBoothMenu));
		boothMenu.ClearRememberedProductionSlotPositions();
		
		((GUICancelProduction)GameManager.GetGUIElement(typeof(GUICancelProduction))).Initialize(dataProduction);
	}
	
	public void OnClickSellAnimal()
	{
		ProductionManager.InitializeSellAnimalMenuRequest();
	}
	
	public void OnClickUpgrade()
	{
		GUIRingMenu ringMenu = (GUIRingMenu)GameManager.GetGUIElement(typeof(GUIRingMenu));
		ringMenu.ClearRememberedProductionSlotPositions();
		GUIBoothMenu boothMenu = (GUIBoothMenu)GameManager.GetGUIElement(typeof(GUIBoothMenu));
		boothMenu.ClearRememberedProductionSlotPositions();
		
		UpgradeManager.InitializeMenu();
	}
	
	/// <summary>
	/// Stores the flag and rebuilds the slot from what it holds, tree first, then production, then
	/// the bare state, so buttons and particles are re-evaluated under the new flag.
	/// </summary>
	public void SetActive(bool active) 
	{		
		this.isEnabled = active;
		
		if(this.dataTree != null)
		{
			this.Initialize(this.dataTree);
		}
		else if (this.dataProduction != null)
		{
			this.Initialize(this.dataProduction);
		}
		else
		{
			this.Initialize(this.state);
		}

		// Applied after the rebuild and overriding it; in Product or Decoration the next
		// UpdateInfo turns particles off again while work is still running.
		particleFinish.gameObject.SetActive(active);
	}
	
	public void SetInTutorial(bool inTutorial)
	{
		// Tutorial mode is the slot disabled.
		this.SetActive(!inTutorial);
	}
	
	/// <summary>
	/// Polls every frame: running or finished work refreshes its timer, and a Next slot mirrors the
	/// recipe being pressed.
	/// </summary>
	private void Update()
	{
		if(state == GUIRingMenuProductionState.Product || state == GUIRingMenuProductionState.Decoration)
		{
			this.UpdateInfo();
		}
		else if(state == GUIRingMenuProductionState.Next)
		{
			CheckForChosenRecipe();			
		}
		
	}
	
	/// <summary>
	/// Brings the widgets in line with the remaining duration; most widgets are written only when
	/// their value differs, so the per-frame call avoids needless updates and the sound fires only
	/// on real text changes.
	/// </summary>
	private void UpdateInfo()
	{
		if(this.dataTree != null || (this.dataProduction != null && this.dataProduction.ID >= 0))
		{		
			bool isDecoration = (this.state == GUIRingMenuProductionState.Decoration);	
			// Both sources give remaining seconds in Duration; zero or less means finished.
			double duration = isDecoration ? this.dataTree.Duration : this.dataProduction.Duration;
			
			bool isProductionOrDecorationInProgress = duration > 0.0;
			// Instant finish and abort are offered only with more than 10 seconds left; at 8
			// seconds both are withdrawn.
			bool enabledCostButton 	= (duration > 10);
			
			if (!isProductionOrDecorationInProgress && LastProducedItemID<0)
            {
                // this must have be complete
                LastProducedItemID = (dataTree != null) ? dataTree.ItemID : dataProduction.ItemID;
            }
			
			//Enable or Disable timer info
			if(this.timeDisplay.gameObject.activeSelf != isProductionOrDecorationInProgress)
			{
                // When the countdown has just ended while the finish-immediately dialog is open,
                // that dialog is closed if it holds no production or this same production.
                if (this.timeDisplay.gameObject.activeSelf && !isProductionOrDecorationInProgress &&
                    GameManager.GetGUIElement<GUIFinishImmediately>().gameObject.activeSelf)
                {
                    if ((GameManager.GetGUIElement<GUIFinishImmediately>().Production == null) || 
                        (dataProduction != null && GameManager.GetGUIElement<GUIFinishImmediately>().Production.ID == dataProduction.ID))
                    {
                        GameManager.GetGUIElement<GUIFinishImmediately>().Close();
                    }
                }
                
                this.timeDisplay.gameObject.SetActive(isProductionOrDecorationInProgress);
			}
			
			if(this.buttonInstantFinish.isEnabled != enabledCostButton)
			{
				this.buttonInstantFinish.isEnabled = enabledCostButton;
			}
			
			if(isProductionOrDecorationInProgress) //Update time display
			{
				// Cast to whole seconds, so the text and sound change once per second.
				string timeString = TimeAddon.ConvertSecondsToTimeString((int)duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
				
				if(this.timeText.text != timeString)
				{
					if (PlaySoundCountDown)
						AudioManager.PlaySound(AudioManager.Instance.SoundTimeCounter);
					
					this.timeText.text = timeString;
				}
			}
			
			//Enable or Disable particle animation
			if(this.particleFinish.gameObject.activeSelf == isProductionOrDecorationInProgress)
			{				
				this.particleFinish.gameObject.SetActive(!isProductionOrDecorationInProgress && this.isEnabled);
			}
						
			// Example: 30 seconds remaining with Started 90 gives 1 - 30/120 = 0.75. For
			// productions this needs Started to hold a value.
			this.progressBar.    value = (float)(1.0 - (duration / (duration + ((isDecoration) ? this.dataTree.Started : this.dataProduction.Started.Value))));
			
			// The progress-bar button is clickable only once the work is finished.
			if(this.buttonProgressBar.isEnabled == isProductionOrDecorationInProgress)
			{
				this.buttonProgressBar.isEnabled = !isProductionOrDecorationInProgress;
			}
			
			this.buttonAbortProduction.gameObject.SetActive(this.state == GUIRingMenuProductionState.Product && enabledCostButton);
			
			// A disabled slot overrides the button choices made above.
			if(!this.isEnabled)
			{
				this.buttonInstantFinish.isEnabled = false;
				this.buttonProgressBar.isEnabled = false;
				this.buttonAbortProduction.isEnabled = false;
			}
		}
		else
		{
			// No running work: timer and instant finish are hidden, buttons disabled and the bar
			// emptied.
			this.timeDisplay.gameObject.SetActive(false);
			this.buttonInstantFinish.gameObject.SetActive(false);
			this.buttonProgressBar.isEnabled = false;
			this.buttonInstantFinish.isEnabled = false;
			this.buttonAbortProduction.isEnabled = false;
			
			this.progressBar.value = 0;
		}
	}
	
	/// <summary>
	/// Mirrors GUIRingMenuRecipe.ActualChosenRecipe, which a recipe sets while pressed or dragged
	/// and clears again on release.
	/// </summary>
	private void CheckForChosenRecipe()
	{
		if(GUIRingMenuRecipe.ActualChosenRecipe != null)
		{
			if(spriteEmptySlotGraphic.gameObject.activeInHierarchy)
			{
				// Empty-slot art fades to 20/255 behind the preview and returns to 100/255 when
				// the preview closes.
				spriteEmptySlotGraphic.alpha = 20f/255f;	
			}
			if(!this.containerNextProduction.activeSelf)
			{
				this.containerNextProduction.SetActive(true);
				// Enlarged only on the frame the preview opens; Initialize(state) resets the scale
				// to 1.
				transform.localScale = Vector3.one * 1.4f;

			}
			
			// Labels are rewritten every frame while a recipe is chosen, so switching recipes
			// updates them at once.
			this.labelNextProductionTime.text = TimeAddon.ConvertSecondsToTimeString(GUIRingMenuRecipe.ActualChosenRecipe.Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
			this.labelNextProductionExp.text = GUIRingMenuRecipe.ActualChosenRecipe.Item.HarvestExp.ToString();
			this.labelNextProductionItem.text = GUIRingMenuRecipe.ActualChosenRecipe.Item.Amount.ToString();
			this.spriteNextProductionItem.spriteName = "Icon_" + GUIRingMenuRecipe.ActualChosenRecipe.Item.ID;
		}
		else
		{
			if(this.containerNextProduction.activeSelf)
			{
				if(spriteEmptySlotGraphic.gameObject.activeInHierarchy)
				{
					spriteEmptySlotGraphic.alpha = 100f/255f;	
				}
				transform.localScale = Vector3.one;
				this.containerNextProduction.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Shows a faint placeholder: for a stable, Icon_a_ plus the ID of the animal whose BuildingID
	/// matches the selected building; otherwise Icon_b_ plus the building type. With no selected
	/// building or no matching animal the graphic stays hidden from Initialize.
	/// </summary>
	private void SetGraphicForEmptySlot()
	{
		if(GameManager.SelectedBuilding != null)
		{
			if(GameManager.SelectedBuilding is BuildingStable)
			{
				ProductionManager.Animal animal = ProductionManager.Animals.Find((obj)=>{ return obj.BuildingID == GameManager.SelectedBuilding.Data.ID.Value; });
				if(animal != null)
				{
					spriteEmptySlotGraphic.gameObject.SetActive(true);
					spriteEmptySlotGraphic.alpha = 100f/255f;
					spriteEmptySlotGraphic.spriteName = "Icon_a_" + animal.ID;
				}
			}
			else
			{
				spriteEmptySlotGraphic.gameObject.SetActive(true);
				spriteEmptySlotGraphic.alpha = 100f/255f;
				spriteEmptySlotGraphic.spriteName = "Icon_b_" + GameManager.SelectedBuilding.Data.Type;
			}
		}
	}
}
