/*
 * Holds the state of a single wholesale customer, shown as a ship with a list of requested items,
 * and ties it to server requests and GUI windows. Server data enters through Initialize. Player
 * actions are split into Request methods, which send a NetworkRequests call, and Callback methods,
 * which apply the answer to the ship and refresh TradingManager's delivery check. Update counts
 * StartTime down to the ship's arrival and EndTime down to its departure, after which a new
 * customer is fetched. All static members work through Instance, so Awake must run before any of
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WholesaleCustomerManager : MonoBehaviour
{
    public static WholesaleCustomerManager Instance;

    [SerializeField]
    private Ship ship;

    [SerializeField]
    private AudioClip soundReward;

    [SerializeField]
    private AudioClip soundSkipCooldown;

    public Vector3 CameraPosition;
    
    /// <summary>
    /// Filled only by Initialize; null means no customer data has been loaded yet.
    /// </summary>
    public static List<ProductionManager.Item> RequestedItems { get; private set; }

    public static int RewardValue { get; private set; }

    public static float StartTime { get; private set; }

    public static float EndTime { get; private set; }

    public static float RewardValueExchangeRatio { get; private set; }

    public static int SkipCooldownDiamondPrice { get; private set; }

    public static float ExtendCustomerTime { get; private set; }

    public static int ExtendTimePrice { get; private set; }

    /// <summary>
    /// Player level from which OpenOverviewWindow opens the real window instead of a teaser popup.
    /// </summary>
    public static int UnlockLevel = 10;

    public static void Initialize(List<ProductionManager.Item> requestedItems, int rewardValue,
        float startTime, float endTime, float rewardValueExchangeRatio)
    {
        RequestedItems = requestedItems;
        RewardValue = rewardValue;
        StartTime = startTime;
        EndTime = endTime;
        RewardValueExchangeRatio = rewardValueExchangeRatio;
 
        // A start time of zero or less means the customer is already due, so the ship is anchored
        // at once. Otherwise it waits at home until Update counts StartTime down.
        Instance.ship.gameObject.SetActive(true);
        if(startTime <= 0f)
        {
            Instance.ship.Anchor();
        }
        else
        {
            Instance.ship.AtHome();
        }

        // The window opens straight away only if the game is already in the wholesale customer
        // state.
        if (GameManager.ActualGameState == GameManager.GameState.WholesaleCustomer)
        {
            OpenOverviewWindow();
        }
        
        TradingManager.UpdateCustomerDeliveryCheck();
        NoticeManager.Instance.UpdateTimer = 0f;
    }

    public static bool ReadyForDelivery()
    {
        // Nothing can be delivered without a request, or while the ship is in any state other than
        // Idle.
        if(RequestedItems == null || RequestedItems.Count <= 0 || Instance.ship.shipState != Ship.ShipState.Idle)
        {
            return false;
        }

        bool ready = true;
        foreach (ProductionManager.Item requestedItem in RequestedItems)
        {
            int amount = ProductionManager.Items.Find(obj => obj.ID == requestedItem.ID) != null ? ProductionManager.Items.Find(obj => obj.ID == requestedItem.ID).Amount : 0;
            if(amount == 0) //add up all booth items if not in backpack
            {
                foreach (ProductionManager.Booth booth in ProductionManager.BoothSetup.Values)
                {
                    if (booth != null && booth.Inventory != null && booth.Inventory.Find(obj => obj.ID == requestedItem.ID) != null)
                    {
                        amount += booth.Inventory.Find(obj => obj.ID == requestedItem.ID).Amount;
                    }
                }
            }

            // A single item that falls short makes the whole delivery not ready. Example: needing
            // 5 with 3 in the backpack yields 3, because booths are skipped when the backpack has
            // any, and fails. With none in the backpack and booths holding 2 and 4, it yields 6
            // and passes.
            if (requestedItem.Amount > amount)
            {
                ready = false;
                break;
            }
        }

        return ready;
    }

    public static void OpenOverviewWindow()
    {
        if (GameManager.Player.Level >= UnlockLevel)
        {
            Instance.StartCoroutine(OpenOverviewWindowCoroutine());
        }
        else
        {
            GameManager.GetGUIElement<GUITeaserPopup>().Initialize(GUITeaserPopup.TeaserType.WholesaleCustomer, -1);
        }
    }

    private static IEnumerator OpenOverviewWindowCoroutine()
    {
        // With no customer loaded, a fetch is started. The loop below waits for it, or for any
        // other running request, behind the wait screen before the menu opens.
        if(RequestedItems == null)
        {
            NetworkRequests.GetWholesaleCustomer();
        }

        if (NetworkManager.RequestInProgress)
        {
            GameManager.ShowWaitForNetworkScreen(true, false);
            while (NetworkManager.RequestInProgress)
            {
                yield return null;
            }
            // One extra frame passes after the request ends before the wait screen is hidden and
            // the menu opened.
            yield return null;
            GameManager.ShowWaitForNetworkScreen(false, false);
        }
        GameManager.OpenWholesaleCustomerMenu();
    }

    /// <summary>
    /// experienceAmount is the part of the reward taken as experience; without it the whole reward
    /// is paid as money, the way the customer window shows it.
    /// </summary>
    public static void ServeCustomerRequest(int experienceAmount = 0)
    {
        // If any requested item is a last agriculture item, the GUILastItem window opens for it
        // instead of serving. It gets the first field building with fewer than 4 productions, or
        // null if there is none.
        ProductionManager.Item lastAgricultureItem = RequestedItems.Find(ProductionManager.IsLastAgricultureItem);
        if(lastAgricultureItem != null)
        {
            GameManager.GetGUIElement<GUILastItem>().Initialize(lastAgricultureItem, BuildingManager.Buildings.Find(obj => obj is BuildingField && ProductionManager.Productions.FindAll(production => production.BuildingID == obj.Data.ID.Value).Count < 4));
        }
        else
        {
            NetworkRequests.ServeWholesaleCustomer(experienceAmount);
        }
    }

    /// <summary>
    /// Runs after a successful serve: it plays the reward sound and sends the ship off with true,
    /// where the dismiss path passes false.
    /// </summary>
    public static void ServeCustomerCallback()
    {
        AudioManager.PlaySound(Instance.soundReward, 1f, false);
        Instance.ship.Leave(true);
        TradingManager.UpdateCustomerDeliveryCheck();
    }

    public static void DismissCustomerRequest()
    {
        NetworkRequests.DismissWholesaleCustomer();
    }

    public static void DismissCustomerCallback()
    {
        Instance.ship.Leave(false);
        TradingManager.UpdateCustomerDeliveryCheck();
    }

    public static void SkipCustomerCooldownRequest()
    {
        // SkipCooldownDiamondPrice is set only by OpenSkipCustomerCooldownWindowCallback, so it
        // stays 0 until that price has been fetched; it is compared with the player's Coins.
        if (GameManager.Player.Coins >= SkipCooldownDiamondPrice)
        {
            NetworkRequests.SkipWholesaleCustomerCooldown();
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    public static void SkipCustomerCooldownCallback()
    {
        AudioManager.PlaySound(Instance.soundSkipCooldown, 1f, false);
        Instance.ship.Arrive();
        TradingManager.UpdateCustomerDeliveryCheck();
    }

    public static void OpenSkipCustomerCooldownWindowRequest()
    {
        NetworkRequests.GetSkipWholesaleCustomerCooldownPrice();
    }

    public static void OpenSkipCustomerCooldownWindowCallback(int diamondPrice)
    {
        SkipCooldownDiamondPrice = diamondPrice;
        GameManager.GetGUIElement<GUISkipWholesaleCustomerCooldown>().Initialize();
    }

    public static void OnFinishedLoading()
    {
        // Removing the handler before adding it leaves exactly one subscription, however often
        // loading finishes.
        LevelupManager.OnLevelUp -= Instance.OnLevelUp;
        LevelupManager.OnLevelUp += Instance.OnLevelUp;
    }

    public static bool IstWholesaleCustomerAvailable()
    {
        if(GameManager.Player.Level < UnlockLevel)
        {
            return false;
        }
        else
        {
            // Available once the level is unlocked and the arrival countdown is at zero or below;
            // the -1 set in Awake also counts.
            return StartTime <= 0f;
        }
    }

    private void OnLevelUp(int level)
    {
        // Only the level-up to exactly 10 stores the TriggerWholesaleCustomer flag and fetches a
        // customer.
        if(level == 10)
        {
            PlayerPrefs.SetInt("TriggerWholesaleCustomer", 1);
            NetworkRequests.GetWholesaleCustomer();
        }
    }

    public static void MoveCamToWholesaleCustomer()
    {
        Instance.StartCoroutine(Instance.MoveCamToWholesaleCustomerCoroutine());
    }

    private IEnumerator MoveCamToWholesaleCustomerCoroutine()
    {
        CameraController.MoveToPoint(CameraPosition, Quaternion.identity, 1f, true);

        // Waits 2 s after starting the camera move before the building's click action runs.
        yield return new WaitForSeconds(2f);

        BuildingWholesaleCustomer.Instance.ClickAction(false);
    }

    private void Update()
    {
        // While a friend's farm is being visited, the ship is hidden; Initialize is what activates
        // it again.
        if(GameManager.ActualVisitedFriendID != null && Instance.ship.gameObject.activeSelf)
        {
            Instance.ship.gameObject.SetActive(false);
        }

        // StartTime is the number of seconds until the ship arrives. The arrival work runs once,
        // on the frame the value crosses zero, because later frames skip the countdown.
        if (StartTime > 0f)
        {
            StartTime -= Time.deltaTime;
            if (StartTime <= 0f)
            {
                Instance.ship.Arrive();
                TradingManager.UpdateCustomerDeliveryCheck();

                if (GameManager.ActualGameState == GameManager.GameState.WholesaleCustomer)
                {
                    OpenOverviewWindow();
                }

                NoticeManager.Instance.UpdateTimer = 0f;
            }
        }

        // EndTime runs down to -1 rather than 0, and -1 is also the idle value set in Awake.
        // Example: with EndTime at 0.5, the ship leaves about 1.5 s later, and then a new customer
        // is requested.
        if(EndTime > -1f)
        {
            EndTime -= Time.deltaTime;
            if (EndTime <= -1)
            {
                Instance.ship.Leave(false);
                TradingManager.UpdateCustomerDeliveryCheck();

                NetworkRequests.GetWholesaleCustomer();
                NoticeManager.Instance.UpdateTimer = 0f;
            }
        }
    }

    private void Awake()
    {
        Instance = this;

        // A value of -1 for both timers means no arrival or departure is pending until Initialize
        // sets real values.
        StartTime = -1f;
        EndTime = -1f;
    }

    public static void LoadConfig(JsonWorkaround.JsonObject data)
    {
        // A missing key leaves the earlier value in place, which is 0 before any config has
        // loaded.
        if (data.ContainsKey("extendCustomerTime"))
        {
            ExtendCustomerTime = (float)data.GetDouble("extendCustomerTime").Value;
        }
        if (data.ContainsKey("extendCustomerPrice"))
        {
            ExtendTimePrice = data.GetInt("extendCustomerPrice").Value;
        }
    }

    public static void ExtendWholesaleTime()
    {
        // The price is checked against the player's Coins. On success the request is sent and the
        // open window closes without waiting for the answer.
        if(GameManager.Player.Coins < ExtendTimePrice)
        {
            GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
            return;
        }
        else
        {
            NetworkRequests.ExtendWholesaleTime();
            GameManager.CloseOpenWindow();
        }
    }

    public static void ClickExtendCustomerTime()
    {
        GameManager.GetGUIElement<GUIExtendWholesaleTime>().Initialize(ExtendTimePrice);
    }

    public static void OnExtendedTime()
    {
        AudioManager.PlaySound(Instance.soundSkipCooldown, 1f, false);
    }

    /// <summary>
    /// The server's answer to an extension: the customer now leaves endTime seconds from now.
    /// </summary>
    public static void ExtendedTimeCallback(float endTime)
    {
        // Replaces the remaining time instead of adding to it. Because of the -1 threshold in
        // Update, departure comes about one second after endTime has run out.
        EndTime = endTime;
        OnExtendedTime();
    }
}
