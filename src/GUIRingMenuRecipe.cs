/*
 * Presents one recipe in a ring menu as a draggable item. A plain recipe shows the player's stock
 * of its product; a booth recipe shows a fill bar of booth inventory against capacity, flying-in
 * icons and an upgrade hint when the booth is nearly full. Pressing shows the ingredient icons and
 * publishes the recipe in the static ActualChosenRecipe that production slots preview. A tap
 * moving under 10 pixels, or a drag released on DropArea, runs ReleasedInAreaAction and asks
 * GUIBoothMenu to produce the item; the handlers rely on Data and DropArea set by Initialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Circus.Dialogs;

public class GUIRingMenuRecipe : UIDragDropItem
{    
    [SerializeField]
	private UISprite icon;
	
	[SerializeField]
	private UILabel labelAmount;

	[SerializeField]
	private UISprite fillSprite;
	
	[SerializeField]
	private UnityEngine.Color colorNotEnoughItems;
	
	[SerializeField]
	private UnityEngine.GameObject glowEffect;
	
	[SerializeField]
	private UISprite spriteLock;
	
	/// <summary>
	/// One display slot per ingredient; a recipe with more ingredients than slots shows only the
	/// first ones.
	/// </summary>
	[SerializeField]
	private List<IngredientElement> ingredientElements = new List<IngredientElement>();	
	
	[SerializeField]
	private GameObject upgradeIcon;

	[SerializeField]
	private TweenScale tweenScale;

	[SerializeField]
	private AudioClip soundClick;

	[HideInInspector]
	public ProductionManager.Recipe Data;
	
	[HideInInspector]
	public GameObject DropArea;
	
	/// <summary>
	/// Executed before GUIBoothMenu.ProduceItem when production starts.
	/// </summary>
	[HideInInspector]
	public EventDelegate ReleasedInAreaAction;
	
	/// <summary>
	/// Time.time of a press that can still become a tap; zero means none, and drag start or move
	/// resets it.
	/// </summary>
	private float onClickTime = 0;
	private Vector3 onClickMousePosition = Vector3.zero;
	private float lastFlyingDisplayTimer;
	
	/// <summary>
	/// Shared by all recipes: each drag adds its item and StartProduction removes it, which
	/// ForceRelease depends on.
	/// </summary>
	private static readonly List<GUIRingMenuRecipe> actualDraggingRecipe = new List<GUIRingMenuRecipe>();

    public int RecipeID
    {
        get
        {
			// -1 when no recipe is set.
			return this.Data != null ? this.Data.ID : -1;
        }
    }
	
	[System.Serializable]
	private class IngredientElement
	{
		[SerializeField]
		private UISprite icon;
		
		[SerializeField]
		private UISprite background;

		public void ChangeIcon(int itemID)
		{
			this.icon.spriteName = "Icon_" + itemID;
		}
		
		public void ChangeBackground(bool hasItem)
		{
			// Sprite name is the background object's own name plus a suffix, e.g. an object named
			// Bg becomes Bg_Enabled or Bg_Disabled.
			this.background.spriteName = this.background.name + (hasItem ? "_Enabled":"_Disabled");
		}

		public void Show()
		{
			this.background.gameObject.SetActive(true);
		}
		
		public void Hide()
		{
			this.background.gameObject.SetActive(false);
		}
	}
	
	private bool enoughItems
    {
        get
        {
            // True when every ingredient has a stock entry above zero, so one unit is enough; a
            // recipe with no ingredients counts as satisfied.
            return this.Data.Ingredients.TrueForAll(ingredient => ProductionManager.Items.Find(item => ((item.ID == ingredient.ID) && (item.Amount > 0))) != null);
        }
    }

    private bool enoughLevel
    {
        get
        {
            return this.Data.Level <= GameManager.Player.Level;
        }
    }

	/// <summary>
	/// Booth whose inventory feeds the fill bar; set only in booth mode.
	/// </summary>
	private int boothBuildingID;
	
	/// <summary>
	/// Amount the fill bar last animated to; a new animation starts only when inventory grows past
	/// it or drops to zero.
	/// </summary>
	private int currentAmount;
	
	/// <summary>
	/// Runs on ProductionManager.instance, so deactivating this item does not stop it; it is
	/// stopped explicitly before a replacement starts.
	/// </summary>
	private Coroutine boothFillAnimation;

    /// <summary>
    /// Set by ShowIngredients and cleared by HideIngredients; production slots read it every frame.
    /// </summary>
    public static ProductionManager.Recipe ActualChosenRecipe { get; private set; }
	
	public void Initialize(ProductionManager.Recipe recipe, UIWidget dropArea, bool wasFirstInitialization = true, int? boothBuildingID = null, bool playFullSlotFillAnimation = false)
	{
		// Removes the previous tooltip and chosen recipe before the new setup.
		Dispose ();
		HideIngredients();
		if(recipe != null)
		{	
			this.gameObject.SetActive(true);
			
			this.Data = recipe;
			this.icon.spriteName = "Icon_" + recipe.Item.ID;
            this.DropArea = dropArea.gameObject;
			// Icon is tinted unless the level is reached and every ingredient is in stock.
			this.icon.color = enoughLevel && enoughItems ? Color.white :colorNotEnoughItems;
			
			if(!enoughLevel)
			{
				spriteLock.gameObject.SetActive(true);
				// Tooltip text is the translated hint with {0} replaced by the required level;
				// Dispose removes it on the next Initialize.
				_caster = icon.gameObject.AddComponent<TooltipCaster>();
				_caster.Text = TranslationManager.GetTranslation("hint_requiredLevel").Replace("{0}", Data.Level.ToString());
				_caster.Direction = GUITooltip.Direction.Center;
				_caster.Offset = new Vector2(0, -70);
			}
			else
			{
				spriteLock.gameObject.SetActive(false);
			}
			
			this.labelAmount.gameObject.SetActive(enoughLevel);
			if(upgradeIcon != null)
			{
				upgradeIcon.SetActive(false);
			}
			
			if(enoughLevel)
			{
				// Plain mode: without a booth ID or fill sprite the label shows the player's stock
				// of the product, or 0.
				if(!boothBuildingID.HasValue || fillSprite == null) //Init without Special Behaviour
				{
					this.labelAmount.text = (ProductionManager.Items.Find((obj)=>{return obj.ID == recipe.Item.ID;}).Amount > 0 )?ProductionManager.Items.Find((obj)=>{return obj.ID == recipe.Item.ID;}).Amount.ToString():"0";
				}
				else //Booth Behaviour
				{
					// Unknown booths stop here, leaving the fill bar and base.enabled as they
					// were.
					if(!ProductionManager.BoothSetup.ContainsKey(boothBuildingID.Value)){return;}
					
					this.boothBuildingID = boothBuildingID.Value;
					
					// First setup and full-slot animations restart from an empty bar.
					if(wasFirstInitialization || playFullSlotFillAnimation)
					{
						currentAmount = 0;
						fillSprite.fillAmount = 0;
					}
					
					int amount = 0;
					if(ProductionManager.BoothSetup[boothBuildingID.Value].Inventory != null && 
						ProductionManager.BoothSetup[boothBuildingID.Value].Inventory.Find((obj)=> {return obj.ID == recipe.Item.ID;})!=null)
					{
						amount =  ProductionManager.BoothSetup[boothBuildingID.Value].Inventory.Find((obj)=> {return obj.ID == recipe.Item.ID;}).Amount;
					}
					
					
					// Inactive items skip the animation, and currentAmount then keeps its old
					// value.
					if(gameObject.activeSelf)
					{
						if(amount > currentAmount || amount == 0)
						{
							// A running fill animation is stopped before the new one, except on
							// first initialization.
							if(boothFillAnimation != null && !wasFirstInitialization)
							{
								ProductionManager.instance.StopCoroutine(boothFillAnimation);
							}
							boothFillAnimation = ProductionManager.instance.StartCoroutine(SetNewAmountWithGlow(amount, wasFirstInitialization, playFullSlotFillAnimation));
							currentAmount = amount;
						}
					}
					
					
					//Check if there is still enough space in the booth
					
					int productionAmount = 0;
					
					// Reserved space is the count of this item's productions in the booth times
					// the recipe yield.
					if(ProductionManager.Productions.Find((obj)=>{return (obj.BuildingID == boothBuildingID) && (boothBuildingID!= null) && (obj.ItemID == recipe.Item.ID);}) !=null)
					{
						productionAmount = ProductionManager.Productions.FindAll((obj)=>{ return (obj.BuildingID == boothBuildingID) && (boothBuildingID!= null) && (obj.ItemID == recipe.Item.ID);}).Count*recipe.Item.Amount;
					}
					
					// Example: capacity 20, 12 in stock and two productions of 3 give 18; 18 < 20
					// keeps the recipe usable, but 18 > 20 - 3 shows the upgrade hint since
					// another batch would not fit.
					if(amount + productionAmount >= ProductionManager.BoothSetup[this.boothBuildingID].Capacity)
					{
						icon.color = colorNotEnoughItems;
						if(!spriteLock.gameObject.activeSelf)//Ugly hack to make it only work on the ringmenu
						{
							gameObject.GetComponent<BoxCollider>().enabled = false;
						}
					}
					else
					{
						icon.color = enoughLevel && enoughItems ? Color.white : colorNotEnoughItems;
						gameObject.GetComponent<BoxCollider>().enabled = true;
					}
					
					if(amount > 0 && amount + productionAmount > ProductionManager.BoothSetup[this.boothBuildingID].Capacity - recipe.Item.Amount)//if there is not enough space for one item anymore
					{
						// The hint appears only if the booth has some upgrade cost in items, money
						// or coins.
						if(ProductionManager.BoothSetup[this.boothBuildingID].UpgradeCostItems.Count > 0 || 
							ProductionManager.BoothSetup[this.boothBuildingID].UpgradeCostMoney > 0 ||
							ProductionManager.BoothSetup[this.boothBuildingID].UpradeCostCoins > 0)//And you are able to upgrade it
						{
							this.upgradeIcon.SetActive(true);
							this.upgradeIcon.GetComponent<TweenAlpha>().enabled = true;
							this.upgradeIcon.GetComponent<TweenAlpha>().ResetToBeginning();
							this.upgradeIcon.GetComponent<TweenAlpha>().PlayForward();
						}				
					}
				}
				
			}
			else if(this.fillSprite != null)//Added just for the Booth ring menu to support the lock behaviour
			{
				this.fillSprite.fillAmount = 0;
				if(!spriteLock.gameObject.activeSelf)
				{
					gameObject.GetComponent<BoxCollider>().enabled = false;
				}
			}
			
			
			
			base.enabled = enoughLevel;
		}
		else
		{
			this.Data = null;
			this.gameObject.SetActive(false);
			this.spriteLock.gameObject.SetActive(false);
			this.labelAmount.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Animates the booth bar toward 0.07 + amount / capacity * 0.85, so an empty booth shows 0.07,
	/// a full one 0.92 and 10 of 20 gives 0.495. It takes one of three paths: an in-game rise above
	/// the label's number, a start animation from zero, or an instant set.
	/// </summary>
	public IEnumerator SetNewAmountWithGlow(float amount, bool wasFirstInitialization, bool playFullSlotFillAnimation)
	{
		float oldFillAmount = fillSprite.fillAmount;
		fillSprite.fillAmount = 0;
		//In-Game Behaviour
		if(!playFullSlotFillAnimation && !wasFirstInitialization && int.Parse(labelAmount.text) < amount)
		{
			float oldValue = oldFillAmount;
			float newValue = 0.07f + (amount/ProductionManager.BoothSetup[boothBuildingID].Capacity) * 0.85f;
			
			fillSprite.fillAmount = oldFillAmount;
			
			// One flying icon per unit of recipe yield travels from the selected building to this
			// item, each calling GlowAndWobble on arrival.
			Transform fromTransform = GameManager.SelectedBuilding.transform;
			for (int rewardIndex = 0; rewardIndex < Data.Item.Amount; rewardIndex++)
			{
				ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform, 1, "Icon_" + Data.Item.ID, transform, new Vector2(70f, 70f), 0.5f, false, new EventDelegate(GlowAndWobble));
			}
			labelAmount.text = amount > 0 ? amount.ToString() : "0";

			// Waits for the flying icons, then eases from the old fill to the new one over two
			// seconds.
			yield return new WaitForSeconds(1.3f);
			
			AnimationCurve curve = AnimationCurve.EaseInOut(0, oldValue, 2f, newValue);
			float timer = 0;
			while(timer <2f)
			{
				timer+=Time.deltaTime;
				fillSprite.fillAmount = curve.Evaluate(timer);
				yield return new WaitForEndOfFrame();
			}
		}
		//Recipe Start Behaviour
		else if(playFullSlotFillAnimation || wasFirstInitialization)
		{
			labelAmount.text = amount > 0 ? amount.ToString() : "0";
			float oldValue = 0f;
			// Start path: eases from empty over one second.
			float newValue = 0.07f + (amount/ProductionManager.BoothSetup[boothBuildingID].Capacity) * 0.85f;
			
			AnimationCurve curve = AnimationCurve.EaseInOut(0, oldValue, 1f, newValue);
			float timer = 0;
			while(timer <1f)
			{
				timer+=Time.deltaTime;
				fillSprite.fillAmount = curve.Evaluate(timer);
				yield return new WaitForEndOfFrame();
			}
		}
		else
		{
			labelAmount.text = amount > 0 ? amount.ToString() : "0";
			fillSprite.fillAmount = 0.07f + (amount/ProductionManager.BoothSetup[boothBuildingID].Capacity) * 0.85f;
		}

		yield return null;
	}
	
	
	/// <summary>
	/// Each tween restarts only when not already enabled, so several icons landing together do not
	/// restart a playing effect.
	/// </summary>
	private void GlowAndWobble()
	{
		if(!glowEffect.GetComponent<TweenAlpha>().enabled)
		{
			glowEffect.GetComponent<TweenAlpha>().enabled = true;
			glowEffect.GetComponent<TweenAlpha>().ResetToBeginning();
			glowEffect.GetComponent<TweenAlpha>().PlayForward();
		}		

		if(!glowEffect.GetComponent<TweenRotation>().enabled)
		{
			glowEffect.GetComponent<TweenRotation>().enabled = true;
			glowEffect.GetComponent<TweenRotation>().ResetToBeginning();
			glowEffect.GetComponent<TweenRotation>().PlayForward();
		}
		
		if(tweenScale != null && !tweenScale.enabled)
		{
			tweenScale.enabled = true;
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
	}

	public void OnClickUpgradeRecipeSlot()
	{
		UpgradeManager.UpgradeBoothCapacity();
	}
	
	/// <summary>
	/// Any press first clears the ingredient view; pressing down shows it again, plays the click
	/// sound and records a tap start.
	/// </summary>
	protected override void OnPress(bool isDown)
	{
		base.OnPress(isDown);
		
		HideIngredients();
		
		if(isDown)
		{
			ShowIngredients();
			AudioManager.PlaySound(soundClick);
			
			// A value near zero means no tap is pending; otherwise the first press time and
			// position are kept.
			if(Math.Abs(this.onClickTime) < 0.1f)
			{
				this.onClickTime = Time.time;
				this.onClickMousePosition = Input.mousePosition;
			}
		}
	}
	
	private void OnClick()
	{
		HideIngredients();
		
		if(this.onClickTime > 0)
		{
			// A release within 10 pixels of the press point counts as a tap and produces as if
			// dropped on DropArea.
			if(Vector2.Distance(Input.mousePosition, this.onClickMousePosition) < 10f)
			{
				StartProduction(this.DropArea);
			}
		}
		
		this.onClickTime = 0;
	}

    /// <summary>
    /// Releases every item still marked as dragging. The loop ends only because StartProduction,
    /// reached through OnDragDropRelease, removes each item; a null entry at the front stops it
    /// early.
    /// </summary>
    public static void ForceRelease()
    {
        // some issue with drag and drop release
        if(actualDraggingRecipe != null)
        {
            while (actualDraggingRecipe.Count>0 && actualDraggingRecipe[0] != null)
            {
                actualDraggingRecipe[0].OnDragDropRelease(actualDraggingRecipe[0].gameObject);
            }
        }
    }
	
	protected override void OnDragDropStart()
	{
		// A drag can never also count as a tap.
		this.onClickTime = 0;

		actualDraggingRecipe.Add(this);

		ShowIngredients();
		base.OnDragDropStart();
	}
	
	protected override void OnDragDropMove(Vector2 delta)
	{
		this.onClickTime = 0;
		
		// Highlights the selected building while the pointer is over DropArea and clears the
		// highlight otherwise.
		if(CameraController.UIElementUnderTouchOfMouse == DropArea)
		{
			HighlightBuilding();
		}
		else
		{
			ResetHighlightAtBuilding();
		}
		
		base.OnDragDropMove(delta);
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		StartProduction(surface);
		
		HideIngredients();
		
		base.OnDragDropRelease(surface);
	}
	
	/// <summary>
	/// Shared end of tap and drop: it plays DropArea's scale tween in reverse and leaves the
	/// dragging list. Only a drop on DropArea with the level met runs ReleasedInAreaAction and then
	/// GUIBoothMenu.ProduceItem; the highlight is reset in every case.
	/// </summary>
	private void StartProduction(GameObject surface)
	{
		this.DropArea.GetComponent<TweenScale>().PlayReverse();

		actualDraggingRecipe.Remove(this);

		HideIngredients();
		
		if(surface == this.DropArea && enoughLevel)
		{
			this.ReleasedInAreaAction.Execute();
			
			//Create new Item
			GUIBoothMenu menu = (GUIBoothMenu)GameManager.GetGUIElement(typeof(GUIBoothMenu));
			menu.ProduceItem(this.Data);
		}
		
		ResetHighlightAtBuilding();
	}
	
	/// <summary>
	/// Publishes this recipe as chosen and fills ingredient slots in order, with an enabled
	/// background when at least one of that ingredient is in stock; spare slots are hidden.
	/// </summary>
	private void ShowIngredients()
	{
		ActualChosenRecipe = this.Data;
		
		for(int i = 0; i < this.ingredientElements.Count; i++)
		{
			if(i < this.Data.Ingredients.Count)
			{
				this.ingredientElements[i].Show();
				this.ingredientElements[i].ChangeIcon(this.Data.Ingredients[i].ID);
				
				ProductionManager.Item item = ProductionManager.Items.Find((obj)=>{ return obj.ID == this.Data.Ingredients[i].ID;});
				
				this.ingredientElements[i].ChangeBackground(item != null && item.Amount > 0);
			}
			else
			{
				this.ingredientElements[i].Hide();
			}
		}
	}
	
	private void HideIngredients()
	{
		ActualChosenRecipe = null;
		this.ingredientElements.ForEach(obj => obj.Hide());
	}
	
	/// <summary>
	/// Fields, stables and production buildings each highlight themselves; other selected buildings
	/// get no highlight.
	/// </summary>
	private void HighlightBuilding()
	{
		if(GameManager.SelectedBuilding is BuildingField)
		{
			((BuildingField)GameManager.SelectedBuilding).HighlightFieldForProduction();
		}
		else if(GameManager.SelectedBuilding is BuildingStable)
		{
			((BuildingStable)GameManager.SelectedBuilding).HighlightAnimalForProduction();
		}
        else if (GameManager.SelectedBuilding is BuildingProduction)
        {
            ((BuildingProduction)GameManager.SelectedBuilding).HighlightBuildingForProduction();
        }
	}
	
	private void ResetHighlightAtBuilding()
	{
		if(GameManager.SelectedBuilding is BuildingField)
		{
			((BuildingField)GameManager.SelectedBuilding).ResetHighlightForProduction();
		}
		else if(GameManager.SelectedBuilding is BuildingStable)
		{
			((BuildingStable)GameManager.SelectedBuilding).ResetHighlightForProduction();
		}
        else if (GameManager.SelectedBuilding is BuildingProduction)
        {
            ((BuildingProduction)GameManager.SelectedBuilding).ResetHighlightForProduction();
        }
    }
	
	/// <summary>
	/// Tooltip added for locked recipes, kept so Dispose can destroy it.
	/// </summary>
	Circus.Dialogs.TooltipCaster _caster;
	
	/// <summary>
	/// Called at the start of Initialize so repeated setups do not stack tooltips.
	/// </summary>
	public void Dispose()
	{
		if(_caster != null)
			Destroy(_caster);
	}
}
