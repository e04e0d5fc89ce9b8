/*
 * Keeps the farm economy in static state: stock items with amounts, recipes, running productions,
 * animals per stable, booth setups, storage capacities and the silo boost countdown. Request
 * methods first change local state at once, for example by deducting ingredients and adding a
 * placeholder production with a negative ID, and then send a NetworkRequests call; the matching
 * callbacks, SetProduction and ChangeFakeToRealProductions, then write the server's results back.
 * Update counts down every production each frame, and FixedUpdate counts down the silo boost once
 * per second. Awake must run first, since it creates the Productions and Animals lists and the
 * instance that static methods use to start coroutines and reach audio and display fields. Items
 * and Recipes stay null until SetItems and SetRecipes are called. The menu coroutines wait for
 * pending network requests before opening a window and filling it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ProductionManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; every static method that starts a coroutine, plays a configured clip or
	/// animates a storage bar reaches this object's fields through it.
	/// </summary>
	public static ProductionManager instance;
	/// <summary>
	/// Loaded from Resources in Awake; Resources.Load gives null when no asset exists at that path.
	/// </summary>
	public static GameObject StructureLevelUpParticle;

	[SerializeField]
	private List<AudioClip> harvestFieldSounds;
	[SerializeField]
	private List<AudioClip> placeFieldSounds;
	[SerializeField]
	private List<AudioClip> collectProductSounds;
	[SerializeField]
	private AudioClip instantFinishSound;

	/// <summary>
	/// Seconds left until the next silo boost tick; UpdateSiloBoostTimer lowers it by the fixed
	/// time step and sets it back to 1 after each tick.
	/// </summary>
	private float updateSiloBoostTimer;

	/// <summary>
	/// Storage bars that AddItemAmount, ChangeSiloDisplay and ChangeBoothDisplay animate from an
	/// old total to a new one.
	/// </summary>
	[SerializeField]
	private GUIStorageBar _siloDisplay;

	[SerializeField]
	private GUIStorageBar _shelterDisplay;

	[SerializeField]
	private GUIStorageBar _boothDisplay;

	/// <summary>
	/// Start of the current six-minute window used by ShowFullStorage; default(DateTime) means no
	/// window has started yet.
	/// </summary>
	private DateTime _lastTimeShowed;
	/// <summary>
	/// How many full-storage dialogs have opened in the current window; at 5 the next call shows
	/// the upgrade offer instead.
	/// </summary>
	private int _timesShowed;

	/// <summary>
	/// Changed only through SetStock; CheckIfStorageFull and CollectItemRequest compare summed item
	/// amounts against it.
	/// </summary>
	public static int SiloCapacity { get; private set; }

	public static int ShelterCapacity { get; private set; }

	/// <summary>
	/// Stays null until SetRecipes runs, and most lookups read it without a null check.
	/// </summary>
	public static List<Recipe> Recipes { get; private set; }

	/// <summary>
	/// Player stock, assigned whole by SetItems; most methods search it by ID without checking for
	/// null, so it must be set before they run.
	/// </summary>
	public static List<Item> Items { get; private set; }

	public static List<Animal> Animals { get; private set; }

	/// <summary>
	/// Holds both server productions and local placeholders with negative IDs, which
	/// ChangeFakeToRealProductions replaces once the server answers.
	/// </summary>
	public static List<Production> Productions { get; private set; }

	/// <summary>
	/// Keyed by the booth's building instance ID; UpdateBoothSetup adds or replaces entries and
	/// UpdateBoothInventory changes only the inventory of an entry that already exists.
	/// </summary>
	public static Dictionary<int, Booth> BoothSetup = new Dictionary<int, Booth>();

	public static List<SiloBooster> SiloBoosters { get; set; }

	/// <summary>
	/// Seconds of silo boost left; UpdateSiloBoostTimer lowers it by one per second and ends the
	/// boost when it reaches zero.
	/// </summary>
	public static double SiloBoostEndTimer { get; set; }

	/// <summary>
	/// SiloCapacity without a boost; the end-of-boost popup waits until SiloCapacity equals this
	/// again.
	/// </summary>
	public static int SiloAmountWithoutBooster { get; set; }

	public static int SiloBoostAmount { get; set; }

	/// <summary>
	/// One item kind. In Items, Amount is the stock held; in recipe ingredients it is the quantity
	/// needed, and in booth inventories the quantity on the booth.
	/// </summary>
	[System.Serializable]
	public class Item
	{
		public string Name;
		public int ID;
		public int Level;
		public int Amount;
		public string Category;
		public float Value;
		public int HarvestExp;
		public string QuestType;
		public int EventID;

		/// <summary>
		/// Anything whose category is not "tool" counts toward the silo; tools count toward the
		/// shelter. For example, "crop" gives true and "tool" gives false.
		/// </summary>
		public bool IsSilo
		{
			get { return this.Category != "tool"; }
		}

		/// <summary>
		/// Builds a new object so a caller can change it without touching the stock entry; Level
		/// and Amount are not copied and start at zero.
		/// </summary>
		public Item ReturnCopy()
		{
			Item newItem = new Item
			{
				ID = this.ID,
				Name = this.Name,
				Category = this.Category,
				Value = this.Value,
				HarvestExp = this.HarvestExp,
				QuestType = this.QuestType,
				EventID = this.EventID
			};
			return newItem;
		}
	}

	/// <summary>
	/// A recipe's Item.Amount is the yield added on collection, and BuildingID is compared against
	/// a building's Data.Type, so it names a building kind, not one building.
	/// </summary>
	[System.Serializable]
	public class Recipe
	{
		public int ID;
		public Item Item;
		public List<Item> Ingredients;
		public int Duration;
		public int BuildingID;
		public int AnimalID;
		public int Level;

		/// <summary>
		/// When true, GetFreeBuildingFromItem looks up buildings through the animal entry instead
		/// of through BuildingID.
		/// </summary>
		public bool IsAnimalProduction
		{
			get { return AnimalID > 0; }
		}
	}

	/// <summary>
	/// BuildingID is the building instance ID. Duration counts down in seconds each frame; at zero
	/// or below the item can be collected, and counting stops once it reaches -1. Started counts up
	/// only when it has a value.
	/// </summary>
	public class Production
	{
		public int ID;
		public int BuildingID;
		public int ItemID;
		public float Duration;
		public float? Started;
		public Recipe ProductionRecipe;
	}

	/// <summary>
	/// One entry per stable building; for a stable, Amount is also the number of production slots
	/// that GetAvailableSlots reports.
	/// </summary>
	public class Animal
	{
		public int ID;
		public int BuildingID;
		public int Amount;
	}

	/// <summary>
	/// The upgrade cost fields hold -1 when UpdateBoothSetup got no upgrade data.
	/// </summary>
	public class Booth
	{
		public int ID;
		public int Capacity;
		public List<Item> Inventory = new List<Item>();
		public List<Item> UpgradeCostItems = new List<Item>();
		public int UpgradeCostMoney;
		public int UpradeCostCoins;
	}

	public class SiloBooster
	{
		public int ID;
		public string Type;
		public int Price;
		public int Duration;
		public int Discount;
	}

	/// <summary>
	/// ChangeProductionStates chooses a sound from this; Produce and Initialization play none.
	/// </summary>
	public enum ProductionType
	{
		Collect,
		Produce,
		InstantFinish,
		Initialization,
	}

	/// <summary>
	/// Uses exact type equality, so subclasses of BuildingField or BuildingProduction do not open
	/// the ring menu. A recipe is offered when it belongs to the building's type and either has no
	/// event (EventID of zero or below) or its event exists with time remaining.
	/// </summary>
	public static void InitializeRingMenu()
	{
		if (GameManager.SelectedBuilding != null)
		{
			if (GameManager.SelectedBuilding.GetType() == typeof (BuildingField) || GameManager.SelectedBuilding.GetType() == typeof (BuildingProduction))
			{
				var recipes = Recipes.FindAll(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.Type && (obj.Item.EventID <= 0 || EventManager.Events.Exists(obj2 => obj2.ID == obj.Item.EventID && obj2.TimeRemaining > 0)));
				instance.StartCoroutine(InitializeRingMenuCoroutine(recipes));
			}
		}
	}

	/// <summary>
	/// Opens the production menu only when the game is not already in that state, after waiting for
	/// any network request to finish; SelectedBuilding is checked again because it can change while
	/// waiting. The extra null yield waits one more frame after the request ends.
	/// </summary>
	private static IEnumerator InitializeRingMenuCoroutine(List<Recipe> recipes)
	{
		if (GameManager.ActualGameState != GameManager.GameState.Production)
		{
			if (NetworkManager.RequestInProgress)
			{
				GameManager.ShowWaitForNetworkScreen(true);
				while (NetworkManager.RequestInProgress)
				{
					yield return null;
				}
				yield return null;

				GameManager.ShowWaitForNetworkScreen(false);
			}

			if (GameManager.SelectedBuilding != null)
			{
				GameManager.OpenProductionMenu();
			}
		}

		if (GameManager.SelectedBuilding != null)
		{
			// Recipes are matched by building type, but productions are matched by this building's
			// instance ID.
			var productions = Productions.FindAll(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID);
			((GUIRingMenu)GameManager.GetGUIElement(typeof(GUIRingMenu))).Initialize(recipes, productions);
		}
	}

	/// <summary>
	/// Unlike the ring menu, booth recipes are not filtered by event.
	/// </summary>
	public static void InitializeBoothMenu()
	{
		if (GameManager.SelectedBuilding != null && GameManager.SelectedBuilding.GetType() == typeof (BuildingBooth))
		{
			var recipes = Recipes.FindAll(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.Type);
			instance.StartCoroutine(InitializeBoothMenuCoroutine(recipes));
		}
	}

	/// <summary>
	/// Same wait-then-open sequence as the ring menu coroutine, but for the booth state and menu.
	/// </summary>
	private static IEnumerator InitializeBoothMenuCoroutine(List<Recipe> recipes)
	{
		if (GameManager.ActualGameState != GameManager.GameState.Booth)
		{
			if (NetworkManager.RequestInProgress)
			{
				GameManager.ShowWaitForNetworkScreen(true);
				while (NetworkManager.RequestInProgress)
				{
					yield return null;
				}
				yield return null;

				GameManager.ShowWaitForNetworkScreen(false);
			}

			if (GameManager.SelectedBuilding != null)
			{
				GameManager.OpenBoothMenu();
			}
		}

		if (GameManager.SelectedBuilding != null)
		{
			var productions = Productions.FindAll(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID);
			((GUIBoothMenu)GameManager.GetGUIElement(typeof(GUIBoothMenu))).GetComponent<TweenAlpha>().onFinished.Clear();
			((GUIBoothMenu)GameManager.GetGUIElement(typeof(GUIBoothMenu))).Initialize(recipes, productions);
		}
	}

	/// <summary>
	/// Replaces a known booth's inventory with the server list. For an unknown booth, the list is
	/// ignored but the booth menu recipes are still refreshed. With visualize set, each item whose
	/// amount grew flies its icon from the selected booth to the booth's info display.
	/// </summary>
	public static void UpdateBoothInventory(int boothBuildingID, JsonWorkaround.JsonArray inventoryItemArray, bool visualize = false)
	{
		if (BoothSetup == null || inventoryItemArray == null || inventoryItemArray.GetType () != typeof (JsonWorkaround.JsonArray))
		{
			return;
		}

		var itemList = new List<Item>();
		if (BoothSetup.ContainsKey(boothBuildingID) && BoothSetup[boothBuildingID].Inventory != null)
		{
			int oldBoothItemAmount = 0;
			int newBoothItemAmount = 0;
			foreach (JsonWorkaround.JsonObject inventoryItemObject in inventoryItemArray)
			{
				// Entries without an itemID or amount key are skipped, so those items drop out of
				// the new inventory.
				if (inventoryItemObject == null || !inventoryItemObject.ContainsKey("itemID") ||
					!inventoryItemObject.ContainsKey("amount"))
				{
					continue;
				}

				var item = new Item()
				{
					ID = inventoryItemObject.GetInt("itemID").Value,
					Amount = inventoryItemObject.GetInt("amount").Value
				};

				if (item == null)
				{
					continue;
				}

				if(visualize)
				{
					// The old amount comes from the inventory still in place, which is why the new
					// list is assigned only after this loop.
					var oldAmount = BoothSetup[boothBuildingID].Inventory.Find(obj => obj.ID == item.ID) != null ? BoothSetup[boothBuildingID].Inventory.Find(obj => obj.ID == item.ID).Amount : 0;
					var newAmount = item.Amount;

					// Example: old 2 and new 5 give 3 flying icons; a drop or no change gives no
					// flight.
					var flyingAmount = newAmount - oldAmount;
					if(flyingAmount > 0)
					{
						// Only the growing item with the largest new amount feeds the booth bar.
						// If that item went from 2 to 5, the bar animates from 2 to 5.
						if (newAmount > newBoothItemAmount)
						{
							oldBoothItemAmount = oldAmount;
							newBoothItemAmount = newAmount;
						}

						if (GameManager.SelectedBuilding != null && GameManager.SelectedBuilding is BuildingBooth)
						{
							Transform fromTransform = GameManager.SelectedBuilding.transform;
							Transform toTransform = ((BuildingBooth)GameManager.SelectedBuilding).InterfacePositionInfoDisplay.transform;

							ObjectInfoDisplayManager.CreateFlyingDisplay(fromTransform, flyingAmount, "Icon_" + item.ID, toTransform, new Vector2(70f, 70f), 0.5f, false, new EventDelegate(GameManager.SelectedBuilding.PlayTween));
						}
					}
				}

				itemList.Add(item);
			}

			if(visualize && GameManager.SelectedBuilding != null && GameManager.SelectedBuilding is BuildingBooth)
			{
				var iconSpriteName = "Icon_b_" + GameManager.SelectedBuilding.Data.Type;
				var boothCapacity = BoothSetup[boothBuildingID].Capacity;
				ChangeBoothDisplay(iconSpriteName, boothCapacity, oldBoothItemAmount, newBoothItemAmount);
			}

			BoothSetup[boothBuildingID].Inventory = itemList;
		}

		((GUIBoothMenu)GameManager.GetGUIElement(typeof (GUIBoothMenu))).UpdateRecipes();
	}

	/// <summary>
	/// Rebuilds the whole Booth record. When no inventory array is given, the existing inventory
	/// list is reused, or stays empty for a new booth. Without upgrade data, both costs stay -1 and
	/// the cost items stay empty.
	/// </summary>
	public static void UpdateBoothSetup(int boothBuildingID, int currentCapacity, JsonWorkaround.JsonArray inventoryItemArray, JsonWorkaround.JsonObject upgradeDataObject)
	{
		var boothInventory = new List<Item>();
		if (inventoryItemArray != null)
		{
			if (inventoryItemArray != null)
			{
				foreach (JsonWorkaround.JsonObject inventoryItemObject in inventoryItemArray)
				{
					var boothItem = new Item()
					{
						ID = inventoryItemObject.GetInt("itemID").Value,
						Amount = inventoryItemObject.GetInt("amount").Value
					};
					boothInventory.Add(boothItem);
				}
			}
		} else if (BoothSetup.ContainsKey (boothBuildingID)) {
			boothInventory = BoothSetup [boothBuildingID].Inventory;
		}

		int upgradeCostMoney = -1;
		int upgradeCostCoins = -1;
		var upgradeCostItems = new List<Item>();
		if (upgradeDataObject != null)
		{
			upgradeCostMoney = upgradeDataObject.GetInt("money").Value;
			upgradeCostCoins = upgradeDataObject.GetInt("coins").Value;

			JsonWorkaround.JsonArray upgradeItemArray = upgradeDataObject.GetArray("items");
			foreach (JsonWorkaround.JsonObject upgradeItemObject in upgradeItemArray)
			{
				var upgradeItem = new Item();
				upgradeItem.ID = upgradeItemObject.GetInt("itemID").Value;
				upgradeItem.Amount = upgradeItemObject.GetInt("amount").Value;
				// Cost entries with an item ID of zero or below are dropped.
				if(upgradeItem.ID > 0)
				{
					upgradeCostItems.Add(upgradeItem);
				}
			}
		}

		// A new record replaces the old one, so nothing from the previous Booth carries over
		// except the reused inventory list.
		var boothSetup = new Booth
		{
			ID = boothBuildingID,
			Inventory = boothInventory,
			Capacity = currentCapacity,
			UpgradeCostItems = upgradeCostItems,
			UpgradeCostMoney = upgradeCostMoney,
			UpradeCostCoins = upgradeCostCoins
		};

		if (BoothSetup.ContainsKey(boothBuildingID))
		{
			BoothSetup[boothBuildingID] = boothSetup;
		}
		else
		{
			BoothSetup.Add(boothBuildingID, boothSetup);
		}

		((GUIBoothMenu)GameManager.GetGUIElement(typeof (GUIBoothMenu))).UpdateRecipes();
	}

	/// <summary>
	/// When nothing is selected, picks the first storage building whose silo flag matches, so the
	/// menu has a building to focus on.
	/// </summary>
	public static void InitializeStockMenu(bool isSilo, bool moveCameraToBuilding = false)
	{
		if (GameManager.SelectedBuilding == null)
		{
			GameManager.SelectedBuilding = BuildingManager.Buildings.Find(obj => (obj is BuildingStorage) && ((BuildingStorage)obj).IsSilo == isSilo);
		}

		instance.StartCoroutine(InitializeStockMenuCoroutine(isSilo, moveCameraToBuilding));
	}

	/// <summary>
	/// Also waits for batched requests, so the listed amounts include their effects. With
	/// moveCameraToBuilding set, it waits the camera travel time before opening.
	/// </summary>
	private static IEnumerator InitializeStockMenuCoroutine(bool isSilo, bool moveCameraToBuilding = false)
	{
		if (NetworkManager.RequestInProgress || NetworkRequests.RequestBatchInProgress)
		{
			GameManager.ShowWaitForNetworkScreen(true);
			while (NetworkManager.RequestInProgress || NetworkRequests.RequestBatchInProgress)
			{
				yield return null;
			}
			yield return null;

			GameManager.ShowWaitForNetworkScreen(false);
		}

		if (moveCameraToBuilding)
		{
			GameManager.MoveCameraToBuilding(GameManager.SelectedBuilding);
			yield return new WaitForSeconds(GameManager.instance.CameraMoveToBuildingSpeed);
		}

		int capacity = isSilo ? SiloCapacity : ShelterCapacity;
		// Lists only items of the chosen storage that have a positive amount.
		var items = Items.FindAll(obj => obj.IsSilo == isSilo && obj.Amount > 0);

		// Opening closes the window that is open, and with it the selection when that window is
		// this storage being shown anew (after a donation); the storage stays selected.
		var storage = GameManager.SelectedBuilding;
		GameManager.OpenStorageMenu();
		GameManager.SelectedBuilding = storage;

		((GUIStorageMenu)GameManager.GetGUIElement(typeof(GUIStorageMenu))).Initialize(items, capacity);
	}

	/// <summary>
	/// Full means held plus added exceeds capacity. Example: capacity 50 with 48 held gives true
	/// when adding 3 (51) and false when adding 2 (50), so reaching the capacity exactly is not
	/// full.
	/// </summary>
	public static bool CheckIfStorageFull(bool isSilo, int itemsToAddAmount = 0)
	{
		var capacity = isSilo ? SiloCapacity : ShelterCapacity;

		int count = 0;
		var items = Items.FindAll(obj => obj.IsSilo == isSilo && obj.Amount > 0);
		foreach(var item in items)
		{
			count += item.Amount;
		}

		if(count + itemsToAddAmount > capacity)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each tab narrows the silo items with a positive amount; the third tab matches any category
	/// starting with "equipme". A tab not listed here shows an empty list.
	/// </summary>
	public static void UpdateStorageMenu( GUIStorageMenu.StorageTab selectedTab )
	{
		var items = new List<Item>();
		switch (selectedTab) 
		{
			case GUIStorageMenu.StorageTab.First:
				items = Items.FindAll(obj => obj.IsSilo && obj.Amount > 0);
				break;

			case GUIStorageMenu.StorageTab.Second:
				items = Items.FindAll (obj => obj.IsSilo && obj.Amount > 0 && obj.Category == "animal");
				break;

			case GUIStorageMenu.StorageTab.Third:
				items = Items.FindAll (obj => obj.IsSilo && obj.Amount > 0 && (obj.Category.StartsWith ("equipme")));
				break;

			case GUIStorageMenu.StorageTab.Fourth:
				items = Items.FindAll (obj => obj.IsSilo && obj.Amount > 0 && (obj.Category == "product" || obj.Category == "fruit" || obj.Category == "crop"));
				break;
		}
		((GUIStorageMenu)GameManager.GetGUIElement(typeof(GUIStorageMenu))).UpdateItemScrollview( items, -1, false);
	}

	/// <summary>
	/// Needs a selected building with an ID; the server's price comes back through
	/// InitializeSellAnimalCallback.
	/// </summary>
	public static void InitializeSellAnimalMenuRequest()
	{
		NetworkRequests.GetSellAnimalInfo(GameManager.SelectedBuilding.Data.ID.Value);
	}

	public static void InitializeSellAnimalCallback(int money)
	{
		((GUIDeleteBuilding)GameManager.GetGUIElement (typeof(GUIDeleteBuilding))).Initialize (money, 0, GUIDeleteBuilding.DeleteType.Animal);
	}

	/// <summary>
	/// A building can take a new order only when its slot count is above its current production
	/// count. When ingredients are short, a request is still sent with enoughItems false and no
	/// local change is made; only with enough items are ingredients deducted and a placeholder
	/// added before the request.
	/// </summary>
	public static void ProduceItemRequest(Recipe recipe)
	{
		if (GameManager.SelectedBuilding == null)
		{
			return;
		}

		if(GetAvailableSlots(GameManager.SelectedBuilding) > Productions.FindAll(obj => obj.BuildingID == GameManager.SelectedBuilding.Data.ID.Value).Count)
		{
			//Check ingredients
			bool enoughItems = true;

			// Stops at the first missing or insufficient ingredient.
			foreach (Item ingredient in recipe.Ingredients)
			{
				Item siloItem = Items.Find(obj => obj.ID == ingredient.ID);

				if (siloItem == null || siloItem.Amount < ingredient.Amount)
				{
					enoughItems = false;
					// Sends any queued batched requests before the production request below goes
					// out.
					NetworkRequests.SendBatchedRequests();
					break;
				}
			}

			if (GameManager.SelectedBuilding is BuildingField)
			{
				if(enoughItems)
				{
					CreateFakeProduction(recipe, GameManager.SelectedBuilding);
				}
				// A field without an ID gets no request, though a placeholder may already have
				// been added.
				if(GameManager.SelectedBuilding.Data.ID != null)
				{
					NetworkRequests.PlantField(GameManager.SelectedBuilding.Data.ID.Value, recipe.ID, enoughItems);
				}

				if(enoughItems)
				{
					SwitchToNextBuildingWithFreeSlotIfBuildingIsOnLimit(GameManager.SelectedBuilding);
				}
			}
			else if (GameManager.SelectedBuilding is BuildingProduction)
			{
				// Uses the ingredient's required amount, so this matches a crop whose whole stock
				// the recipe would use up while none of it is growing. Then only the last-item
				// dialog opens, pointing at the first field with fewer than four productions,
				// which may be null, and nothing is produced or sent.
				var isLastIngredientItem = recipe.Ingredients.Find(IsLastAgricultureItem);
				if (isLastIngredientItem != null)
				{
					var fieldToMoveTo = BuildingManager.Buildings.Find(obj => obj is BuildingField && Productions.FindAll(production => production.BuildingID == obj.Data.ID.Value).Count < 4);
					((GUILastItem)GameManager.GetGUIElement(typeof(GUILastItem))).Initialize(isLastIngredientItem, fieldToMoveTo, recipe);
				}
				else
				{
					if(enoughItems)
					{
						CreateFakeProduction(recipe, GameManager.SelectedBuilding);
					}
					NetworkRequests.ProduceItem(GameManager.SelectedBuilding.Data.ID.Value, recipe.ID, enoughItems);

					if(enoughItems)
					{
						SwitchToNextBuildingWithFreeSlotIfBuildingIsOnLimit(GameManager.SelectedBuilding);
					}
				}
			}
			else if (GameManager.SelectedBuilding is BuildingBooth)
			{
				var isLastIngredientItem = recipe.Ingredients.Find(IsLastAgricultureItem);
				if (isLastIngredientItem != null)
				{
					var fieldToMoveTo = BuildingManager.Buildings.Find(obj => obj is BuildingField && Productions.FindAll(production => production.BuildingID == obj.Data.ID.Value).Count < 4);
					((GUILastItem)GameManager.GetGUIElement(typeof(GUILastItem))).Initialize(isLastIngredientItem, fieldToMoveTo, recipe);
				}
				else
				{
					if(enoughItems)
					{
						CreateFakeProduction(recipe, GameManager.SelectedBuilding);
					}
					// Booth orders do not move on to another booth when the slots fill.
					NetworkRequests.ProduceBoothItem(GameManager.SelectedBuilding.Data.ID.Value, recipe.ID, enoughItems);
				}
			}
		}
		else
		{
			// No free slot. A field offers to jump to a free building of type 22, or else shows
			// the full-queue dialog; production buildings and booths show the upgrade variant
			// while an upgrade is running.
			if (GameManager.SelectedBuilding is BuildingField)
			{
				var freeBuildingOfType = GetFreeBuilding(22);
				if(freeBuildingOfType != null)
				{
					((GUIJumpToNextBuilding)GameManager.GetGUIElement(typeof(GUIJumpToNextBuilding))).Initialize(freeBuildingOfType);
				}
				else
				{
					((GUIFullQueue)GameManager.GetGUIElement(typeof(GUIFullQueue))).Initialize(GUIFullQueue.GUIFullQueueState.FieldNew);
				}
			}
			else if (GameManager.SelectedBuilding is BuildingProduction)
			{
				if(UpgradeManager.GetUpgrade(GameManager.SelectedBuilding.Data.ID.Value) != null)
				{
					((GUIFullQueue)GameManager.GetGUIElement(typeof(GUIFullQueue))).Initialize(GUIFullQueue.GUIFullQueueState.BuildingUpgrade);
				}
				else
				{
					((GUIFullQueue)GameManager.GetGUIElement(typeof(GUIFullQueue))).Initialize(GUIFullQueue.GUIFullQueueState.BuildingNew);
				}
			}
			else if (GameManager.SelectedBuilding is BuildingBooth)
			{
				if(UpgradeManager.GetUpgrade(GameManager.SelectedBuilding.Data.ID.Value) != null)
				{
					((GUIFullQueue)GameManager.GetGUIElement(typeof(GUIFullQueue))).Initialize(GUIFullQueue.GUIFullQueueState.BuildingUpgrade);
				}
				else
				{
					((GUINoFreeProductionSlots)GameManager.GetGUIElement(typeof(GUINoFreeProductionSlots))).Initialize();
				}
			}
		}
	}

	/// <summary>
	/// Moves the player on when this building has no free slot left. slotOffset counts a production
	/// not yet in the list. Example: 3 slots, 2 productions and offset 1 give 3 &lt;= 3, so another
	/// building of the same type with a free slot, excluding this one, is activated.
	/// </summary>
	public static void SwitchToNextBuildingWithFreeSlotIfBuildingIsOnLimit(Building building, int slotOffset = 0)
	{
		if (GetAvailableSlots(building) <= Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value).Count + slotOffset)
		{
			if (GetAnyProductionBuildingReadyToProduce(building.Data.Type, building) != null)
			{
				GameManager.ActivateBuildingFromWithinAnotherBuilding(GetAnyProductionBuildingReadyToProduce(building.Data.Type, building));
			}
		}
	}

	/// <summary>
	/// A premium cost of zero or below opens nothing.
	/// </summary>
	public static void GetProduceWithPremiumCostCallback(List<Item> missingItems, int missingMoney, int uniqueID, int premiumCost, GUIProduceWithPremium.PremiumProductionType type)
	{
		if (premiumCost > 0)
		{
			((GUIProduceWithPremium)GameManager.GetGUIElement(typeof(GUIProduceWithPremium))).Initialize(missingItems, missingMoney, uniqueID, premiumCost, type);
		}
	}

	/// <summary>
	/// Picks the request by premium kind and, for items, by selected building type. Booths skip the
	/// move to the next building, and a paid upgrade also fetches the item list again.
	/// </summary>
	public static void ProduceWithPremiumRequest(int uniqueID, GUIProduceWithPremium.PremiumProductionType type)
	{
		switch(type)
		{
			case GUIProduceWithPremium.PremiumProductionType.Items:
				if(GameManager.SelectedBuilding is BuildingField)
				{
					NetworkRequests.PlantFieldForPremium(GameManager.SelectedBuilding.Data.ID.Value, uniqueID);
					// Passes offset 1 because the paid production is not yet in Productions when
					// this check runs.
					SwitchToNextBuildingWithFreeSlotIfBuildingIsOnLimit(GameManager.SelectedBuilding, 1); //Would add one more production
				}
				else if(GameManager.SelectedBuilding is BuildingProduction)
				{
				    NetworkRequests.ProduceItemForPremium(GameManager.SelectedBuilding.Data.ID.Value, uniqueID);
					SwitchToNextBuildingWithFreeSlotIfBuildingIsOnLimit(GameManager.SelectedBuilding, 1); //Would add one more production
				} 
				else if(GameManager.SelectedBuilding is BuildingBooth)
				{
					NetworkRequests.ProduceBoothItemForPremium(GameManager.SelectedBuilding.Data.ID.Value, uniqueID);
				} 
				break;
			case GUIProduceWithPremium.PremiumProductionType.BoothSlotUpgrade:
				NetworkRequests.UpgradeBoothSlotForCoins(uniqueID);
				break;
			case GUIProduceWithPremium.PremiumProductionType.Obstacle:
				NetworkRequests.DestroyObstacleForCoins(uniqueID);
			break;
			case GUIProduceWithPremium.PremiumProductionType.Upgrade:
				NetworkRequests.UpgradeBuildingForCoins(uniqueID);
				NetworkRequests.GetItems();
			break;
			case GUIProduceWithPremium.PremiumProductionType.Extension:
				NetworkRequests.BuyExtensionForCoins(uniqueID);
			break;
			case GUIProduceWithPremium.PremiumProductionType.SpecialEventBuildings:
				NetworkRequests.StartRuinRenovationForCoins(uniqueID);
			break;
			default:
			break;
		}
	}

	/// <summary>
	/// Only fetches the price; ShowDoubleUpgradePopupCallback opens the offer when the answer
	/// arrives.
	/// </summary>
	public static void ShowDoubleUpgradePopup(bool isSilo)
	{
		if (isSilo)
		{
			NetworkRequests.GetSiloUpgradeTwiceCosts();
		}
		else
		{
			NetworkRequests.GetToolChestUpgradeTwiceCosts();
		}
	}

	/// <summary>
	/// Closes the full-storage dialog first so the premium offer replaces it.
	/// </summary>
	public static void ShowDoubleUpgradePopupCallback(JsonWorkaround.JsonObject data, bool isSilo)
	{
		GameManager.GetGUIElement<GUIFullStorage>().Close();
		GameManager.GetGUIElement<GUIStorageUpgradePremium>().Initialize (isSilo, data.GetInt("doubleUpgradePrice").Value);
	}

	/// <summary>
	/// Steps run in order: find the recipe, check silo space, remove the production, then credit
	/// the yield and experience. The first three steps return false without any change. Booths skip
	/// both the space check and the crediting, and the network call is chosen by SelectedBuilding,
	/// not by the building argument.
	/// </summary>
	public static bool CollectItemRequest(Production production, Building building = null)
	{
		var recipe = Recipes.Find(obj => production.ItemID == obj.Item.ID);

		if (recipe == null)
		{
			Debug.LogError("Recipe is null");
			return false;
		}

		// Example: capacity 100 with 97 held leaves 3 free, so a yield of 5 shows the full-storage
		// dialog and the production stays collectable.
		int siloFreeSpace = (SiloCapacity - GetItemAmount(true));
		if (recipe.Item.Amount > siloFreeSpace && !(GameManager.SelectedBuilding is BuildingBooth))
		{
			ShowFullStorage(true);
			return false;
		}

		// Removal comes after the space check, so a refused collection leaves the production in
		// place for a later try.
		if (!Productions.Remove(production))
		{
			Debug.LogError("No production available");
			return false;
		}

		if (building == null)
		{
			building = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == production.BuildingID);
		}

		if(!(GameManager.SelectedBuilding is BuildingBooth))
		{
			AddItemAmount(recipe.Item.ID, recipe.Item.Amount, building);
			GameManager.AddExperience(recipe.Item.HarvestExp, building.transform);
		}

		if (building != null)
		{
			instance.ChangeProductionStates(building, ProductionType.Collect);
		}

		if (GameManager.SelectedBuilding is BuildingField)
		{
			NetworkRequests.HarvestField(production.BuildingID, production.ID);
		}
		else if (GameManager.SelectedBuilding is BuildingProduction)
		{
			NetworkRequests.CollectItem(production.BuildingID, production.ID);
		}
		else if (GameManager.SelectedBuilding is BuildingBooth)
		{
			NetworkRequests.CollectBoothItem(production.BuildingID, production.ID);
		}

		VisitorManager.UpdateItemAvailability();

		return true;
	}

	/// <summary>
	/// Collects every production of the building whose Duration is at or below zero. A refusal for
	/// a full silo only skips that production, and the loop goes on with the rest.
	/// </summary>
	public static void CollectItemRequest(int buildingID)
	{
		var building = BuildingManager.GetBuilding(buildingID);
		var productions = Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value && obj.Duration <= 0);
		foreach(var production in productions)
		{
			CollectItemRequest(production, building);
		}

		instance.ChangeProductionStates(building, ProductionType.Collect);
		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// Sends the abort only while the production is still listed and at least 5 seconds remain; the
	/// request kind follows the game state. The local removal waits for AbortProductionCallback.
	/// </summary>
	public static void AbortProductionRequest(Production production)
	{
		if (Productions.Exists(obj => obj.ID == production.ID) && production.Duration >= 5)
		{
			switch (GameManager.ActualGameState)
			{
				case GameManager.GameState.Production:
					NetworkRequests.AbortProduction(production.BuildingID, production.ID);
				break;
				case GameManager.GameState.Booth:
					NetworkRequests.AbortBoothProduction(production.BuildingID, production.ID);
				break;
				default:
					break;
			}	
		}

		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// Removes the production by ID, resets the building state and rebuilds whichever menu is open.
	/// </summary>
	public static void AbortProductionCallback(int buildingID, int productionID)
	{
		AudioManager.PlaySound(instance.placeFieldSounds[UnityEngine.Random.Range(0, instance.placeFieldSounds.Count)]);
		Productions.RemoveAll(obj => obj.ID == productionID);
		BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingID).ChangeState(Building.BuildingActionState.Production);

		switch (GameManager.ActualGameState)
		{
			case GameManager.GameState.Production:
				InitializeRingMenu();
				break;

			case GameManager.GameState.Booth:
				InitializeBoothMenu();
				break;
		}

		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// Nothing is sent for a zero or negative amount, or when donating would use up a crop whose
	/// exact held amount equals the donation while none of it is growing.
	/// </summary>
	public static void DonateItemRequest(int itemID, int amount)
	{
		//Check if it's the last one of a ingredient!
		if(amount > 0 && !IsLastAgricultureItem(itemID, amount))
		{
			NetworkRequests.DonateItem(itemID, amount);
		}
		VisitorManager.UpdateItemAvailability();
	}

	/// <summary>
	/// Deducts the donation and reopens the stock menu for the storage the item belongs to.
	/// </summary>
	public static void DonateItemCallback(int itemID, int amount)
	{
		AddItemAmount(itemID, -amount);
		InitializeStockMenu (GetItem (itemID).IsSilo);

		VisitorManager.UpdateItemAvailability();
	}

	public static void SellAnimalRequest()
	{
		NetworkRequests.SellAnimal(GameManager.SelectedBuilding.Data.ID.Value);
	}

	/// <summary>
	/// Asks for a cost for fields, production buildings and stables; for a booth, no cost is asked
	/// and the booth collect request is sent directly.
	/// </summary>
	public static void GetInstantFinishProductionCostRequest(Production production)
	{
		if (GameManager.SelectedBuilding is BuildingField)
		{
			NetworkRequests.GetInstantFinishCostForField(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
		}
		else if (GameManager.SelectedBuilding is BuildingProduction)
		{
			NetworkRequests.GetInstantFinishCostForProduction(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
		}
		else if (GameManager.SelectedBuilding is BuildingBooth)
		{
			NetworkRequests.CollectBoothItem(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
		}
		else if (GameManager.SelectedBuilding is BuildingStable)
		{
			NetworkRequests.GetInstantFinishCostForAnimalProduction(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
		}
	}

	/// <summary>
	/// The production is looked up by ID and may be null if it was already removed.
	/// </summary>
	public static void GetInstantFinishProductionCostCallback(int premium, int productionID, int completeInstantCost)
	{
		if (premium > 0)
		{
			((GUIFinishImmediately)GameManager.GetGUIElement(typeof(GUIFinishImmediately))).Initialize(premium, completeInstantCost, Productions.Find(obj => obj.ID == productionID));
		}
	}

	/// <summary>
	/// Sends the request only when the coins cover the cost and more than one second remains;
	/// otherwise nothing is sent unless the coins fall short, which opens the currency dialog.
	/// </summary>
	public static void InstantFinishProductionRequest(int diamondCost, Production production)
	{
		if (diamondCost <= GameManager.Player.Coins)
		{
			if (production.Duration > 1)
			{
				if (GameManager.SelectedBuilding is BuildingField)
				{
					NetworkRequests.InstantFinishField(production.BuildingID, production.ID);
				}
				else if (GameManager.SelectedBuilding is BuildingProduction)
				{
					NetworkRequests.InstantFinishProduction(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
				}
				else if (GameManager.SelectedBuilding is BuildingBooth)
				{
					NetworkRequests.InstantFinishBoothProduction(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
				}
				else if (GameManager.SelectedBuilding is BuildingStable)
				{
					NetworkRequests.InstantFinishAnimalProduction(GameManager.SelectedBuilding.Data.ID.Value, production.ID);
				}
			}
		}
		else
		{
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open ();
		}
	}

	/// <summary>
	/// Requires more than 5 seconds left, then waits for pending requests in a coroutine.
	/// </summary>
	public static void InstantFinishAllProductionsRequest(int diamondCost, Production production)
	{
		if (diamondCost <= GameManager.Player.Coins)
		{
			if (production != null && production.Duration > 5)
			{
				instance.StartCoroutine(InstantFinishAllProductionsRequestCoroutine(production));
			}
		}
		else
		{
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open ();
		}
	}

	private static IEnumerator InstantFinishAllProductionsRequestCoroutine(Production production)
	{
		if (NetworkManager.RequestInProgress || NetworkRequests.RequestBatchInProgress)
		{
			GameManager.ShowWaitForNetworkScreen(true);
			while (NetworkManager.RequestInProgress || NetworkRequests.RequestBatchInProgress)
			{
				yield return null;
			}
			yield return null;

			GameManager.ShowWaitForNetworkScreen(false);
		}
		// Checked again because Duration keeps dropping while the coroutine waits. The request
		// follows the type of the production's own building, not the selected one.
		if (production != null && production.Duration > 5)
		{
			var building = BuildingManager.Buildings.Find(obj => obj.Data.ID != null && obj.Data.ID.Value == production.BuildingID);
			if (building != null)
			{
				if (building is BuildingField)
				{
					NetworkRequests.InstantFinishAllFields(production.BuildingID, production.ID);
				}
				else if (building is BuildingProduction)
				{
					NetworkRequests.InstantFinishAllProductions(production.BuildingID, production.ID);
				}
				else if (building is BuildingBooth)
				{
					NetworkRequests.InstantFinishAllBoothProductions(production.BuildingID, production.ID);
				}
			}
		}
	}

	public static void SetItems(List<Item> allItems)
	{
		Items = allItems;
	}

	/// <summary>
	/// Unknown IDs are ignored, and no display or delivery check is updated.
	/// </summary>
	public static void SetItemAmount(int itemID, int amount)
	{
		if (Items.Find(obj => obj.ID == itemID) != null)
		{
			Items.Find(obj => obj.ID == itemID).Amount = amount;
		}
	}

	/// <summary>
	/// Returns the stock entry when it holds a nonzero amount. Otherwise it returns the first booth
	/// inventory entry with that ID, which carries only ID and Amount, or else the stock entry with
	/// zero or null.
	/// </summary>
	public static Item GetItem(int itemId)
	{
		var item = Items.Find(obj => obj.ID == itemId);
		if (item == null || item.Amount == 0)
		{
			foreach (var booth in ProductionManager.BoothSetup.Values)
			{
				if (booth != null && booth.Inventory != null && booth.Inventory.Find(obj => obj.ID == itemId) != null)
				{
					var boothItem = booth.Inventory.Find(obj => obj.ID == itemId);
					if (boothItem == null)
					{
						continue;
					}
					return boothItem;
				}
			}
		}
		return item;
	}

	/// <summary>
	/// An item missing from stock gives 0 even if booths hold it. Booths are counted only when the
	/// stock amount is exactly 0. Example: stock 0 with booths holding 3 and 2 gives 5, while stock
	/// 4 gives 4 and booths are ignored.
	/// </summary>
	public static int GetItemAmount(int itemId)
	{
		var siloItem = Items.Find(obj => obj.ID == itemId);
		if (siloItem == null)
		{
			return 0;
		}
		var itemAmount = siloItem.Amount;
		if (itemAmount == 0)
		{
			foreach (var booth in ProductionManager.BoothSetup.Values)
			{
				if (booth != null && booth.Inventory != null && booth.Inventory.Find(obj => obj.ID == itemId) != null)
				{
					itemAmount += booth.Inventory.Find (obj => obj.ID == itemId).Amount;
				}
			}
		}

		return itemAmount;
	}

	/// <summary>
	/// If the building ID matches nothing, the lookup gives null and the icon flies from the
	/// fallback transform.
	/// </summary>
	public static void AddItemAmount(int itemID, int amount, int buildingID)
	{
		if (Items.Find(obj => obj.ID == itemID) != null)
		{
			AddItemAmount(itemID, amount, BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingID));
		}
	}

	/// <summary>
	/// Same as the Building overload, but the icon starts at the given transform.
	/// </summary>
	public static void AddItemAmount(int itemID, int amount, Transform particleStart)
	{
		if (Items.Find(obj => obj.ID == itemID) == null)
		{
			return;
		}
		var siloItem = Items.Find(obj => obj.ID == itemID);
		var oldValue = siloItem.Amount;
		siloItem.Amount += amount;
		if (amount > 0)
		{
			// Starting point order: the given transform, then the last selected transform, then
			// the object in front of the camera.
			var tmpObjectToFlyFrom = particleStart != null ? particleStart.transform : GameManager.LastSelectedTransform ?? GameManager.CameraFrontObject;
			if (tmpObjectToFlyFrom != null)
			{
				if (!GameManager.ActualVisitedFriendID.HasValue)
				{
					ObjectInfoDisplayManager.CreateFlyingDisplay(tmpObjectToFlyFrom, amount, "Icon_" + itemID, siloItem.IsSilo ? ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct : ObjectInfoDisplayManager.FlyingDisplayType.ShelterProduct, new Vector2(70f, 70f));

					if(siloItem.IsSilo)
					{
						var siloAmount = GetItemAmount(true);
						instance._siloDisplay.ChangeValue(SiloCapacity, siloAmount - amount, siloAmount, 0.2f);
					}
					else
					{
						var shelterAmount = GetItemAmount(false);
						instance._shelterDisplay.ChangeValue(ShelterCapacity, shelterAmount - amount, shelterAmount, 0.2f);
					}
				}
				else
				{
					ObjectInfoDisplayManager.CreateFlyingDisplay(tmpObjectToFlyFrom, amount, "Icon_" + itemID, ObjectInfoDisplayManager.FlyingDisplayType.Diamonds, new Vector2(70f, 70f));
				}
			}
			else
			{
				Debug.LogWarning("No transform found for " + siloItem.Name);
			}
		}

		if(siloItem.IsSilo)
		{
			TradingManager.UpdateCustomerDeliveryCheck();
		}
	}

	/// <summary>
	/// Only plays the flight; stock amounts are not changed. A target display switches the flight
	/// type to Other.
	/// </summary>
	public static void FlyItemsToBuilding(int itemId, int amount, Building emittingBuilding, UIObjectInfoDisplay flyToDisplay)
	{
		var siloItem = Items.Find(obj => obj.ID == itemId);
		if (siloItem == null)
		{
			return;
		}
		if (amount > 0)
		{
			var tmpObjectToFlyFrom = emittingBuilding != null ? emittingBuilding.transform : GameManager.LastSelectedTransform ?? GameManager.CameraFrontObject;
			if (tmpObjectToFlyFrom != null)
			{
				if (!GameManager.ActualVisitedFriendID.HasValue)
				{
					var flyingDisplayType = (flyToDisplay != null) ? ObjectInfoDisplayManager.FlyingDisplayType.Other : (siloItem.IsSilo ? ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct : ObjectInfoDisplayManager.FlyingDisplayType.ShelterProduct);
					ObjectInfoDisplayManager.CreateFlyingDisplay(tmpObjectToFlyFrom, amount, "Icon_" + itemId, flyingDisplayType, new Vector2(70f, 70f), flyToDisplay, emittingBuilding);
				}
				else
				{
					ObjectInfoDisplayManager.CreateFlyingDisplay(tmpObjectToFlyFrom, amount, "Icon_" + itemId, ObjectInfoDisplayManager.FlyingDisplayType.Diamonds, new Vector2(70f, 70f));
				}
			}
		}
	}

	/// <summary>
	/// Adds without clamping, so negative amounts subtract and can go below zero, and positive ones
	/// can exceed capacity. Only positive amounts play a flight. While visiting a friend, a
	/// Diamonds-type flight plays and the storage bars are left unchanged.
	/// </summary>
	public static void AddItemAmount(int itemID, int amount, Building building = null, UIObjectInfoDisplay flyToDisplay = null)
	{
		if (Items.Find(obj => obj.ID == itemID) == null)
		{
			return;
		}
		var siloItem = Items.Find(obj => obj.ID == itemID);
		siloItem.Amount += amount;
		if (amount > 0)
		{
			var tmpObjectToFlyFrom = building != null ? building.transform : GameManager.LastSelectedTransform ?? GameManager.CameraFrontObject;
			if (tmpObjectToFlyFrom != null)
			{
				if (!GameManager.ActualVisitedFriendID.HasValue)
				{
					var flyingDisplayType = (flyToDisplay != null) ? ObjectInfoDisplayManager.FlyingDisplayType.Other : (siloItem.IsSilo ? ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct : ObjectInfoDisplayManager.FlyingDisplayType.ShelterProduct);
					ObjectInfoDisplayManager.CreateFlyingDisplay(tmpObjectToFlyFrom, amount, "Icon_" + itemID, flyingDisplayType, new Vector2(70f, 70f), flyToDisplay, building);

					if(siloItem.IsSilo)
					{
						// The amount is already included, so the bar animates from the total
						// before the change. Example: 35 held plus 5 gives a total of 40 and
						// animates from 35 to 40.
						var siloAmount = GetItemAmount(true);
						instance._siloDisplay.ChangeValue(SiloCapacity, siloAmount - amount, siloAmount, 0.2f);
					}
					else
					{
						var shelterAmount = GetItemAmount(false);
						instance._shelterDisplay.ChangeValue(ShelterCapacity, shelterAmount - amount, shelterAmount, 0.2f);
					}
				}
				else
				{
					ObjectInfoDisplayManager.CreateFlyingDisplay(tmpObjectToFlyFrom, amount, "Icon_" + itemID, ObjectInfoDisplayManager.FlyingDisplayType.Diamonds, new Vector2(70f, 70f));
				}
			}
			else
			{
				Debug.LogWarning("No transform found for " + siloItem.Name);
			}
		}

		// Any change to a silo item, including a deduction, makes TradingManager check deliveries
		// again.
		if(siloItem.IsSilo)
		{
			TradingManager.UpdateCustomerDeliveryCheck();
		}
	}

	/// <summary>
	/// Expects amountToAdd to be already counted in stock, and animates from the total minus it to
	/// the total.
	/// </summary>
	public static void ChangeSiloDisplay(int amountToAdd)
	{
		var siloAmount = GetItemAmount(true);
		instance._siloDisplay.ChangeValue(SiloCapacity, siloAmount - amountToAdd, siloAmount, 0.2f);
	}

	/// <summary>
	/// Changes the bar icon and animates from the current to the new amount against the booth
	/// capacity.
	/// </summary>
	public static void ChangeBoothDisplay(string iconSpriteName, int boothCapacity, int boothCurrentAmount, int boothNewAmount)
	{
		instance._boothDisplay.Icon.spriteName = iconSpriteName;
		instance._boothDisplay.ChangeValue(boothCapacity, boothCurrentAmount, boothNewAmount, 0.2f);
	}

	/// <summary>
	/// Replaces one half of the list. isSilo true removes crop and fruit recipes, false removes all
	/// others, and then the given ones are appended. The first call, with no recipes yet, only
	/// creates the list and adds.
	/// </summary>
	public static void SetRecipes(List<Recipe> recipes, bool isSilo)
	{
		if (Recipes != null && Recipes.Count > 0)
		{
			Recipes.RemoveAll(obj => (obj.Item.Category == "crop" || obj.Item.Category == "fruit") == isSilo);
		}
		else
		{
			Recipes = new List<Recipe>();
		}

		Recipes.AddRange(recipes);
	}

	public static void SetStock(int siloCapacity, int shelterCapacity)
	{
		SiloCapacity = siloCapacity;
		ShelterCapacity = shelterCapacity;
	}

	/// <summary>
	/// Sets only the capacity named by fromSilo.
	/// </summary>
	public static void SetStock(int capacity, bool fromSilo)
	{
		if(fromSilo)
		{
			SiloCapacity = capacity;
		}
		else
		{
			ShelterCapacity = capacity;
		}
	}

	public static void SetAnimals(List<Animal> animals)
	{
		Animals = animals;
	}

	/// <summary>
	/// Merges by stable building. An existing entry with ID 0 takes the new ID and amount,
	/// replacing its count; otherwise the amounts add up, so 3 plus 2 gives 5. The building state
	/// is not refreshed while visiting a friend.
	/// </summary>
	public static void AddAnimal(Animal animal)
	{
		var existingAnimal = Animals.Find(obj => obj.BuildingID == animal.BuildingID);
		if (existingAnimal == null)
		{
			Animals.Add(animal);
		}
		else if(existingAnimal.ID == 0)
		{
			existingAnimal.ID = animal.ID;
			existingAnimal.Amount = animal.Amount;
		}
		else
		{
			existingAnimal.Amount += animal.Amount;
		}


		if (!GameManager.ActualVisitedFriendID.HasValue)
		{
			BuildingManager.Buildings.Find(obj => obj.Data.ID == animal.BuildingID).ChangeState(Building.BuildingActionState.Shop);
		}
	}

	/// <summary>
	/// Expects an entry for the building. Above one animal it decrements and rebuilds the ring
	/// menu; at one it removes the entry and closes the window in production state.
	/// </summary>
	public static void RemoveAnimal(int buildingID)
	{
		var animal = Animals.Find(obj => obj.BuildingID == buildingID);
		if (animal.Amount > 1)
		{
			animal.Amount--;
			if (GameManager.ActualGameState == GameManager.GameState.Production)
			{
				InitializeRingMenu();
			}
		}
		else
		{
			Animals.Remove(animal);
			if (GameManager.ActualGameState == GameManager.GameState.Production)
			{
				GameManager.CloseOpenWindow();
			}
		}

		BuildingManager.Buildings.Find(obj => obj.Data.ID == animal.BuildingID).ChangeState(Building.BuildingActionState.Shop);
	}

	/// <summary>
	/// Drops every production of the building, placeholders included, before adding the given list.
	/// </summary>
	public static void SetProduction(int buildingID, List<Production> productions, ProductionType productionType)
	{
		Productions.RemoveAll(obj => obj.BuildingID == buildingID);
		Productions.AddRange(productions);

		var building = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == buildingID);
		if (building != null)
		{
			instance.ChangeProductionStates(building, productionType);
		}
	}

	/// <summary>
	/// Each real production replaces the first placeholder with a negative ID and the same building
	/// and item. A production without such a placeholder is not added here.
	/// </summary>
	public static void ChangeFakeToRealProductions(List<Production> productions)
	{
		if(productions != null && Productions != null)
		{
			foreach (var production in productions)
			{
				var index = Productions.FindIndex(obj => obj.ID < 0 && obj.BuildingID == production.BuildingID && obj.ItemID == production.ItemID);
				if(index >= 0 && index < Productions.Count) 
				{
					Productions[index] = production;
				}
			}

			if (GameManager.ActualGameState == GameManager.GameState.Production)
			{
				InitializeRingMenu();
			}
		}
	}

	/// <summary>
	/// Deducts each ingredient through AddItemAmount and adds a placeholder with ID -1, the full
	/// recipe duration and Started 0. The state change and sound apply to SelectedBuilding, not to
	/// the building argument.
	/// </summary>
	public static void CreateFakeProduction(Recipe recipe, Building building)
	{
		recipe.Ingredients.ForEach( obj => AddItemAmount(obj.ID, -obj.Amount, building));
		if (building.Data.ID != null)
		{
			var production = new Production
			{
				ID = -1,
				BuildingID = building.Data.ID.Value,
				Duration = recipe.Duration,
				ItemID = recipe.Item.ID,
				Started = 0,
			};
			Productions.Add(production);
		}
		AudioManager.PlaySound(instance.placeFieldSounds[UnityEngine.Random.Range(0, instance.placeFieldSounds.Count)]);
		instance.ChangeProductionStates(GameManager.SelectedBuilding, ProductionType.Produce);
	}

	/// <summary>
	/// Puts the building in production state and plays a sound chosen by the production type. A
	/// field harvest or product clip is skipped if the same clip is already playing. It then
	/// rebuilds whichever menu is open, which starts its coroutine.
	/// </summary>
	private void ChangeProductionStates(Building building, ProductionType productionType)
	{
		if (building == null)
		{
			return;
		}
		building.ChangeState(Building.BuildingActionState.Production);
		switch (productionType)
		{
			case ProductionType.Produce:

			break;
			
			case ProductionType.Collect:
				if (building is BuildingField)
				{
					var clip = harvestFieldSounds[UnityEngine.Random.Range(0, this.harvestFieldSounds.Count)];
					if(!AudioManager.IsSoundPlaying(clip.name))
					{
						AudioManager.PlaySound(clip);
					}
				} else if (building is BuildingStable){
					BuildingStable stable = (BuildingStable)building;
					stable.PlayAnimalSound();
				}
				else
				{
					var clip = collectProductSounds[UnityEngine.Random.Range(0, this.collectProductSounds.Count)];
					if(!AudioManager.IsSoundPlaying(clip.name))
					{
						AudioManager.PlaySound(clip);
					}
				}
			break;
			
			case ProductionType.InstantFinish:
			 	AudioManager.PlaySound(this.instantFinishSound);
			break;
			
			default:
			
			break;
		}

		switch (GameManager.ActualGameState)
		{
			case GameManager.GameState.Production:
			InitializeRingMenu();
			break;

			case GameManager.GameState.Booth:
			InitializeBoothMenu();		
			break;
		}
	}

	public static string GetItemName(int itemID)
	{
		var item = Items.Find(obj => obj.ID == itemID);
		return item != null ? item.Name : "Unknown Item";
	}

	/// <summary>
	/// Slots equal the building level, except fields, which always have 4, and stables, which have
	/// one per animal or 0 without an entry. Example: a level 3 production building gets 3 slots.
	/// </summary>
	public static int GetAvailableSlots(Building building)
	{
		int slots = building.Data.Level;
		if (building is BuildingField)
		{
			slots = 4; //Fields always just have four slots to prevent buggy behaviour
		}
		else if (building is BuildingStable)
		{
			var animal = Animals.Find(obj => obj.BuildingID == building.Data.ID.Value);
			slots = animal != null ? animal.Amount : 0;
		}

		return slots;
	}

	/// <summary>
	/// This overload lets ProduceItemRequest pass it as the predicate to List.Find on recipe
	/// ingredients.
	/// </summary>
	public static bool IsLastAgricultureItem(Item item)
	{
		return IsLastAgricultureItem(item.ID, item.Amount);
	}

	/// <summary>
	/// True only for a crop whose whole held amount would be used and that has no running
	/// production of the same item. GetItem must find the item, or Category is read from null.
	/// The amount defaults to a single item, as a character action uses one.
	/// </summary>
	public static bool IsLastAgricultureItem(int itemID, int amount = 1)
	{
		bool isLast = false;
		var siloItem = GetItem(itemID);
		if (siloItem.Category == "crop"
		    && siloItem.Amount == amount)
		{
			// Any listed production of the item counts, placeholders included.
			if (!Productions.Exists(obj => obj.ItemID == siloItem.ID))
			{
				isLast = true;
			}
			
		}
		return isLast;
	}

	/// <summary>
	/// Sums every stock item of that storage, zero amounts included, and ignores booths.
	/// </summary>
	public static int GetItemAmount(bool fromSilo)
	{
		int amount = 0;
		var items = Items.FindAll(obj => obj.IsSilo == fromSilo);
		if (items != null && items.Count > 0)
		{
			items.ForEach(obj => amount += obj.Amount);
		}
		return amount;
	}

	/// <summary>
	/// First tries a building with a free slot. Failing that, it uses the animal's stable, the
	/// building running this item, or any building of the recipe type. Items without a recipe
	/// resolve to the trader for purchase items while it is active, or to the building of a tree
	/// that yields the item.
	/// </summary>
	public static Building GetFreeBuildingFromItem(int itemID)
	{
		var recipe = Recipes.Find(obj => obj.Item.ID == itemID);
		if(recipe != null)
		{
			Building building = GetFreeBuilding(recipe.IsAnimalProduction ? recipe.AnimalID : recipe.BuildingID, recipe.IsAnimalProduction);

			if (building == null)
			{
				if(recipe.IsAnimalProduction)
				{
					var animal = Animals.Find(obj => obj.ID == recipe.AnimalID);
					if(animal != null)
					{
						building = BuildingManager.Buildings.Find(obj => obj.Data.ID == animal.BuildingID);
					}
				}
				else
				{
					var production = Productions.Find(obj => obj.ItemID == itemID);
					if(production == null)
					{
						building = BuildingManager.Buildings.Find(obj => obj.Data.Type == recipe.BuildingID);
					}
					else
					{
						building = BuildingManager.Buildings.Find(obj => obj.Data.ID == production.BuildingID);
					}
				}			
			}
			return building;
		}
		else
		{
			var item = Items.Find(obj => obj.ID == itemID);
			if(item != null && item.QuestType == "purchase" && BuildingTrader.Instance.gameObject.activeSelf)
			{
				return BuildingTrader.Instance;
			}

			var tree = DecorationManager.Decorations.Find(obj => obj is DecorationManager.TreeDecoration && ((DecorationManager.TreeDecoration)obj).ItemID == itemID);
			if(tree != null)
			{
				return BuildingManager.Buildings.Find(obj => obj.Data.ID == tree.BuildingID);
			}
		}
		return null;
	}

	/// <summary>
	/// Steps to the next or previous building of the same base type, ignoring free slots. Buildings
	/// under construction are excluded and the rest are ordered by distance from the world origin,
	/// with wrap-around at both ends, so rootBuilding is expected to be in that list.
	/// </summary>
	public static Building GetFreeProductionBuilding(Building rootBuilding, bool next = true)
	{
		if(rootBuilding == null || BuildingManager.Buildings == null || rootBuilding.Data == null || rootBuilding.Data.BaseType == null)
		{
			return null;
		}

		List<Building> buildingsOfSameBaseType = BuildingManager.Buildings.FindAll(building => building.Data.BaseType == rootBuilding.Data.BaseType && !building.UnderConstruction);
		var buildingsOfSameBaseTypeSorted = BuildingManager.Buildings.FindAll(building => building.Data.BaseType == rootBuilding.Data.BaseType && !building.UnderConstruction).OrderBy(building => Vector3.Distance(Vector3.zero, building.transform.position)).ToList();

		int index = buildingsOfSameBaseTypeSorted.IndexOf(rootBuilding);

		if(next)
		{
			if(index == buildingsOfSameBaseTypeSorted.Count - 1)
			{
				return buildingsOfSameBaseTypeSorted[0];
			}

			return buildingsOfSameBaseTypeSorted[index + 1];
		}
		else
		{
			if(index == 0)
			{
				return buildingsOfSameBaseTypeSorted[buildingsOfSameBaseType.Count - 1];
			}

			return buildingsOfSameBaseTypeSorted[index - 1];
		}
	}

	/// <summary>
	/// In animal mode, looks only at the stable holding that animal; otherwise it looks at every
	/// building of the type. Returns the first one with more slots than productions, or null.
	/// </summary>
	public static Building GetFreeBuilding(int id, bool isAnimalID = false)
	{
		List<Building> buildingsOfSameType = null;
		if (isAnimalID)
		{
			var animal = Animals.Find(obj => obj.ID == id);
			if (animal != null)
			{
				buildingsOfSameType = BuildingManager.Buildings.FindAll(obj => obj.Data.ID.HasValue && obj.Data.ID == animal.BuildingID );
			}
		}
		else
		{
			buildingsOfSameType = BuildingManager.Buildings.FindAll(obj => obj.Data.Type == id);
		}

		if (buildingsOfSameType != null && buildingsOfSameType.Count > 0)
		{
			foreach (var building in buildingsOfSameType)
			{
				if (GetAvailableSlots(building) > Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value).Count)
				{
					return building;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first field holding a production at or below zero duration, or null.
	/// </summary>
	public static Building GetAnyFieldReadyToCollect()
	{
		foreach (var building in BuildingManager.Buildings.FindAll(obj => obj is BuildingField))
		{
			//Check if item is ready to collect
			var productions = Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value && obj.Duration <= 0);
			if (productions.Count > 0)
			{
				return building;
			}
		}

		return null;
	}

	/// <summary>
	/// Same search as the field version, over production buildings.
	/// </summary>
	public static Building GetAnyProductionBuildingReadyToCollect()
	{
		foreach (var building in BuildingManager.Buildings.FindAll(obj => obj is BuildingProduction))
		{
			//Check if item is ready to collect
			var productions = Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value && obj.Duration <= 0);
			if (productions.Count > 0)
			{
				return building;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first field with a free slot that is not under construction, or null.
	/// </summary>
	public static Building GetAnyFieldReadyToProduce()
	{
		foreach (var building in BuildingManager.Buildings.FindAll(obj => obj is BuildingField))
		{
			if (GetAvailableSlots(building) > Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value).Count && !building.Data.UnderConstruction)
			{
				return building;
			}
		}

		return null;
	}

	/// <summary>
	/// -1 searches production buildings; any other value searches every building of that Data.Type,
	/// whatever its class. buildingToIgnore is passed over, so the caller is never returned to
	/// itself.
	/// </summary>
	public static Building GetAnyProductionBuildingReadyToProduce(int buildingType = -1, Building buildingToIgnore = null)
	{
		if (buildingType == -1)
		{
			foreach (var building in BuildingManager.Buildings.FindAll(obj => obj is BuildingProduction))
			{
				if(buildingToIgnore == null || buildingToIgnore != building)
				{
					//Check if a production slot is free
					if (GetAvailableSlots(building) > Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value).Count && !building.Data.UnderConstruction)
					{
						return building;
					}
				}
			}
		}
		else
		{
			foreach (var building in BuildingManager.Buildings.FindAll(obj => obj.Data.Type == buildingType))
			{
				if(buildingToIgnore == null || buildingToIgnore != building)
				{
					//Check if a production slot is free
					if (GetAvailableSlots(building) > Productions.FindAll(obj => obj.BuildingID == building.Data.ID.Value).Count && !building.Data.UnderConstruction)
					{
						return building;
					}
				}
			}
		}

		return null; 
	}

	/// <summary>
	/// Items and Recipes are not created here and come later from SetItems and SetRecipes.
	/// </summary>
	private void Awake()
	{
		instance = this;
		Animals = new List<Animal>();
		Productions = new List<Production>();
		SiloBoosters = new List<SiloBooster>();

		StructureLevelUpParticle = Resources.Load<GameObject>("Particles/StructureLevelUpParticle");
	}

	/// <summary>
	/// Counts down every production, placeholders included, once per frame.
	/// </summary>
	private void Update()
	{
		foreach (var production in Productions)
		{
			CheckForProductionDuration(production);
		}
	}

	/// <summary>
	/// The boost runs only after game start and never while visiting a friend's farm.
	/// </summary>
	private void FixedUpdate ()
	{
		if(GameManager.GameInitialized) 
		{
			if (!GameManager.ActualVisitedFriendID.HasValue) 
			{
				UpdateSiloBoostTimer();
			}
		}
	}

	/// <summary>
	/// Runs every fixed step but ticks once per second. Crossing 21600 seconds downward clears the
	/// six-hour key and shows the silo. Below 360 with that key still set it does the same. At zero
	/// it closes the storage menu, fetches items again and sets the ended flag for the popup.
	/// </summary>
	private void UpdateSiloBoostTimer ()
	{
		updateSiloBoostTimer -= Time.fixedDeltaTime;
		if (updateSiloBoostTimer > 0)
		{
			return;
		}
		updateSiloBoostTimer = 1f;
		if (SiloBoostEndTimer > 0)
		{
			// Read before the decrement, so the crossing fires only once. Example: 21601 is big,
			// becomes 21600 and fires; the next tick starts at 21600, which is not big.
			var isBoostBig = SiloBoostEndTimer > 21600; // 6h
			SiloBoostEndTimer--;

			if(isBoostBig && SiloBoostEndTimer <= 21600)
			{
				PlayerPrefs.DeleteKey("storageBoost6HourTimer_" + GameManager.Player.ID);
				InitializeStockMenu(true, true);
			}
			else if(!isBoostBig && SiloBoostEndTimer <= 360 && PlayerPrefs.HasKey("storageBoost6HourTimer_" + GameManager.Player.ID))
			{
				PlayerPrefs.DeleteKey("storageBoost6HourTimer_" + GameManager.Player.ID);
				InitializeStockMenu(true, true);
			}
			
			if (SiloBoostEndTimer <= 0)
			{
				SiloBoostEndTimer = 0;
				GameManager.GetGUIElement<GUIStorageMenu>().OnClickClose();
				NetworkRequests.GetItems();
				PlayerPrefs.SetInt("storageBoostEndedTimer_" + GameManager.Player.ID, 1);
			}
		}
		else 
		{
			// The boost-ended popup waits until 30 seconds after scene load, no open window, no
			// running show, the ended flag being set and the capacity back to its unboosted value;
			// it then clears both keys so it shows once.
			if(GameManager.TimeSinceSceneLoad > 30 && !GameManager.IsAnyWindowOpen && !CircusShowManager.ShowIsPlaying && !DolphinShowManager.Instance.ShowIsPlaying && PlayerPrefs.HasKey("storageBoostEndedTimer_" + GameManager.Player.ID) && SiloCapacity == SiloAmountWithoutBooster)
			{
				InitializeStockMenu(true, true);
				PlayerPrefs.DeleteKey("storageBoostEndedTimer_" + GameManager.Player.ID);
				PlayerPrefs.DeleteKey("storageBoost6HourTimer_" + GameManager.Player.ID);
			}
		}
	}

	/// <summary>
	/// Duration keeps falling past zero until it reaches -1, and the building state is refreshed on
	/// that tick. Example: a 10-second production becomes collectable after 10 seconds and stops
	/// counting at about 11.
	/// </summary>
	private static void CheckForProductionDuration(Production production)
	{
		if (production.Duration > -1)
		{
			production.Duration -= Time.deltaTime;
			
			if (production.Started.HasValue)
			{
				production.Started += Time.deltaTime;
			}

			if (production.Duration <= -1)
			{
				var building = BuildingManager.Buildings.Find(obj => obj.Data.ID.Value == production.BuildingID);
				if (building != null)
				{
					building.ChangeState(Building.BuildingActionState.Production);
				}
			}
		}
	}

	/// <summary>
	/// Limits the dialog per six-minute window. Calls while it is open are not counted. After five
	/// dialogs inside a window, the next call opens the double-upgrade offer instead and starts a
	/// new window.
	/// </summary>
	public static void ShowFullStorage(bool isSilo)
	{
		if(instance._lastTimeShowed == default(DateTime)) {
			instance._lastTimeShowed = DateTime.Now;
		}
		
		var guiFullStorage = GameManager.GetGUIElement<GUIFullStorage>();

		//In case any overlay is called from quest e.g. full storage is now overlaid
		if(guiFullStorage.IsOpen)
			return;

		// A window older than six minutes restarts the count, so sparse calls always open the
		// dialog.
		if ((DateTime.Now - instance._lastTimeShowed).TotalSeconds >= (6 * 60))
		{
			instance._timesShowed = 0;
			instance._lastTimeShowed = DateTime.Now;
		}

		if ((DateTime.Now - instance._lastTimeShowed).TotalSeconds < (6 * 60) && instance._timesShowed >= 5)
		{
			ShowDoubleUpgradePopup(isSilo);
			instance._timesShowed = 0;
			instance._lastTimeShowed = DateTime.Now;
			return;
		}
		
		instance._timesShowed++;

		if(isSilo) {
			RecordFullSilo();
		}

		guiFullStorage.Initialize(isSilo);
	}
	
	/// <summary>
	/// Sends a stat whose key holds the local date and time to the minute, with value 1.
	/// </summary>
	public static void RecordFullSilo() {
		NetworkRequests.SaveStat("Storage_Full_" + DateTime.Now.ToString("dd.MM.yyyy HH:mm"), 1);
	}

	public static void CloseBoothRingMenu()
	{
	}
}
