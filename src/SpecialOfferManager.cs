/*
 * Holds the game's current shop offers, timed offer packs, payment bonuses and building gifts in
 * static state, and decides when their popups open. Server responses enter through the static
 * Get…/Set… methods, which parse JSON or lists into the nested offer classes and refresh the
 * special-offer display. FixedUpdate then counts each offer timer down by the fixed step, in
 * seconds. When a timer runs out, it refreshes the display, closes the window or requests new
 * data. It also runs the checks that open the double-care, starter-pack and new-payment-offer
 * popups once the game is idle. Static methods that touch the gift prefab, popups or level-up
 * handler go through Instance, so Awake must have run before them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Scene component whose Awake publishes it as Instance and creates the gift and bonus lists that
/// the static members rely on.
/// </summary>
public class SpecialOfferManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; static methods read the prefab, parent transform and popup references through
    /// it.
    /// </summary>
    public static SpecialOfferManager Instance;
    /// <summary>
    /// Popup used by OpenSpecialOfferPopup for offers that do not qualify for StarterPack2.
    /// </summary>
    public GUISpecialOffer StarterPack1;
    /// <summary>
    /// Popup used for offers with more than five items, at least one of which is in the tool
    /// category.
    /// </summary>
    public GUISpecialOffer StarterPack2;
    /// <summary>
    /// Static, so once the double-care popup has opened it stays suppressed for the rest of the app
    /// run, even if a new manager instance is created.
    /// </summary>
    private static bool forcedDoubleCarePopupTriggered;
    /// <summary>
    /// Set whenever a starter-pack popup is opened, manually or forced, which stops the forced
    /// popup check from firing again in this run.
    /// </summary>
    private static bool forcedSpecialOfferPackPopupTriggered;
    [SerializeField]
    private BuildingGift giftPrefab;
    [SerializeField]
    private Transform giftTransformParent;
    /// <summary>
    /// Starts at 0, so the first eligible pass of UpdateNewPaymentPackage runs its promotion checks
    /// at once and then waits one second between checks.
    /// </summary>
    private float newPaymentOfferUpdateTimer;
    /// <summary>
    /// Delay in seconds until the next payment-offer refresh; null means no refresh is scheduled.
    /// </summary>
    private double? nextSpecialOfferPack;
    [SerializeField]
    private GameObject particleGiftSpawn;
    /// <summary>
    /// Countdown in seconds before the forced starter-pack check rolls its chance; it is reset to
    /// 60 after a roll or to 5 while a window or show blocks it.
    /// </summary>
    private float showForcedSpecialOfferPackPopupTimer = 60f;

    public SpecialOfferManager()
    {
    }

    /// <summary>
    /// Raised once per SetGifts call that receives at least one gift ID, before any gift objects
    /// are created or moved.
    /// </summary>
    public static event GiftsDelivered OnGiftsDelivered;

    /// <summary>
    /// Gift objects currently in the scene, keyed by GiftID; SetGifts adds to it and
    /// OpenGiftCallback removes from it.
    /// </summary>
    public static List<BuildingGift> ActualGifts { get; private set; }

    /// <summary>
    /// Null when the last server response lacked an id or package identifier;
    /// UpdateNewPaymentPackage does nothing while it is null.
    /// </summary>
    public static NewPaymentOffer ActualNewPaymentOffer { get; set; }

    public static List<Offer> ActualOffers { get; private set; }

    public static List<PaymentBonus> ActualPaymentBonuses { get; private set; }

    public static StructurePackOffer ActualStructurePackOffer { get; set; }

    /// <summary>
    /// Setting a delay also fixes the due time as now plus the delay plus 60 seconds, e.g. 300
    /// gives a due time 360 seconds from now; FixedUpdate fires the refresh once that time passes.
    /// </summary>
    public double? NextSpecialOfferPack
    {
        get
        {
            return this.nextSpecialOfferPack;
        }
        set
        {
            this.nextSpecialOfferPack = value;
            // Assigning null only clears the delay and leaves the last due time in place, but
            // FixedUpdate checks the nullable first, so nothing fires.
            if (value.HasValue)
            {
                this.NextSpecialOfferPackDateTime = DateTime.Now + TimeSpan.FromSeconds(value.Value + 60.0);
            }
        }
    }

    public DateTime NextSpecialOfferPackDateTime { get; private set; }

    /// <summary>
    /// Checks the player's premium coins against the pack price before sending the buy request; if
    /// the player has too few, it opens the not-enough-currency window instead.
    /// </summary>
    public static void BuyCurrentStructurePack()
    {
        // Any open window is closed first, so the currency window or purchase result is not
        // stacked on the offer popup.
        GameManager.CloseOpenWindow();
        if (GameManager.Player.Coins >= ActualStructurePackOffer.PremiumPrice)
        {
            NetworkRequests.BuyCurrentStructurePack();
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
    }

    public static void BuyNewPaymentOfferPack()
    {
        // The package ID is written under this key before the store purchase starts, so it is
        // already stored when the purchase flow reports back.
        PlayerPrefs.SetString("lastPaymentWasNewPaymentOfferPack", ActualNewPaymentOffer.PackageID);
        GameManager.Payment.Purchase(ActualNewPaymentOffer.PackageID);
        GameManager.CloseOpenWindow();
    }

    /// <summary>
    /// The offer name is saved under its own key, separate from the new-payment-offer key, and the
    /// store purchase uses the product's definition id.
    /// </summary>
    public static void BuyOfferPack(Product product, string offerName)
    {
        PlayerPrefs.SetString("lastPaymentWasOfferPack", offerName);
        GameManager.Payment.Purchase(product.definition.id);
        GameManager.CloseOpenWindow();
    }

    /// <summary>
    /// Rebuilds ActualStructurePackOffer from a server object: fields come from the nested
    /// offerData object, while the start and end timers come from the outer object.
    /// </summary>
    public static void GetStructurePackOffer(JsonWorkaround.JsonObject offer)
    {
        ActualStructurePackOffer = new StructurePackOffer();
        JsonWorkaround.JsonObject object2 = offer.GetObject("offerData");
        if (object2.ContainsKey("id"))
        {
            ActualStructurePackOffer.Id = object2.GetInt("id").Value;
        }
        else
        {
            ActualStructurePackOffer = null;
            return;
        }
        if (object2.ContainsKey("mainStructure"))
        {
            ActualStructurePackOffer.Structure = object2.GetInt("mainStructure").Value;
        }
        if (object2.ContainsKey("structures") && (object2.GetArray("structures") != null))
        {
            JsonWorkaround.JsonArray array = object2.GetArray("structures");
            ActualStructurePackOffer.Structures = new List<int>();
            // Only positive structure IDs are kept, so zero or negative placeholders in the array
            // are dropped.
            for (int i = 0; i < array.Count; i++)
            {
                if (array.GetInt(i).Value > 0L)
                {
                    ActualStructurePackOffer.Structures.Add(array.GetInt(i).Value);
                }
            }
        }
        if (object2.ContainsKey("items") && (object2.GetArray("items") != null))
        {
            ActualStructurePackOffer.Items = NetworkCallbacks.ReturnItemList(object2.GetArray("items"));
        }
        if (object2.ContainsKey("discount"))
        {
            ActualStructurePackOffer.Bonus = object2.GetInt("discount").Value;
        }
        if (object2.ContainsKey("level"))
        {
            ActualStructurePackOffer.Level = object2.GetInt("level").Value;
        }
        if (object2.ContainsKey("coins"))
        {
            ActualStructurePackOffer.PremiumPrice = object2.GetInt("coins").Value;
        }
        // Start and end are remaining seconds; UpdateCurrentStructurePackage counts them down by
        // the fixed step.
        if (offer.ContainsKey("start"))
        {
            ActualStructurePackOffer.TimerOfferStart = offer.GetDouble("start").Value;
        }
        if (offer.ContainsKey("end"))
        {
            ActualStructurePackOffer.TimerOfferEnd = offer.GetDouble("end").Value;
        }
        GUIPlayerData.Instance.UpdateSpecialOffersDisplay();
    }

    /// <summary>
    /// Parses a payment offer the same way as the structure pack, but both an id and a package
    /// identifier are required; if either is missing, ActualNewPaymentOffer becomes null.
    /// </summary>
    public static void GetNewPaymentOffer(JsonWorkaround.JsonObject offer)
    {
        ActualNewPaymentOffer = new NewPaymentOffer();
        JsonWorkaround.JsonObject object2 = offer.GetObject("offerData");
        if (object2.ContainsKey("id"))
        {
            ActualNewPaymentOffer.Id = object2.GetInt("id").Value;
        }
        else
        {
            ActualNewPaymentOffer = null;
            return;
        }
        if (object2.ContainsKey("packageIdentifier"))
        {
            ActualNewPaymentOffer.PackageID = object2.GetString("packageIdentifier");
        }
        else
        {
            ActualNewPaymentOffer = null;
            return;
        }
        if (object2.ContainsKey("specialStructures") && (object2.GetArray("specialStructures") != null))
        {
            JsonWorkaround.JsonArray array = object2.GetArray("specialStructures");
            ActualNewPaymentOffer.SpecialStructures = new List<int>();
            for (int i = 0; i < array.Count; i++)
            {
                if (array.GetInt(i).Value > 0L)
                {
                    ActualNewPaymentOffer.SpecialStructures.Add(array.GetInt(i).Value);
                }
            }
        }
        if (object2.ContainsKey("structures") && (object2.GetArray("structures") != null))
        {
            JsonWorkaround.JsonArray array2 = object2.GetArray("structures");
            ActualNewPaymentOffer.Structures = new List<int>();
            for (int j = 0; j < array2.Count; j++)
            {
                if (array2.GetInt(j).Value > 0L)
                {
                    ActualNewPaymentOffer.Structures.Add(array2.GetInt(j).Value);
                }
            }
        }
        if (object2.ContainsKey("items") && (object2.GetArray("items") != null))
        {
            ActualNewPaymentOffer.Items = NetworkCallbacks.ReturnItemList(object2.GetArray("items"));
        }
        if (object2.ContainsKey("level"))
        {
            ActualNewPaymentOffer.Level = object2.GetInt("level").Value;
        }
        if (object2.ContainsKey("money"))
        {
            ActualNewPaymentOffer.Money = object2.GetInt("money").Value;
        }
        if (object2.ContainsKey("coins"))
        {
            ActualNewPaymentOffer.Premium = object2.GetInt("coins").Value;
        }
        // The display price and the real price are read as doubles and narrowed to float.
        if (object2.ContainsKey("fakePrice"))
        {
            ActualNewPaymentOffer.FakePrice = (float) object2.GetDouble("fakePrice").Value;
        }
        if (object2.ContainsKey("realPrice"))
        {
            ActualNewPaymentOffer.Price = (float) object2.GetDouble("realPrice").Value;
        }
        if (offer.ContainsKey("offerStart"))
        {
            ActualNewPaymentOffer.TimerOfferStart = offer.GetDouble("offerStart").Value;
        }
        if (offer.ContainsKey("offerEnd"))
        {
            ActualNewPaymentOffer.TimerOfferEnd = offer.GetDouble("offerEnd").Value;
        }
        GUIPlayerData.Instance.UpdateSpecialOffersDisplay();
        // Removing the handler before adding it keeps exactly one OnLevelUp subscription, however
        // many times an offer arrives; both lines need Instance to be set.
        LevelupManager.OnLevelUp -= new LevelupManager.LevelUpCallback(Instance.OnLevelUp);
        LevelupManager.OnLevelUp += new LevelupManager.LevelUpCallback(Instance.OnLevelUp);
    }

    /// <summary>
    /// At level 10, stores a first-promotion time 180 seconds after the current Time.time, e.g.
    /// Time.time 500 stores 680, and asks the server for the wholesale customer data.
    /// </summary>
    private void OnLevelUp(int level)
    {
        if (level == 10)
        {
            PlayerPrefs.SetInt("directorsPackageFirstPromotion_" + GameManager.Player.ID, (int) (Time.time + 180f));
            NetworkRequests.GetWholesaleCustomer();
        }
    }

    /// <summary>
    /// Replaces ActualOffers with one Offer per server entry, adding up each entry's money and coin
    /// boxes and collecting its items and structure IDs.
    /// </summary>
    public static void GetOfferConfig(JsonWorkaround.JsonArray offers)
    {
        ActualOffers.Clear();
        ActualOffers = new List<Offer>();
        foreach (JsonWorkaround.JsonObject object2 in offers)
        {
            List<ProductionManager.Item> items = new List<ProductionManager.Item>();
            List<int> buildingIDs = new List<int>();
            int money = 0;
            int coins = 0;
            if (object2.ContainsKey("boxes"))
            {
                JsonWorkaround.JsonArray array = object2.GetArray("boxes");
                foreach (JsonWorkaround.JsonObject object3 in array)
                {
                    string str = object3.GetString("type");
                    string str2 = object3.GetString("subtype");
                    // Box types are matched exactly; a box whose type is none of money, coins,
                    // items or structure adds nothing to the offer.
                    if (string.Equals(str, "money"))
                    {
                        money += object3.GetInt("content").Value;
                        continue;
                    }
                    if (string.Equals(str, "coins"))
                    {
                        coins += object3.GetInt("content").Value;
                        continue;
                    }
                    // Item boxes are split by subtype so that items from a tool box get the
                    // category tool, which OpenSpecialOfferPopup uses to choose StarterPack2.
                    if (string.Equals(str, "items") && !string.Equals(str2, "tool"))
                    {
                        JsonWorkaround.JsonArray array2 = object3.GetArray("content");
                        List<ProductionManager.Item> list2 = NetworkCallbacks.ReturnItemList(array2);
                        items.AddRange(list2);
                        continue;
                    }
                    if (string.Equals(str, "items") && string.Equals(str2, "tool"))
                    {
                        JsonWorkaround.JsonArray array3 = object3.GetArray("content");
                        List<ProductionManager.Item> list3 = NetworkCallbacks.ReturnItemList(array3);
                        foreach (ProductionManager.Item toolItem in list3)
                        {
                            toolItem.Category = "tool";
                        }
                        items.AddRange(list3);
                        continue;
                    }
                    if (string.Equals(str, "structure"))
                    {
                        buildingIDs.Add(object3.GetInt("content").Value);
                    }
                }
            }
            // The package identifier becomes the offer Name, which the popup checks later match
            // against fixed pack names.
            string name = object2.GetString("package_identifier");
            Offer item = new Offer {
                Name = name,
                Price = object2.GetInt("price").Value,
                Items = items,
                BuildingIDs = buildingIDs,
                Money = money,
                Coins = coins,
                Layout = object2.GetInt("design").Value
            };
            // Only a positive timer is kept; a missing, null or zero timer leaves TimeRemaining
            // null, which FixedUpdate never counts down.
            if (object2.ContainsKey("timer") && object2.GetDouble("timer").HasValue && (object2.GetDouble("timer").Value > 0.0))
            {
                item.TimeRemaining = new double?(object2.GetDouble("timer").Value);
            }
            else
            {
                item.TimeRemaining = null;
            }
            ActualOffers.Add(item);
        }
        // Before the game is initialized, the offers are only stored and the display is not
        // refreshed.
        if (GameManager.GameInitialized)
        {
            GUIPlayerData.Instance.UpdateSpecialOffersDisplay();
        }
    }

    /// <summary>
    /// A request is sent only for a gift that is already in ActualGifts; unknown IDs are ignored
    /// silently.
    /// </summary>
    public static void OpenGift(int giftID)
    {
        if (ActualGifts.Exists(obj => obj.GiftID == giftID))
        {
            NetworkRequests.OpenGift(giftID);
        }
    }

    /// <summary>
    /// Removes the gift from the list before destroying its object, so nothing later can reach the
    /// destroyed object through ActualGifts.
    /// </summary>
    public static void OpenGiftCallback(int giftID)
    {
        BuildingGift item = ActualGifts.Find(obj => obj.GiftID == giftID);
        if (item != null)
        {
            ActualGifts.Remove(item);
            UnityEngine.Object.Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Matches the server's gift IDs to the gift objects in the scene; each gift, old or new, is
    /// placed at local x equal to its index in the list.
    /// </summary>
    public static void SetGifts(List<int> gifts)
    {
        if ((gifts.Count > 0) && (OnGiftsDelivered != null))
        {
            OnGiftsDelivered();
        }
        for (int i = 0; i < gifts.Count; i++)
        {
            int giftID = gifts[i];
            // Existing gifts are reused by ID, so an ID that comes again is moved, not created
            // twice; gifts missing from the list stay where they are.
            BuildingGift gift = ActualGifts.Find(obj => obj.GiftID == giftID);
            bool isNewGift = gift == null;
            if (isNewGift)
            {
                gift = UnityEngine.Object.Instantiate<GameObject>(Instance.giftPrefab.gameObject).GetComponent<BuildingGift>();
                gift.GiftID = giftID;
                gift.transform.parent = Instance.giftTransformParent;
                ActualGifts.Add(gift);
            }
            gift.transform.localPosition = new Vector3((float) i, 0f, 0f);
            // Only new gifts get the spawn particles and the camera move; with several new gifts
            // the camera ends on the last one.
            if (isNewGift)
            {
                UnityEngine.Object.Instantiate<GameObject>(Instance.particleGiftSpawn, gift.transform.position, Quaternion.identity);
                CameraController.CenterOnPoint((Vector2) gift.transform.position, 1f);
            }
        }
    }

    /// <summary>
    /// Stores the bonus list every time, but opens the bonus popup at most once every 120 minutes
    /// per player ID, using a timestamp string kept in PlayerPrefs.
    /// </summary>
    public static void SetPaymentBonus(List<PaymentBonus> bonuses)
    {
        ActualPaymentBonuses = bonuses;
        // If no timestamp is stored yet, the default is 121 minutes in the past, so the first call
        // always gets past the 120-minute check.
        DateTime time = DateTime.Parse(PlayerPrefs.GetString("PaymentBonusTimestamp_" + GameManager.Player.ID, (DateTime.Now - TimeSpan.FromMinutes(121.0)).ToString()));
        if ((DateTime.Now - time).TotalMinutes <= 120.0)
        {
            return;
        }
        // Only the first bonus in the list is shown. The timestamp is stamped only when the popup
        // actually opens, so a blocked attempt (low level, another window open, or circus show
        // running) does not use up the 120-minute window.
        if (((ActualPaymentBonuses != null) && (ActualPaymentBonuses.Count > 0)) && ((GameManager.Player.Level > 5) && ((GameManager.ActualGameState == GameManager.GameState.Overview) && !CircusShowManager.ShowIsPlaying)))
        {
            GameManager.GetGUIElement<GUIPaymentBonus>().Initialze(ActualPaymentBonuses[0]);
            PlayerPrefs.SetString("PaymentBonusTimestamp_" + GameManager.Player.ID, DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// newCurrency is the difference between the new diamond total and the current coins, e.g. 150
    /// − 100 = 50; the popup opens only if a shop entry exists for the building.
    /// </summary>
    public static void ShowPaymentPopup(int buildingID, int newDiamonds)
    {
        int newCurrency = newDiamonds - GameManager.Player.Coins;
        ShopManager.ShopEntry e = ShopManager.ShopEntries.Find(obj => obj.BuildingID == buildingID);
        if (e != null)
        {
            ((GUIPaymentInfo) GameManager.GetGUIElement(typeof(GUIPaymentInfo))).Initialize(newCurrency, e, false);
        }
    }

    /// <summary>
    /// Sets the static flag before the popup opens, so the double-care check in FixedUpdate will
    /// not open it a second time.
    /// </summary>
    public void OpenDoubleCarePopup(Offer offer)
    {
        forcedDoubleCarePopupTriggered = true;
        GameManager.GetGUIElement<GUIDoubleCare>().Initialize(offer);
    }

    public void OpenNewPaymentOfferPopup()
    {
        GameManager.GetGUIElement<GUINewPaymentOffer>().Initialize();
    }

    public void OpenCurrentStructurePackageOfferPopup()
    {
        GameManager.GetGUIElement<GUIStructurePackOffer>().Initialize();
    }

    /// <summary>
    /// Picks StarterPack2 only when the offer has more than five items and at least one is a tool;
    /// for example, six items with one tool use StarterPack2, and five items with a tool use
    /// StarterPack1.
    /// </summary>
    public void OpenSpecialOfferPopup(Offer data)
    {
        if (data == null)
        {
            return;
        }
        if (data.Items != null)
        {
            if (data.Items.Count > 5)
            {
                if (data.Items.Find(obj => (obj.Category != null) && obj.Category.Equals("tool")) != null)
                {
                    forcedSpecialOfferPackPopupTriggered = true;
                    this.StarterPack2.Initialize(data);
                    return;
                }
            }
        }
        forcedSpecialOfferPackPopupTriggered = true;
        this.StarterPack1.Initialize(data);
    }

    /// <summary>
    /// ActualOffers is created only if it is still null, so offers already parsed are kept, while
    /// the gift and bonus lists always start empty.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        if (ActualOffers == null)
        {
            ActualOffers = new List<Offer>();
        }
        ActualGifts = new List<BuildingGift>();
        ActualPaymentBonuses = new List<PaymentBonus>();
    }

    /// <summary>
    /// Counts down offer and bonus timers by the fixed step and runs the popup checks and the
    /// scheduled payment-offer refresh.
    /// </summary>
    private void FixedUpdate()
    {
        foreach (Offer current in ActualOffers)
        {
            if (current.TimeRemaining.HasValue && (current.TimeRemaining.Value > 0.0))
            {
                current.TimeRemaining = current.TimeRemaining.Value - Time.fixedDeltaTime;
                // The refresh happens only on the step where the timer reaches zero, because
                // timers that are already at or below zero are skipped.
                if (current.TimeRemaining.Value <= 0.0)
                {
                    GameManager.UpdateSpecialOffersDisplay();
                }
            }
        }
        foreach (PaymentBonus bonus in ActualPaymentBonuses)
        {
            if (bonus.TimeRemaining > 0.0)
            {
                bonus.TimeRemaining -= Time.fixedDeltaTime;
                // When a bonus runs out, new special offers are requested; the bonus stays in the
                // list at or below zero until it is replaced.
                if (bonus.TimeRemaining <= 0.0)
                {
                    NetworkRequests.GetSpecialOffers();
                }
            }
        }
        if (GameManager.GameInitialized)
        {
            // The popup and package checks run only in the player's own park, not while visiting a
            // friend.
            if (GameManager.ActualVisitedFriendID == null)
            {
                this.UpdateNewPaymentPackage();
                this.UpdateCheckForDoubleCarePopup();
                this.UpdateCheckForForcedStarterPackPopup();
                this.UpdateCurrentStructurePackage();
            }
        }
        if (NextSpecialOfferPack != null)
        {
            if (NextSpecialOfferPackDateTime <= DateTime.Now)
            {
                // The display update waits for pending network requests, so it runs after the
                // payment-offer request below has finished.
                NetworkManager.AddWaitForRequests(new EventDelegate(new EventDelegate.Callback(GameManager.GetGUIElement<GUIPlayerData>().UpdateSpecialOffersDisplay)));
                NetworkRequests.GetPaymentOffers();
                // Clearing the delay makes this refresh fire once per scheduled value.
                NextSpecialOfferPack = null;
            }
        }
    }

    /// <summary>
    /// Opens the double-care popup once per run when the offer named careEvent_1 exists with
    /// positive time left. The player must be level 6 or higher, more than 120 seconds must have
    /// passed since the scene loaded, and no window or show may be active.
    /// </summary>
    private void UpdateCheckForDoubleCarePopup()
    {
        if (!forcedDoubleCarePopupTriggered && (((ActualOffers != null) && (ActualOffers.Count != 0)) && ((ActualOffers.Find(obj => obj.Name.Equals("careEvent_1")) != null) && (GameManager.Player.Level >= 6))))
        {
            if (((GameManager.TimeSinceSceneLoad > 120f) && !GameManager.IsAnyWindowOpen) && !CircusShowManager.ShowIsPlaying && !DolphinShowManager.Instance.ShowIsPlaying)
            {
                double? timeRemaining = ActualOffers.Find(obj => obj.Name.Equals("careEvent_1")).TimeRemaining;
                double num = 0.0;
                // A null TimeRemaining gives the default of 0, which fails the greater-than test,
                // so offers without a timer never open this popup.
                if ((((double) timeRemaining.GetValueOrDefault()) > num) && (timeRemaining != null))
                {
                    this.OpenDoubleCarePopup(ActualOffers.Find(obj => obj.Name.Equals("careEvent_1")));
                }
            }
        }
    }

    /// <summary>
    /// After 60 seconds of eligibility the check rolls a chance; if a window or show blocks it, it
    /// retries every 5 seconds until the roll can happen.
    /// </summary>
    private void UpdateCheckForForcedStarterPackPopup()
    {
        if (!forcedSpecialOfferPackPopupTriggered && (((ActualOffers != null) && (ActualOffers.Count != 0)) && ((GameManager.Payment != null) && (GameManager.Payment.IsInitialized && (GameManager.Player.Level >= 6)))))
        {
            this.showForcedSpecialOfferPackPopupTimer -= Time.fixedDeltaTime;
            if (this.showForcedSpecialOfferPackPopupTimer <= 0f)
            {
                if (GameManager.IsAnyWindowOpen || CircusShowManager.ShowIsPlaying || DolphinShowManager.Instance.ShowIsPlaying)
                {
                    this.showForcedSpecialOfferPackPopupTimer = 5f;
                    return;
                }
                this.showForcedSpecialOfferPackPopupTimer = 60f;
                // Random.Range with int bounds excludes the upper bound, so this draws 0 to 4 and
                // passes one time in five.
                if (UnityEngine.Random.Range(0, 5) == 3)
                {
                    foreach (Offer offer in ActualOffers)
                    {
                        double? timeRemaining;
                        if (offer != null)
                        {
                            // Offers with no timer are always eligible, while offers with a timer
                            // must still have time left.
                            if (offer.TimeRemaining != null)
                            {
                                timeRemaining = offer.TimeRemaining;
                                double num = 0.0;
                                if (!((timeRemaining.GetValueOrDefault() > num) && (timeRemaining != null)))
                                {
                                    continue;
                                }
                            }
                            // Only these four pack names can open the forced popup, and the loop
                            // does not stop after the first match.
                            if (offer.Name.Equals("starterpaket") || (offer.Name.Equals("myfreecircusstarterpack2") || (offer.Name.Equals("myfreecircusprofipack") || offer.Name.Equals("myfreecircusprofipack2"))))
                            {
                                this.OpenSpecialOfferPopup(offer);
                                forcedSpecialOfferPackPopupTriggered = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts the structure pack timers down; reaching the start time refreshes the display, and
    /// reaching the end refreshes it, closes the pack window and requests the next pack.
    /// </summary>
    private void UpdateCurrentStructurePackage()
    {
        if (ActualStructurePackOffer != null)
        {
            if (ActualStructurePackOffer.TimerOfferStart > 0.0)
            {
                ActualStructurePackOffer.TimerOfferStart -= Time.fixedDeltaTime;
                if (ActualStructurePackOffer.TimerOfferStart <= 0.0)
                {
                    GameManager.GetGUIElement<GUIPlayerData>().UpdateSpecialOffersDisplay();
                }
            }
            if (ActualStructurePackOffer.TimerOfferEnd > 0.0)
            {
                ActualStructurePackOffer.TimerOfferEnd -= Time.fixedDeltaTime;
                if (ActualStructurePackOffer.TimerOfferEnd <= 0.0)
                {
                    GameManager.GetGUIElement<GUIPlayerData>().UpdateSpecialOffersDisplay();
                    GameManager.GetGUIElement<GUIStructurePackOffer>().Close();
                    NetworkRequests.GetCurrentStructurePack();
                }
            }
        }
    }

    /// <summary>
    /// Counts down the new payment offer, records a promotion trigger when the end timer crosses 8
    /// hours (28800 s) or 2 hours (7200 s), and checks the promotion keys at most once a second.
    /// </summary>
    private void UpdateNewPaymentPackage()
    {
        if (ActualNewPaymentOffer != null)
        {
            // flag and flag2 are local, so a trigger is written only on the step that crosses a
            // threshold. For example, with an end timer of 28800.01 and a step of 0.02, the timer
            // falls to 28799.99 and flag stays true.
            bool flag = false;
            bool flag2 = false;
            if (ActualNewPaymentOffer.TimerOfferStart > 0.0)
            {
                ActualNewPaymentOffer.TimerOfferStart -= Time.fixedDeltaTime;
                if (ActualNewPaymentOffer.TimerOfferStart <= 0.0)
                {
                    GameManager.GetGUIElement<GUIPlayerData>().UpdateSpecialOffersDisplay();
                }
            }
            if (ActualNewPaymentOffer.TimerOfferEnd > 0.0)
            {
                if (ActualNewPaymentOffer.TimerOfferEnd > 28800.0)
                {
                    flag = true;
                }
                if (ActualNewPaymentOffer.TimerOfferEnd > 7200.0)
                {
                    flag2 = true;
                }
                ActualNewPaymentOffer.TimerOfferEnd -= Time.fixedDeltaTime;
                if (ActualNewPaymentOffer.TimerOfferEnd > 28800.0)
                {
                    flag = false;
                }
                else if (flag)
                {
                    PlayerPrefs.SetInt("directorsPackageTriggerPromotion_" + GameManager.Player.ID, 1);
                }
                if (ActualNewPaymentOffer.TimerOfferEnd > 7200.0)
                {
                    flag2 = false;
                }
                else if (flag2)
                {
                    PlayerPrefs.SetInt("directorsPackageTriggerPromotion_" + GameManager.Player.ID, 1);
                }
                if (ActualNewPaymentOffer.TimerOfferEnd <= 0.0)
                {
                    GameManager.GetGUIElement<GUIPlayerData>().UpdateSpecialOffersDisplay();
                    GameManager.GetGUIElement<GUINewPaymentOffer>().Close();
                    NetworkRequests.GetNewPaymentOffers(false);
                }
            }
            this.newPaymentOfferUpdateTimer -= Time.fixedDeltaTime;
            // Promotions are checked only while the offer is running, meaning its start timer has
            // passed and its end timer has not.
            if (((this.newPaymentOfferUpdateTimer <= 0f) && (ActualNewPaymentOffer.TimerOfferStart <= 0.0)) && (ActualNewPaymentOffer.TimerOfferEnd > 0.0))
            {
                this.newPaymentOfferUpdateTimer = 1f;
                if((GameManager.TimeSinceSceneLoad > 120f) && !GameManager.IsAnyWindowOpen && !CircusShowManager.ShowIsPlaying && !DolphinShowManager.Instance.ShowIsPlaying)
                {
                    // The first promotion fires once Time.time reaches the time stored by
                    // OnLevelUp, and the key is deleted so it fires only once.
                    if (PlayerPrefs.HasKey("directorsPackageFirstPromotion_" + GameManager.Player.ID) && (PlayerPrefs.GetInt("directorsPackageFirstPromotion_" + GameManager.Player.ID) <= Time.time))
                    {
                        PlayerPrefs.DeleteKey("directorsPackageFirstPromotion_" + GameManager.Player.ID);
                        GameManager.GetGUIElement<GUINewPaymentOffer>().Initialize();
                    }
                    // The next-promotion key holds a UTC day of the month; on a match it moves to
                    // tomorrow's day, e.g. on the 31st it becomes 1.
                    if (PlayerPrefs.HasKey("directorsPackageNextPromotion_" + GameManager.Player.ID) && (PlayerPrefs.GetInt("directorsPackageNextPromotion_" + GameManager.Player.ID) == DateTime.UtcNow.Day))
                    {
                        int num2 = DateTime.UtcNow.AddDays(1.0).Day;
                        PlayerPrefs.SetInt("directorsPackageNextPromotion_" + GameManager.Player.ID, num2);
                        GameManager.GetGUIElement<GUINewPaymentOffer>().Initialize();
                    }
                    // Each trigger written when a threshold was crossed opens the popup once and
                    // is then deleted; the three checks are independent and can all open the popup
                    // in the same pass.
                    if (PlayerPrefs.HasKey("directorsPackageTriggerPromotion_" + GameManager.Player.ID))
                    {
                        PlayerPrefs.DeleteKey("directorsPackageTriggerPromotion_" + GameManager.Player.ID);
                        GameManager.GetGUIElement<GUINewPaymentOffer>().Initialize();
                    }
                }
            }
        }
    }

    public static bool ComputerBildPromoActive;
    /// <summary>
    /// Structure pack data parsed by GetStructurePackOffer; the two timers are remaining seconds
    /// that UpdateCurrentStructurePackage counts down.
    /// </summary>
    public class StructurePackOffer
    {
        public int Id { get; set; }

        public List<ProductionManager.Item> Items { get; set; }

        public List<int> Structures { get; set; }

        public int Level { get; set; }

        public int Bonus { get; set; }

        public int PremiumPrice { get; set; }

        public int Structure { get; set; }

        public double TimerOfferEnd { get; set; }

        public double TimerOfferStart { get; set; }
    }

    /// <summary>
    /// Payment offer data from GetNewPaymentOffer; PackageID is the store product bought by
    /// BuyNewPaymentOfferPack.
    /// </summary>
    public class NewPaymentOffer
    {
        public float FakePrice { get; set; }

        public int Id { get; set; }

        public List<ProductionManager.Item> Items { get; set; }

        public int Level { get; set; }

        public int Money { get; set; }

        public string PackageID { get; set; }

        public int Premium { get; set; }

        public float Price { get; set; }

        public List<int> SpecialStructures { get; set; }

        public List<int> Structures { get; set; }

        public double TimerOfferEnd { get; set; }

        public double TimerOfferStart { get; set; }
    }

    /// <summary>
    /// Shop offer built by GetOfferConfig; a null TimeRemaining means the offer has no countdown.
    /// </summary>
    public class Offer
    {
        public List<int> BuildingIDs { get; set; }

        public int Coins { get; set; }

        public int DiscountPercent { get; set; }

        public int ID { get; set; }

        public List<ProductionManager.Item> Items { get; set; }

        public int Layout { get; set; }

        public int Money { get; set; }

        public string Name { get; set; }

        public int Price { get; set; }

        public double? TimeRemaining { get; set; }
    }

    /// <summary>
    /// Payment bonus from SetPaymentBonus; TimeRemaining is in seconds, and reaching zero in
    /// FixedUpdate requests new special offers.
    /// </summary>
    public class PaymentBonus
    {
        public int CoinsPrice { get; set; }

        public int ContentID { get; set; }

        public string ImageUrl { get; set; }

        public int IngameCurrency { get; set; }

        public int PackageMinimum { get; set; }

        public double TimeRemaining { get; set; }
    }

    /// <summary>
    /// Signature of OnGiftsDelivered, raised by SetGifts with no arguments.
    /// </summary>
    public delegate void GiftsDelivered();
}
