/*
 * Keeps the shared state for the trading post's customers and trucks and for the trader, and runs
 * their timers. Player actions go out as NetworkRequests calls. The matching callbacks replace the
 * static lists or the current trading and then refresh the buildings and the GUI. Update ticks
 * every countdown once per frame and changes building states or sends follow-up requests when a
 * countdown runs out. Awake must run before any static member that uses instance, Customers or
 * Trucks. Trader availability depends on the level stored by SetTraderLevel, which
 * OnFinishedLoading and OnLevelUp compare with the player's level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Circus.Dialogs;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Customer and Trading Truck Management
/// </summary>
// ReSharper disable once CheckNamespace
public class TradingManager : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Minimum player level at which the trader is available. It stays 0 until SetTraderLevel
    /// receives a non-null value.
    /// </summary>
    private static int _minTraderLevel;

    //Instance Variable
    private static TradingManager instance;

    // Our Trading Class
    public static Trading CurrentTrading;

    //Timer
    private float tradingPostUpdateTimer = -1;
    /// <summary>
    /// Unlike the per-instance trading post timer above it, this holds an absolute Time.time
    /// deadline rather than a countdown. GetCurrentTradingsRequest sets it 360 seconds ahead, and
    /// the -1 start value keeps Update from polling before the first request.
    /// </summary>
    private static float traderUpdateTimer = -1f;

    /// <summary>
    /// Played by GetTruckMoneyRequest through the static instance, so a TradingManager must exist
    /// in the scene.
    /// </summary>
    [SerializeField]
    private AudioClip GetMoneySound;
    /// <summary>
    /// Also played when a truck is accelerated, when a slot is bought and when a customer cooldown
    /// is skipped.
    /// </summary>
    [SerializeField]
    private AudioClip skipCooldownSound;

    public static List<ProductionManager.Item> temporaryShoppingCart = new List<ProductionManager.Item>();

    //TraderConfig Items
    public static List<TraderConfigItem> TraderConfigItems = new List<TraderConfigItem>();

    #endregion

    #region Classes

    /// <summary>
    /// Customer entry received from the server. Update counts Duration down in seconds until it
    /// reaches 0. SkipCooldownRequest reads SkipCost.Value, and UpdateLeasingButton expects at
    /// least one entry in Items.
    /// </summary>
    public class Customer
    {
        public int Avatar;
        public float Duration;
        public int ID;
        public List<ProductionManager.Item> Items;
        public int Money;
        public int? SkipCost;
    }

    /// <summary>
    /// A TransitDuration of 0 or less means the truck is waiting at the post. Rented trucks (ID
    /// above 1) also count LeasingDuration down. Object is the scene display that
    /// SetTruckDataCallback creates or carries over.
    /// </summary>
    public class Truck
    {
        public int ID;
        public float LeasingDuration;
        public int Money;
        public TruckDisplay Object;
        public float TransitDuration;
    }

    /// <summary>
    /// LeaseTruckRequest compares Cost with the player's coins before asking to rent TruckID.
    /// </summary>
    public class LeasingType
    {
        public int Cost;
        public int Discount;
        public int Duration;
        public int ID;
        public int TruckID;
    }

    /// <summary>
    /// Filter data for the trader tabs. A Coins value of 0 or less puts the item in the money tabs,
    /// and a positive value moves it to the Fifth tab. Category picks the money tab.
    /// </summary>
    public class TraderConfigItem
    {
        public int AmountMax;
        public int AmountMin;
        public string Category;
        public int Coins;
        public int ID;
        public int Money;
    }

    public class TradingItem
    {
        public int Amount;
        public int ItemID;
        public int TradingID;
    }

    /// <summary>
    /// Update counts SecondsLeft down each frame. When it reaches 0 it is clamped there and
    /// ReadyToReceiveItems runs once.
    /// </summary>
    public class Trading
    {
        public int Duration;
        public int EndTimeStamp;
        public int ID;
        public List<TradingItem> Items;
        public bool Received;
        public float SecondsLeft;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Read-only view of the level set by SetTraderLevel.
    /// </summary>
    public static int LevelTraderTrailerUsable
    {
        get { return _minTraderLevel; }
    }

    /// <summary>
    /// get/set current duration of all active trucks in transit
    /// </summary>
    public static float FullTruckTransitTime { get; set; }

    /// <summary>
    /// Customers and Trucks start as empty lists in Awake. The callbacks replace the whole list
    /// rather than editing it.
    /// </summary>
    public static List<Customer> Customers { get; private set; }
    public static List<Truck> Trucks { get; private set; }
    /// <summary>
    /// Null until SetLeasingTypes runs, and LeaseTruckRequest reads it without a null check.
    /// </summary>
    public static List<LeasingType> LeasingTypes { get; private set; }
    /// <summary>
    /// Stays 0 until SetSlotCostCallback runs, so a slot purchase then passes the coin check.
    /// </summary>
    public static int SlotCost { get; private set; }

    /// <summary>
    /// Counts trucks whose transit time has run out. Example: transit durations 0, 12.5 and -0.3
    /// give 2.
    /// </summary>
    public static int CountTrucksWaiting
    {
        get
        {
            if (Trucks == null || Trucks.Count == 0)
            {
                return 0;
            }
            return Trucks.FindAll(obj => obj.TransitDuration <= 0).Count;
        }
    }

    #endregion

    #region Functions

    #region Customer

    /// <summary>
    /// Stores the new customer list and puts the trading post back into the Production state. The
    /// GUI is refreshed only while the trading screen is the active game state.
    /// </summary>
    public static void SetQuestsCallback(List<Customer> customers)
    {
        Customers = customers;

        BuildingTradingPost.Instance.ChangeState(Building.BuildingActionState.Production);

        if (GameManager.ActualGameState == GameManager.GameState.Trading)
        {
            (GameManager.GetGUIElement(typeof(GUICustomer)) as GUICustomer).Initialize();
            instance.UpdateLeasingButton();
        }
    }

    /// <summary>
    /// The flag starts true when any truck has finished its transit. Otherwise it is true only if
    /// no customer has strictly more of their first item in stock than they ask for. Example: a
    /// single customer who wants 5 with exactly 5 stored gives true. An empty customer list also
    /// gives true.
    /// </summary>
    private void UpdateLeasingButton()
    {
        var hasTruckTransit = false;
        foreach (var truck in Trucks)
        {
            if (truck.TransitDuration <= 0)
            {
                hasTruckTransit = true;
                break;
            }
        }

        if (!hasTruckTransit)
        {
            hasTruckTransit = !Customers.Exists(customer => ProductionManager.GetItemAmount(customer.Items[0].ID) > customer.Items[0].Amount);
        }

        GameManager.GetGUIElement<GUICustomer>().UpdateLeasingButton(hasTruckTransit);
    }

    public static void SetSlotCostCallback(int slotCost)
    {
        SlotCost = slotCost;
    }

    #endregion

    #region Truck

    /// <summary>
    /// Reconciles the scene truck objects with the new server list by ID. Removed trucks are
    /// destroyed, new trucks get a prefab instance, and kept trucks reuse their object, so no truck
    /// object is duplicated or leaked across refreshes.
    /// </summary>
    public static void SetTruckDataCallback(List<Truck> trucks)
    {
        //  Remove the old trucks which are not in the new data
        foreach (var oldTruckData in Trucks)
        {
            // The lambda compares IDs against the incoming list, so a truck whose ID survives
            // keeps its object.
            if (!trucks.Exists(obj => obj.ID == oldTruckData.ID))
            {
                Destroy(oldTruckData.Object.gameObject);
            }
        }

        // Loop through all of the new trucks
        foreach (var newTruckData in trucks)
        {
            // If we have an existing truck ...
            var oldTruckData = Trucks.Find(obj => obj.ID == newTruckData.ID);

            // ... load the missing truck with the appropriate prefab.
            if (oldTruckData == null)
            {
                // The resource path is built from the ID, for example ID 3 loads "Trucks/Truck3".
                // That resource must be a GameObject prefab carrying a TruckDisplay component.
                var truckObj = Instantiate(Resources.Load("Trucks/Truck" + newTruckData.ID)) as GameObject;
                newTruckData.Object = truckObj.GetComponent<TruckDisplay>();
            }
                // Otherwise just reference the truck that was already loaded.
            else
            {
                // Carries over the existing display, because the old Truck instance is dropped
                // when the list is swapped below.
                newTruckData.Object = oldTruckData.Object;
            }
        }

        //  Set the new truckData from WebService 
        Trucks = trucks;
        // Initialize runs on every display after the swap, reused ones included, so they show the
        // new data.
        Trucks.ForEach(obj => obj.Object.Initialize());

        // Sets the Truck state, then refreshes the leasing button through the instance.
        BuildingTradingPost.Instance.ChangeState(Building.BuildingActionState.Truck);
        instance.UpdateLeasingButton();
    }

    public static void SetLeasingTypes(List<LeasingType> leasingTypes)
    {
        LeasingTypes = leasingTypes;
    }

    #endregion

    /// <summary>
    /// Need for upgrade Action
    /// </summary>
    public static void InitializeMenu(bool checkForTruckWithMoney = true)
    {
        // Find returns the first truck that has arrived and still carries money. When such a truck
        // exists and checking is on, the money is collected instead of opening the menu.
        var truck = Trucks.Find(obj => obj.TransitDuration <= 0 && obj.Money > 0);

        if (truck != null && checkForTruckWithMoney)
        {
            GetTruckMoneyRequest();
        }
        else
        {
            instance.StartCoroutine(InitializeMenuCoroutine());
        }
    }

    /// <summary>
    /// Initializes the Menu and displays if all callbacks are done
    /// </summary>
    private static IEnumerator InitializeMenuCoroutine()
    {
        // Waits frame by frame behind a wait screen until no network request is running. One more
        // frame passes before the screen is hidden and the menu is opened.
        if (NetworkManager.RequestInProgress)
        {
            GameManager.ShowWaitForNetworkScreen(true, false);
            while (NetworkManager.RequestInProgress)
            {
                yield return null;
            }
            yield return null;
            GameManager.ShowWaitForNetworkScreen(false, false);
        }

        GameManager.OpenTradingMenu();

        (GameManager.GetGUIElement(typeof(GUICustomer)) as GUICustomer).Initialize();
        instance.UpdateLeasingButton();
    }


    #region TradingPost

    /// <summary>
    /// Loads the full truck back if possible and starts the Truck transit
    /// </summary>
    public static void ServeCustomerRequest(Customer quest)
    {
        // Only the first truck in the list is checked for serving or acceleration.
        if (quest == null || Trucks == null || Trucks.Count == 0)
        {
            return;
        }

        // Truck is waiting
        if (Trucks[0].TransitDuration <= 0)
        {
            // Check if we have new milk as the last agricultural product
            var milkItem = quest.Items.Find(ProductionManager.IsLastAgricultureItem);

            // When the quest would take the last agricultural item, the player is shown
            // GUILastItem instead of the request being sent. That dialog gets a field building
            // with fewer than 4 productions, or null if none matches.
            if (milkItem != null && BuildingManager.Buildings != null && ProductionManager.Productions != null)
            {
                var buildingField = BuildingManager.Buildings.Find(
                    obj => (obj is BuildingField) &&
                    ProductionManager.Productions.FindAll(production => obj.Data != null && production.BuildingID == obj.Data.ID.Value).Count < 4);

                (GameManager.GetGUIElement(typeof(GUILastItem)) as GUILastItem).Initialize(milkItem, buildingField);
                
                return;
            }

            // Otherwise
            if (Trucks[0].Money > 0)
            {
                // Truck money is collected before the serve request is sent.
                NetworkRequests.GetTruckMoney();
            }

            NetworkRequests.ServeCustomer(quest.ID);
        }
        else
        {
            (GameManager.GetGUIElement(typeof(GUITruckAccelerate)) as GUITruckAccelerate).Initialize(1);
        }
    }

    /// <summary>
    /// Dismisses a customer, because the player does not want to serve them
    /// </summary>
    public static void DeleteQuestRequest(Customer quest)
    {
        // The quest must not be null, because its ID is read directly.
        NetworkRequests.DismissCustomer(quest.ID);
    }

    /// <summary>
    /// Transfers Money From Callback to Player
    /// </summary>
    public static void GetTruckMoneyRequest()
    {
        // The sound plays when the request is sent, without waiting for its reply.
        NetworkRequests.GetTruckMoney();

        AudioManager.PlaySound(instance.GetMoneySound);
    }

    /// <summary>
    /// Leases a Truck and sends the inputted Coins.
    /// </summary>
    public static void LeaseTruckRequest(int id)
    {
        // Find returns null when no leasing type has this ID. Example: a cost of 20 with 15 coins
        // opens the not-enough-currency dialog and sends no request.
        var item = LeasingTypes.Find(obj => obj.ID == id);
        if (item.Cost <= GameManager.Player.Coins)
        {
            NetworkRequests.RentTruck(id);
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    #region Skip Timer

    /// <summary>
    /// Sends an request to Skip a Truck's Cooldown
    /// </summary>
    public static void AccelerateTruckRequest()
    {
        // Only one skip request is sent, for the first truck in list order that is in transit and
        // is either truck 1 or still leased.
        foreach (var truck in Trucks)
        {
            if (truck.TransitDuration > 0 && (truck.ID == 1 || truck.LeasingDuration > 0))
            {
                NetworkRequests.SkipTruckTravelTime(truck.ID);
                break;
            }
        }
    }

    /// <summary>
    /// After Skip Callback we need sound for it
    /// </summary>
    public static void AccelerateTruckCallback()
    {
        AudioManager.PlaySound(instance.skipCooldownSound);
    }

    /// <summary>
    /// Buy Storable Slot for Truck
    /// </summary>
    public static void AddQuestSlotRequest()
    {
        // The sound plays before the request is sent. The check is a local coin comparison against
        // SlotCost.
        if (GameManager.Player.Coins >= SlotCost)
        {
            AudioManager.PlaySound(instance.skipCooldownSound);

            NetworkRequests.BuyCustomerSlot();
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    /// <summary>
    /// Skips the Customer's Cooldown
    /// </summary>
    public static void SkipCooldownRequest(Customer quest)
    {
        // SkipCost must have a value. With more than one second left the cooldown skip is paid
        // for. Otherwise the customers are simply refetched. Example: a Duration of 0.6 calls
        // GetCustomers.
        if (GameManager.Player.Coins >= quest.SkipCost.Value)
        {
            if (quest.Duration > 1)
            {
                AudioManager.PlaySound(instance.skipCooldownSound);

                NetworkRequests.SkipCustomerCooldown(quest.ID);
            }
            else
            {
                NetworkRequests.GetCustomers();
            }
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    #endregion

    /// <summary>
    /// Happens after a SkipWaitTime for the Callback but also neede after buying something
    /// </summary>
    public static void UpdateCustomerDeliveryCheck()
    {
        // Starts a 7-second countdown. When it expires, Update resets the post state and calls
        // this method again, so after the first call the check repeats every 7 seconds.
        instance.tradingPostUpdateTimer = 7;
    }

    /// <summary>
    /// Helper Function for if we have the Items in ProductionManager or in Booth
    /// </summary>
    /// <param name="quest"></param>
    /// <returns></returns>
    public static bool HasEnoughItemsForQuest(Customer quest)
    {
        // Each quest item must exist in ProductionManager.Items, or Find returns null. A quest
        // with no items returns true.
        var result = true;
        foreach (var item in quest.Items)
        {
            var Amount = ProductionManager.Items.Find(obj => obj.ID == item.ID).Amount;

            // Booth stock is added only when the main storage holds none of the item. Example:
            // need 4, storage 0, booths 2 and 3 gives 5, which is enough. Storage 2 skips the
            // booths and fails.
            if (Amount == 0)
            {
                foreach (var booth in ProductionManager.BoothSetup.Values)
                {
                    if (booth != null && booth.Inventory != null && booth.Inventory.Find(obj => obj.ID == item.ID) != null)
                    {
                        Amount += booth.Inventory.Find(obj => obj.ID == item.ID).Amount;
                    }
                }
            }

            result &= Amount >= item.Amount;

            // Any item that would use up the last agricultural product makes the whole quest fail,
            // and the loop stops there.
            if (ProductionManager.IsLastAgricultureItem(item.ID, item.Amount))
            {
                result = false;

                break;
            }
        }

        return result;
    }

    #region Trader

    /// <summary>
    /// // Load all items like WS-request
    /// </summary>
    public static void InitializeTraderMenu()
    {
        instance.StartCoroutine(InitializeTraderMenuCoroutine());
    }

    /// <summary>
    /// Opens the trader menu and show all Items with money costs.
    /// </summary>
    private static IEnumerator InitializeTraderMenuCoroutine()
    {
        // Uses the same wait-for-network pattern as InitializeMenuCoroutine before the menu opens.
        if (NetworkManager.RequestInProgress)
        {
            GameManager.ShowWaitForNetworkScreen(true, false);
            while (NetworkManager.RequestInProgress)
            {
                yield return null;
            }
            yield return null;
            GameManager.ShowWaitForNetworkScreen(false, false);
        }

        //Show all items with only Money
        var items = new List<ProductionManager.Item>();

        // Builds the initial list with the same filter as the First tab: money-priced items only,
        // in ProductionManager.Items order.
        foreach (var item in ProductionManager.Items)
        {
            var configItem = TraderConfigItems.Find(obj => obj.ID == item.ID && obj.Coins <= 0);
            if (configItem != null)
            {
                items.Add(item);
            }
        }

        GameManager.OpenTraderMenu();
        (GameManager.GetGUIElement(typeof(GUITraderMenu)) as GUITraderMenu).Initialize(items);
    }

    /// <summary>
    /// Updates the Item scrollviews for current tab
    /// </summary>
    public static void UpdateTraderMenu(GUITraderMenu.TraderTab selectedTab)
    {
        // Each tab rebuilds its list from ProductionManager.Items, matched by ID against
        // TraderConfigItems. Items without a config entry never appear. A tab value not listed
        // here gives an empty list.
        var itemsResult = new List<ProductionManager.Item>();

        switch (selectedTab)
        {
            case GUITraderMenu.TraderTab.First:
                foreach (var item in ProductionManager.Items)
                {
                    var configItem = TraderConfigItems.Find(obj => obj.ID == item.ID && obj.Coins <= 0);
                    if (configItem != null)
                    {
                        itemsResult.Add(item);
                    }
                }
                break;
            case GUITraderMenu.TraderTab.Second:
                foreach (var item in ProductionManager.Items)
                {
                    // Only money-priced items in the "animal" category.
                    var configItem = TraderConfigItems.Find(obj => obj.ID == item.ID && obj.Coins <= 0 && obj.Category == "animal");
                    if (configItem != null)
                    {
                        itemsResult.Add(item);
                    }
                }
                break;
            case GUITraderMenu.TraderTab.Third:
                foreach (var item in ProductionManager.Items)
                {
                    // StartsWith accepts any category that begins with "equip".
                    var configItem = TraderConfigItems.Find(obj => obj.ID == item.ID && obj.Coins <= 0 && obj.Category.StartsWith("equip"));
                    if (configItem != null)
                    {
                        itemsResult.Add(item);
                    }
                }
                break;
            case GUITraderMenu.TraderTab.Fourth:
                foreach (var item in ProductionManager.Items)
                {
                    // Product, fruit and crop categories share this tab.
                    var configItem = TraderConfigItems.Find(obj => obj.ID == item.ID && obj.Coins <= 0 && (obj.Category == "product" || obj.Category == "fruit" || obj.Category == "crop"));
                    if (configItem != null)
                    {
                        itemsResult.Add(item);
                    }
                }
                break;

            case GUITraderMenu.TraderTab.Fifth:
                foreach (var item in ProductionManager.Items)
                {
                    // The only tab that lists coin-priced items.
                    var configItem = TraderConfigItems.Find(obj => obj.ID == item.ID && obj.Coins > 0);
                    if (configItem != null)
                    {
                        itemsResult.Add(item);
                    }
                }
                break;
        }

        (GameManager.GetGUIElement(typeof(GUITraderMenu)) as GUITraderMenu).UpdateMenuItemScrollview(itemsResult);
    }

    /// <summary>
    /// Sends request to buy items from trader
    /// </summary>
    public static void BuyItemsRequest(List<ProductionManager.Item> items)
    {
        NetworkRequests.TraderBuyItems(items);
    }

    /// <summary>
    /// Callback our items are reset after buying
    /// </summary>
    public static void BuyItemsCallback(bool success, int money, int coins, Trading trading)
    {
        // On failure the coin conversion flow starts. On success the balances are overwritten with
        // the server's totals rather than changed by a difference.
        if (!success)
        {
            CoinConvertManager.InitializeRequest();
        }
        else
        {
            // Set money and coins
            GameManager.SetCoins(coins);
            GameManager.SetMoney(money);

            CurrentTrading = trading;
            BuildingTrader.Instance.ChangeState();
        }
    }

    /// <summary>
    /// Get the Diamond price for skipping trader time
    /// </summary>
    public static void GetSkipWaitingTimePriceRequest()
    {
        NetworkRequests.TraderGetSkipPrice();
    }

    /// <summary>
    /// Opens GUITraderCallBack with the diamond price returned by the server.
    /// </summary>
    public static void GetSkipWaitingTimeCallback(int diamondsValue)
    {
        (GameManager.GetGUIElement(typeof(GUITraderCallBack)) as GUITraderCallBack).Initialize(diamondsValue);
    }

    /// <summary>
    /// Send request to skip trader waiting time
    /// </summary>
    public static void SkipWaitingTimeRequest()
    {
        NetworkRequests.TraderSkipWaitingTime();
    }

    /// <summary>
    /// Sets the balances, shows one flying icon per delivered item, then refetches the trading,
    /// which restarts the 360-second poll. It also refreshes visitor item availability and restarts
    /// the 7-second delivery check.
    /// </summary>
    public static void SkipWaitingTimeCallback(int money, int coins, Trading trading)
    {
        GameManager.SetCoins(coins);
        GameManager.SetMoney(money);

        foreach (var item in trading.Items)
        {
            ObjectInfoDisplayManager.CreateFlyingDisplay(BuildingTrader.Instance.transform, item.Amount, "Icon_" + item.ItemID, ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct, new Vector2(70, 70));
        }

        BuildingTrader.Instance.PlayTween();
        BuildingTrader.Instance.HidePin();

        GetCurrentTradingsRequest();
        VisitorManager.UpdateItemAvailability();
        UpdateCustomerDeliveryCheck();
    }

    /// <summary>
    /// Changes BuildingTrader State and if ready for delivery GUI Trader Pin appears with same callback for Building
    /// </summary>
    public static void GetCurrentTradingsRequest()
    {
        // Example: at Time.time 100 the next poll is due after 460. Update sends it then, so
        // polling repeats every 360 seconds.
        traderUpdateTimer = Time.time + 360;
        NetworkRequests.TraderGetTradings();
    }

    /// <summary>
    /// Calback of upper function
    /// </summary>
    public static void GetCurrentTradingsCalback(Trading trading)
    {
        CurrentTrading = trading;
        BuildingTrader.Instance.ChangeState();
    }

    /// <summary>
    /// Normaly same use like BuyItems but only for Tradings
    /// </summary>
    public static void ReceiveItemsRequest()
    {
        // Sums every amount in the current trading, for example 3 and 5 give 8, to check the free
        // storage. CurrentTrading must not be null.
        int numItems = 0;
        foreach (var item in CurrentTrading.Items)
        {
            numItems += item.Amount;
        }

        if (ProductionManager.CheckIfStorageFull(true, numItems))
        {
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            (GameManager.GetGUIElement(typeof(GUITraderWarning)) as GUITraderWarning).Initialize(3);
        }
        else
        {
            NetworkRequests.TraderReceiveItems();
        }
    }

    /// <summary>
    /// Callback for tha same but need more extra-Flying-Icon bullshit and more tween playin
    /// </summary>
    public static void ReceiveItemscallback(Trading trading)
    {
        // Repeats the icon loop of SkipWaitingTimeCallback. It also adds up the amounts so the
        // silo display can change by the same total.
        int numItems = 0;
        foreach (var item in trading.Items)
        {
            ObjectInfoDisplayManager.CreateFlyingDisplay(BuildingTrader.Instance.transform, item.Amount, "Icon_" + item.ItemID, ObjectInfoDisplayManager.FlyingDisplayType.SiloProduct, new Vector2(70, 70));
            numItems += item.Amount;
        }

        ProductionManager.ChangeSiloDisplay(numItems);

        BuildingTrader.Instance.PlayTween();
        BuildingTrader.Instance.HidePin();

        GetCurrentTradingsRequest();
        VisitorManager.UpdateItemAvailability();
        UpdateCustomerDeliveryCheck();
    }

    /// <summary>
    /// Only for visualize Trader if ready for Callback
    /// </summary>
    public static void ReadyToReceiveItems()
    {
        // Runs from Update once the countdown hits 0. It closes an open skip-price dialog, clears
        // the trader cart and updates the trader building.
        if (CurrentTrading != null && CurrentTrading.SecondsLeft <= 0)
        {
            if (GameManager.GetGUIElement<GUITraderCallBack>().gameObject.activeSelf)
            {
                GameManager.GetGUIElement<GUITraderCallBack>().Close();
            }

            (GameManager.GetGUIElement(typeof(GUITraderMenu)) as GUITraderMenu).ClearShoppingCart(true);
            BuildingTrader.Instance.ChangeState();
        }
    }

    /// <summary>
    /// Needed after finishing save load function condition for Trader shows or not
    /// </summary>
    public static void SetTraderLevel(int? level)
    {
        // A null level leaves the previous value in place.
        if (level != null) _minTraderLevel = level.Value;
        else Debug.LogWarning("Trader Level is null!!");
    }

    /// <summary>
    /// Needed for trader live minimal animation flying forward and back for attract your attention
    /// </summary>
    public static void ShowTrader()
    {
        // Centers the camera on the trader, adds the click handler after 1 second and opens the
        // trader window after 2.5 seconds. Invoke finds both methods by name string, so renaming
        // them breaks the calls without a compile error.
        BuildingTrader.Instance.HideNotYetAvailablePin();
        CameraController.CenterOnPoint(BuildingTrader.Instance.transform.position.xz(), 2.5f);

        instance.Invoke("Subscribe", 1);
        instance.Invoke("OpenTraderWindow", 2.5f);

        GameManager.HideHUDs(false, true, true);
    }

    /// <summary>
    /// Small Helpers
    /// </summary>
    private void OpenTraderWindow()
    {
        // The trader must be the selected building before the menu opens.
        GameManager.SelectedBuilding = BuildingTrader.Instance;
        InitializeTraderMenu();
    }

    private void Subscribe()
    {
        // Removing the handler before adding it keeps it from being registered twice.
        InputManager.Click -= InputManagerOnClick;
        InputManager.Click += InputManagerOnClick;
    }

    /// <summary>
    /// One-shot handler: the first click restores the HUDs, removes the highlight, closes the
    /// dialog and unsubscribes itself.
    /// </summary>
    private static void InputManagerOnClick(Vector3 pos)
    {
        GameManager.ShowHUDs();
        BuildingTrader.Instance.Highlight(false);
        
        DialogManager.CloseDialog();

        InputManager.Click -= InputManagerOnClick;
    }

    #endregion

    #endregion

    #endregion

    #region Unity Functions

    private void Awake()
    {
        // Every static member that uses instance, Customers or Trucks depends on this running
        // first.
        instance = this;
        Customers = new List<Customer>();
        Trucks = new List<Truck>();
    }

    /// <summary>
    /// Subscribed by OnFinishedLoading. It uses an exact match, so the trader is shown only on the
    /// level-up that reaches the minimum level.
    /// </summary>
    private void OnLevelUp(int level)
    {
        if (level == _minTraderLevel)
        {
            ShowTrader();
        }
    }

    private void Update()
    {
        // Current Trading if Ready for Delivery
        if (CurrentTrading != null && CurrentTrading.SecondsLeft > 0)
        {
            // Counts down only while time is left. The clamp to 0 below keeps this branch from
            // running again.
            CurrentTrading.SecondsLeft -= Time.deltaTime;

            if (CurrentTrading.SecondsLeft <= 0)
            {
                CurrentTrading.SecondsLeft = 0;
                ReadyToReceiveItems();
            }
        }

        foreach (var customer in Customers)
        {
            // Customer Duration
            if (customer.Duration > 0)
            {
                // When a customer's cooldown ends, the post returns to the Production state.
                customer.Duration -= Time.deltaTime;

                if (customer.Duration <= 0)
                {
                    customer.Duration = 0;
                    BuildingTradingPost.Instance.ChangeState(Building.BuildingActionState.Production);
                }
            }
        }

        foreach (var truck in Trucks)
        {
            var state = Building.BuildingActionState.Truck;

            // Truck Returning after transit time
            if (truck.TransitDuration > 0)
            {
                // When a truck arrives, the post changes to the Truck state.
                truck.TransitDuration -= Time.deltaTime;

                if (truck.TransitDuration <= 0)
                {
                    BuildingTradingPost.Instance.ChangeState(state);
                }
            }

            // Truck Leaving if rented
            if (truck.ID > 1 && truck.LeasingDuration > -1)
            {
                // A rented truck counts its lease down until -1 instead of 0. The trucks are
                // refetched only once the lease has run out, the truck is home and it carries no
                // money.
                truck.LeasingDuration -= Time.deltaTime;

                // Update Trucks if rentet time is over
                if (truck.LeasingDuration <= -1 && truck.TransitDuration <= 0 && truck.Money <= 0)
                {
                    NetworkRequests.GetTrucks();
                }
            }
        }

        // Update Timer
        if (tradingPostUpdateTimer > 0)
        {
            // When this countdown expires, UpdateCustomerDeliveryCheck restarts it.
            tradingPostUpdateTimer -= Time.deltaTime;

            if (tradingPostUpdateTimer <= 0)
            {
                // Customer Quests for if you have the items
                BuildingTradingPost.Instance.ChangeState(Building.BuildingActionState.Production);

                UpdateCustomerDeliveryCheck();
            }
        }

        // The deadline is compared with Time.time. The -1 start value keeps this off until
        // GetCurrentTradingsRequest first sets it.
        if (traderUpdateTimer > 0 && traderUpdateTimer < Time.time)
        {
            GetCurrentTradingsRequest();
        }
    }

    #endregion


    /// <summary>
    /// When visiting a friend, the pin is hidden and no level check is made. Otherwise the pin is
    /// shown until the player reaches the trader level. The level-up handler is removed before it
    /// is added, so it is never registered twice.
    /// </summary>
    public static void OnFinishedLoading()
    {
        if (GameManager.ActualVisitedFriendID.HasValue)
        {
            BuildingTrader.Instance.HideNotYetAvailablePin();
            return;
        }

        if (GameManager.Player.Level >= _minTraderLevel)
        {
            BuildingTrader.Instance.HideNotYetAvailablePin();
        }
        else
        {
            LevelupManager.OnLevelUp -= instance.OnLevelUp;
            LevelupManager.OnLevelUp += instance.OnLevelUp;

            BuildingTrader.Instance.ShowNotYetAvailablePin();
        }
    }
}
