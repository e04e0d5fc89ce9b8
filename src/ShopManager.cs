/*
 * Keeps the shop's single scene instance behind static accessors, loads the shop inventory, builds
 * the shop elements for the chosen tab, and tracks newly unlocked items that are shown as count
 * badges. An Initialize overload records the wanted tab or entry, asks NetworkRequests for the
 * inventory and sets IsLoading. SetShopEntries then stores the list, sorts it on that load and
 * calls ChangeShopTab, which rebuilds the elements in the GUIBottom scroll view. The unseen
 * unlocked items are loaded from CircusPlayerPrefs in Awake, extended by CalcOldUnlockedItems,
 * trimmed when matching elements are shown, and rewritten to storage after each change. OnShopSet
 * and OnItemInfo fire at most once per assignment, because they are set to null after invoking.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Static members dereference it, so any of them other than
    /// DeleteAllUnlockedItemData and CalcOldUnlockedItems throws a NullReferenceException if called
    /// before Awake runs.
    /// </summary>
    private static ShopManager instance;


    /// <summary>
    /// This is a one-shot listener: SetShopEntries invokes it and then sets it to null, so a caller
    /// must assign a new UnityEvent before each load it wants to hear about.
    /// </summary>
    public static UnityEvent OnShopSet;
    /// <summary>
    /// Follows the same one-shot rule; each info callback invokes it and then clears it.
    /// </summary>
    public static UnityEvent OnItemInfo;

    public GUIShopElement ShopElementPrefab;

    [SerializeField]
    private AudioClip buySound;

    private ShopTab shopTab;
    /// <summary>
    /// The entry the player is working with. It is highlighted when its tab is built, picks the tab
    /// after a load, and is the target of BuyItem and ShowInfo. Null means none, and CancelItem
    /// resets it.
    /// </summary>
    private ShopEntry actualShopEntry;

    /// <summary>
    /// Holds the elements currently in the scroll view. DestroyShopElements destroys their
    /// GameObjects and empties this list before ChangeShopTab adds the new tab's elements.
    /// </summary>
    private readonly List<GUIShopElement> actualShopElements = new List<GUIShopElement>();

    private class ShopUnlockedItemData : CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>
    {
    }

    /// <summary>
    /// Holds items that are unlocked but not yet seen. Its count drives the shop button badge and,
    /// grouped by category, the tab badges. It is mirrored to CircusPlayerPrefs after each change.
    /// </summary>
    private List<CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>> _unlockedShopItems;
    [SerializeField] private UILabel _shopButtonBadge;
    [SerializeField] private UILabel[] _tabBadges;

    public static ShopTab ActualShopTab
    {
        get { return instance.shopTab; }
        set { instance.shopTab = value; }
    }

    public static ShopEntry ActualShopEntry
    {
        get { return instance.actualShopEntry; }
    }

    public static List<GUIShopElement> ActualShopElements
    {
        get { return instance.actualShopElements; }
    }

    public static bool IsLoading { get; private set; }

    public static List<ShopEntry> ShopEntries { get; private set; }

    /// <summary>
    /// Gets a reference to the green exclamation mark item which sits above the shop button.
    /// </summary>
    public static GameObject ShopButtonBadge
    {
        get { return instance._shopButtonBadge.gameObject; }
    }

    /// <summary>
    /// Cached in Start. ChangeShopTab reads its AtlasIconsHelper for building elements, so that tab
    /// must not be built before Start.
    /// </summary>
    private GUIShop _guiShop;

    #region Unity

    private void Awake()
    {
        instance = this;

        actualShopEntry = null;

        // Restores the unseen unlocked items saved earlier.
        _unlockedShopItems = CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>.GetLastUnlockedItems();
    }

    public static void DeleteAllUnlockedItemData()
    {
        // Storage is cleared first, so the saved data goes even when no shop instance exists yet.
        CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>.RemoveUnlockedItems();

        if (instance == null)
            return;

        if (instance._unlockedShopItems != null)
            instance._unlockedShopItems.Clear();

        // Hides every badge, since the list is now empty.
        instance.DisplayUnlockedItems();
    }

    public static void SetNewUnlockedItems(List<int> ids)
    {
    }

    public static void CalcOldUnlockedItems()
    {
        if (instance == null)
            return;

        // The stored list is wiped and then rewritten below with the full in-memory list, so
        // storage ends up equal to it.
        CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>.RemoveUnlockedItems();

        if (instance._unlockedShopItems == null)
            instance._unlockedShopItems = new List<CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>>();

        // Without loaded entries nothing is added, but the existing list is still saved and
        // displayed.
        if (ShopEntries != null && ShopEntries.Count > 0)
        {
            foreach (var entry in ShopEntries)
            {
                // Only entries whose NextLevel equals the player's current level count, and a null
                // NextLevel never matches. For example, at level 4 an entry with NextLevel 4 and
                // BuildingID 12 is added, while one with NextLevel 5 is skipped.
                if (entry.NextLevel != GameManager.Player.Level || entry.NextLevel == null)
                    continue;

                if (entry.BuildingID <= 0)
                    continue;

                // continue with next iteration if itemId has already been added
                if (instance._unlockedShopItems.Find(i => i.ItemId == entry.BuildingID) != null)
                    continue;

                instance._unlockedShopItems.Add(new ShopUnlockedItemData
                {
                    ItemId = entry.BuildingID
                });
            }
        }

        CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>.SaveUnlockedShopItems(instance._unlockedShopItems);

        instance.DisplayUnlockedItems();
    }

    private void Start()
    {
        DisplayUnlockedItems();


        _guiShop = GameManager.GetGUIElement<GUIShop>();
    }

    /// <summary>
    /// Starts by hiding the shop button badge and all tab badges, so a null or empty list leaves
    /// everything hidden. Otherwise the button shows the total, for example "3" for three unseen
    /// items.
    /// </summary>
    private void DisplayUnlockedItems()
    {
        GameManager.GetGUIElement<GUIShop>().HideAllTabBadges();
        _shopButtonBadge.gameObject.SetActive(false);
            


        if (_unlockedShopItems == null)
            return;

        if (_unlockedShopItems.Count <= 0)
            return;

        _shopButtonBadge.gameObject.SetActive(true);
        _shopButtonBadge.text = _unlockedShopItems.Count.ToString();

        instance.UpdateBadges();
    }

    private void UpdateBadges()
    {
        if (_unlockedShopItems == null || (_unlockedShopItems != null && !(_unlockedShopItems.Count > 0)))
        {
            GameManager.GetGUIElement<GUIShop>().HideAllTabBadges();
            _shopButtonBadge.gameObject.SetActive(false);
            return;
        }

        
        // Tab badges need the entries to find each item's category. Until the inventory is set,
        // only the button badge shows.
        if (ShopEntries == null)
            return;

        var categories = new Dictionary<int, int>();
        foreach (var unlockedShopItem in _unlockedShopItems)
        {
            // Tools entries are excluded, so an item found only as a tool, or not found at all, is
            // logged and counted nowhere.
            var shopEntry = ShopEntries.Find(i => i.BuildingID == unlockedShopItem.ItemId && i.CategoryID != (int) ShopManager.ShopTab.Tools);
            if (shopEntry == null)
            {
                Debug.LogWarning("There is a problem with the building " + unlockedShopItem.ItemId + "\nIts category seems to be " + ((int) ShopManager.ShopTab.Tools) + " which is 'tools'");
                continue;
            }

            // Counts unseen items per category. For example, items 12 and 15 in category 2 and
            // item 30 in category 8 give {2: 2, 8: 1}, so tab 2 shows "2" and tab 8 shows "1".
            if (categories.ContainsKey(shopEntry.CategoryID))
                categories[shopEntry.CategoryID] += 1;
            else
                categories.Add(shopEntry.CategoryID, 1);
        }

        var tabKeys = categories.Keys;
        foreach (var key in tabKeys)
        {
            // Badges are looked up by the raw category number, which matches the ShopTab values.
            var badge = GameManager.GetGUIElement<GUIShop>().GetTabBadge(key);
            badge.text = categories[key].ToString();
            badge.gameObject.SetActive(true);
            
        }
    }

    #endregion

    /// <summary>
    /// The three overloads differ only in what they record before requesting the inventory:
    /// nothing, an entry whose category picks the tab, or a tab. The shop itself is built later in
    /// SetShopEntries, which acts on IsLoading.
    /// </summary>
    public static void Initialize()
    {
        instance.actualShopEntry = null;

        NetworkRequests.GetShopInventory();
        IsLoading = true;
    }

    public static void Initialize(ShopEntry shopEntry)
    {
        instance.actualShopEntry = shopEntry;

        NetworkRequests.GetShopInventory();
        IsLoading = true;
    }

    public static void Initialize(ShopTab shopTab)
    {
        ActualShopTab = shopTab;
        instance.actualShopEntry = null;

        NetworkRequests.GetShopInventory();
        IsLoading = true;
    }

    public static void SetShopEntries(List<ShopEntry> shopEntries)
    {
        // Stored before sorting. Sort works in place on the same list, so ShopEntries ends up
        // sorted too.
        ShopEntries = shopEntries;

        // Only a load started by Initialize sorts the list and opens a tab. Otherwise the list is
        // just replaced and listeners are notified.
        if (IsLoading)
        {
            // Orders by RequiredLevel, then CostCoins, both ascending. For example, (level 3, 100
            // coins) comes before (level 3, 250), and both come before (level 5, 10).
            shopEntries.Sort(delegate (ShopEntry x, ShopEntry y)
             {
                 if (x.RequiredLevel == y.RequiredLevel)
                 {
                     if (x.CostCoins == y.CostCoins)
                     {
                         return 0;
                     }
                     if (x.CostCoins > y.CostCoins)
                         return 1;
                     return -1;
                 }

                 if (x.RequiredLevel > y.RequiredLevel)
                    return 1;
                return -1;
             });
            // A remembered entry wins over the stored tab: its CategoryID is cast to ShopTab, so
            // the shop opens on the tab that holds it.
            if (instance.actualShopEntry != null)
            {
                ChangeShopTab((ShopTab) instance.actualShopEntry.CategoryID);
            }
            else
            {
                ChangeShopTab(ActualShopTab);
            }

            IsLoading = false;
        }

        if (GameManager.GetGUIElement<GUICircusOverview>().gameObject.activeSelf)
            GameManager.GetGUIElement<GUICircusOverview>().UpdateData(null);


        if (OnShopSet != null)
            OnShopSet.Invoke();

        OnShopSet = null;
    }

    public static void ChangeShopTab(ShopTab shopTab)
    {
        instance.shopTab = shopTab;

        // With no entries loaded, only the stored tab changes and the old elements stay.
        if (ShopEntries != null && ShopEntries.Count > 0)
        {
            DestroyShopElements();
            // Filters on the category number; entries with PurchaseableInShop false are skipped
            // below.
            var entries = ShopEntries.FindAll(obj => obj.CategoryID == (int)shopTab);

            var scrollView = GameManager.GetGUIElement(typeof (GUIBottom)) as GUIBottom;
            scrollView.ChangeScrollView(0);

            foreach (var entry in entries)
            {
                if (!entry.PurchaseableInShop)
                    continue;

                // The flag is true only for the element whose ID equals actualShopEntry's ID.
                var guiShopElement = scrollView.AddElementsToTable(instance.ShopElementPrefab.gameObject,
                    instance.actualShopEntry != null && entry.ID == instance.actualShopEntry.ID);

                var script = guiShopElement.GetComponent<GUIShopElement>();
                script.Initialize(entry);
                // Only building elements get the atlas from the cached GUIShop.
                if (entry.CategoryID == (int)ShopManager.ShopTab.Buildings)
                    script.SetAtlas(instance._guiShop.AtlasIconsHelper);
                instance.actualShopElements.Add(script);
            }

            // Switches to the shop state only if another state is active, after the elements are
            // in place.
            if (GameManager.ActualGameState != GameManager.GameState.Shop)
                GameManager.OpenShop();

            scrollView.ResetScrollView();

            ((GUIShop) GameManager.GetGUIElement(typeof (GUIShop))).UpdateTabs();

            if (instance._unlockedShopItems != null && instance._unlockedShopItems.Count > 0)
            {
                // This predicate has side effects. For each shown element whose BuildingID is in
                // the unseen list, that one item is removed, so its new badge appears only the
                // first time the element is shown. The button and tab counts are refreshed by the
                // next DisplayUnlockedItems.
                var shopElement = instance.actualShopElements.FindAll(delegate (GUIShopElement e)
                {
                    for (int i = 0; i < instance._unlockedShopItems.Count; i++)
                    {
                        if (instance._unlockedShopItems[i].ItemId != e.Data.BuildingID)
                            continue;

                        // Storage is cleared and then saved with the shortened list, so it keeps
                        // mirroring _unlockedShopItems.
                        CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>.RemoveUnlockedItems();
                        instance._unlockedShopItems.RemoveAt(i);
                        CircusPlayerPrefs.UnlockedItemData<ShopUnlockedItemData>.SaveUnlockedShopItems(instance._unlockedShopItems);
                        return true;
                    }

                    return false;
                });

                foreach (var script in shopElement)
                {
                    script.BadgeNewItem.SetActive(true);
                }
            }
        }
    }

    public static void DestroyShopElements()
    {
        if (instance.actualShopElements != null && instance.actualShopElements.Count > 0)
        {
            foreach (var element in instance.actualShopElements)
                GameObject.Destroy(element.gameObject);

            instance.actualShopElements.Clear();
        }

        // Runs even when there were no elements, so badge visibility is refreshed on every call.
        instance.DisplayUnlockedItems();
    }

    public static void BuyItem(ShopEntry shopEntry)
    {
        // PurchaseableWithMoney means CostCoins is zero or less, so the money price is checked;
        // otherwise coins are checked, and an exact balance is enough. For example, CostCoins 0,
        // CostMoney 50 and Money 30 goes to CoinConvertManager, while CostCoins 200 with 150 coins
        // opens GUINotEnoughCurrency.
        if ((shopEntry.PurchaseableWithMoney && shopEntry.CostMoney <= GameManager.Player.Money) ||
            (!shopEntry.PurchaseableWithMoney && shopEntry.CostCoins <= GameManager.Player.Coins))
        {
            GameManager.CloseOpenWindow();
            // Stored before the request so ActualShopEntry names the item being bought.
            instance.actualShopEntry = shopEntry;

            NetworkRequests.BuyBuilding(shopEntry.ID);
        }
        else if (shopEntry.PurchaseableWithMoney)
        {
            CoinConvertManager.InitializeRequest(shopEntry);
        }
        else
        {
            GameManager.GetGUIElement(typeof (GUINotEnoughCurrency)).Open();
        }
    }

    public static void ShowInfo(ShopEntry shopEntry)
    {
        // A null entry is ignored; otherwise the entry is stored and its info requested, with the
        // reply handled by one of the callbacks below.
        if (shopEntry != null)
        {
            instance.actualShopEntry = shopEntry;

            NetworkRequests.GetShopBuildingInfo(shopEntry.ID);
        }
    }

    public static void ShowCharacterInfoCallback(int visitorGain)
    {
        // ActualShopEntry is null after CancelItem, so a reply that arrives later leaves the info
        // window untouched but still fires and clears OnItemInfo.
        if (ActualShopEntry != null)
        {
            ((GUIShopInfo) GameManager.GetGUIElement(typeof (GUIShopInfo))).InitializeCircusCharacter(visitorGain);
        }

        if (OnItemInfo != null)
            OnItemInfo.Invoke();

        OnItemInfo = null;
    }

    public static void ShowInfoCallback(List<int> ids, bool isStable)
    {
        if (ActualShopEntry != null)
        {
            ((GUIShopInfo) GameManager.GetGUIElement(typeof (GUIShopInfo))).Initialize(ids, isStable);
        }

        if (OnItemInfo != null)
            OnItemInfo.Invoke();

        OnItemInfo = null;
    }

    public static void ShowInfoCallback(List<ProductionManager.Item> items)
    {
        if (ActualShopEntry != null)
        {
            ((GUIShopInfo) GameManager.GetGUIElement(typeof (GUIShopInfo))).Initialize(items);
        }

        if (OnItemInfo != null)
            OnItemInfo.Invoke();

        OnItemInfo = null;
    }

    public static void ShowNotEnoughLevelPopup(ShopEntry shopEntry)
    {
        ((GUINotEnoughLevel) GameManager.GetGUIElement(typeof (GUINotEnoughLevel))).Initialize(shopEntry);
    }

    public static void CancelItem()
    {
        instance.actualShopEntry = null;
    }

    /// <summary>
    /// These values are the category numbers compared with ShopEntry.CategoryID and used as tab
    /// badge keys. They are neither contiguous nor declared in numeric order, so they are cast to
    /// and from int.
    /// </summary>
    public enum ShopTab
    {
        Fields = 0,
        Trees = 1,
        Buildings = 2,
        Decoration = 7,
        Artists = 5,
        Booth = 6,
        Tools = 99,
        Animals = 8,
        Nothing = 9,
        Event = 10
    }

    [Serializable]
    public class ShopEntry
    {
        public string Name;
        public string ID;

        public int CategoryID;
        public int BuildingID;
        public string Description;

        public int RequiredLevel;
        public int RequiredBuilding;

        public int CostMoney;
        public int CostCoins;

        /// <summary>
        /// Derived rather than stored: an entry with no coin cost is bought with money.
        /// </summary>
        public bool PurchaseableWithMoney { get { return CostCoins <= 0; }}

        public List<ProductionManager.Item> CostItems;

        /// <summary>
        /// The player level at which CalcOldUnlockedItems counts this item as newly unlocked; null
        /// never counts.
        /// </summary>
        public int? NextLevel;

        public int? MaxCount;
        public int? CurrentCount;
        public int? Discount;

        /// <summary>
        /// False hides the entry from the tab list, while it stays in ShopEntries and is still used
        /// for badge counting.
        /// </summary>
        public bool PurchaseableInShop;

        public int EventID;

        public int? Cycles;

        public int ShopHighlight;

    }
}
