/*
 * Storage window that lists the items of the selected storage building. Initialize closes the
 * window if the selection is not a storage building, sets the header, and turns the silo-only
 * parts (booster label, boost timer, four tabs) on or off before building the grid.
 * UpdateItemScrollview destroys the old cells, creates one cell per item with at least 14 cells,
 * sums the amounts for the capacity bar and empty message, and lays out the grid in the Refresh
 * coroutine. Tab clicks move the highlight overlay and then ask ProductionManager to update the
 * menu for that tab. FixedUpdate writes the silo boost countdown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIStorageMenu : GUIBase {
    /// <summary>
    /// Identifies which tab was clicked when calling ProductionManager.UpdateStorageMenu.
    /// </summary>
    public enum StorageTab
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
    }

    public GUIStorageMenuItem StorageMenuItemPrefab;
    public UISimpleBar ProgressBarCapacity;
    public UIGrid ItemGrid;

    /// <summary>
    /// Bar colour set again whenever the storage has free room.
    /// </summary>
    [SerializeField] private Color colorProgressBarValid = default(Color);

    [SerializeField] private UILabel labelHeader = null;

    [SerializeField] private UILabel labelBooster = null;

    [SerializeField] private UILabel labelNoItems = null;
    [SerializeField] private UIButton buttonBuyTools = null;
    [SerializeField] private GUIUpgradeButton buttonUpgrade = null;
    [SerializeField] private GameObject boostTimerContainer = null;
    [SerializeField] private UILabel boostTimerLabel = null;

    [SerializeField] private GameObject storageScrollView = null;
    [SerializeField] private GameObject storageScrollBar  = null;

    [SerializeField] private GameObject tabOverlayFirst  = null;
    [SerializeField] private GameObject tabOverlaySecond = null;
    [SerializeField] private GameObject tabOverlayThird  = null;
    [SerializeField] private GameObject tabOverlayFourth = null;

    /// <summary>
    /// Cells created by UpdateItemScrollview; DestroyElements destroys all of them.
    /// </summary>
    private readonly List<GUIStorageMenuItem> storageMenuItems = new List<GUIStorageMenuItem>();

    public void Initialize(List<ProductionManager.Item> items, int capacity)
    {
        // The window closes when no storage building is selected.
        if (GameManager.SelectedBuilding == null || !(GameManager.SelectedBuilding is BuildingStorage))
        {
            OnClickClose();
            return;
        }

        labelHeader.text      = TranslationManager.GetTranslation(((BuildingStorage)GameManager.SelectedBuilding).IsSilo ? "storage_head_silo" : "storage_head");
        labelNoItems.text     = TranslationManager.GetTranslation("storage_no_items");
        // The buy-tools button appears only for non-silo storage.
        buttonBuyTools.gameObject.SetActive(!((BuildingStorage)GameManager.SelectedBuilding).IsSilo);

        if (!((BuildingStorage)GameManager.SelectedBuilding).IsSilo)
        {
            labelBooster.gameObject.SetActive(false);
            boostTimerContainer.SetActive(false);

            // Tabs are hidden by turning off each overlay's parent object.
            tabOverlayFirst.transform.parent.gameObject.SetActive(false);
            tabOverlaySecond.transform.parent.gameObject.SetActive(false);
            tabOverlayThird.transform.parent.gameObject.SetActive(false);
            tabOverlayFourth.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // Deletes this player's stored 6-hour boost timer key each time a silo opens.
            PlayerPrefs.DeleteKey("storageBoost6HourTimer_" + GameManager.Player.ID);
            labelBooster.gameObject.SetActive(true);
            boostTimerContainer.SetActive(true);

            tabOverlayFirst.transform.parent.gameObject.SetActive(true);
            tabOverlaySecond.transform.parent.gameObject.SetActive(true);
            tabOverlayThird.transform.parent.gameObject.SetActive(true);
            tabOverlayFourth.transform.parent.gameObject.SetActive(true);

            // Only the highlight is reset to the first tab; the items shown are the ones passed
            // in.
            ChangeTabToFirst();
        }

        buttonUpgrade.CheckAvailability();
        UpdateItemScrollview(items, capacity, true);
    }

    public void UpdateItemScrollview(List<ProductionManager.Item> items, int capacity = -1, bool updateCapacityBar = false)
    {
        // Old cells are removed first so repeated calls do not stack cells in the grid.
        DestroyElements();
        int allItems = 0;
        int i = 0;

        // Stops leftover scroll momentum so the view does not keep drifting over the new content.
        storageScrollView.GetComponent<UIScrollView>().currentMomentum = Vector3.zero;

        // Runs to the larger of items.Count and 14, padding with empty cells; e.g. 5 items give 5
        // filled and 9 empty cells, 20 items give 20 filled cells.
        for (; i < items.Count || i < 14; i++)
        {
            GUIStorageMenuItem item = Instantiate(StorageMenuItemPrefab.gameObject).GetComponent<GUIStorageMenuItem>();
            item.transform.parent = ItemGrid.transform;
            item.transform.localScale = Vector3.one;
            if (i < items.Count)
            {
                item.Initialize(items[i]);
                // Sums amounts, not distinct items; this total drives the capacity bar and the
                // empty message.
                allItems += items[i].Amount;
            }
            else
            {
                item.InitializeEmptyField();
            }

            storageMenuItems.Add(item);
        }

        // Grid layout waits for the coroutine instead of running at once.
        StartCoroutine(Refresh());

        // The scroll view is hidden when the total amount is zero, even though empty cells were
        // created.
        if (allItems > 0)
        {
            labelNoItems.gameObject.SetActive(false);
            if (storageScrollView.activeSelf == false)
            {
                storageScrollView.SetActive(true);
            }
            if (storageScrollBar.activeSelf  == false)
            {
                storageScrollBar.SetActive(true);
            }
        }
        else
        {
            labelNoItems.gameObject.SetActive(true);
            storageScrollView.SetActive(false);
            storageScrollBar .SetActive(false);
        }

        // The bar changes only when asked to and with a positive capacity; the default -1 skips
        // it. A total at or above capacity plays the colour tween, and any free room stops it and
        // sets the valid colour.
        if (updateCapacityBar && capacity > 0)
        {
            ProgressBarCapacity.MaxValue = capacity;
            ProgressBarCapacity.CurrentValue = allItems;
            if (capacity > allItems)
            {
                ProgressBarCapacity.Bar.GetComponent<TweenColor>().enabled = false;
                ProgressBarCapacity.Bar.color = colorProgressBarValid;
            }
            else
            {
                ProgressBarCapacity.Bar.GetComponent<TweenColor>().PlayForward();
            }
        }

        labelBooster.text = string.Empty;
        // The bonus amount is shown only while the boost timer and the boost amount are both
        // positive.
        if (ProductionManager.SiloBoostEndTimer > 0 && ProductionManager.SiloBoostAmount > 0)
        {
            labelBooster.text = ("(+" + ProductionManager.SiloBoostAmount + ")");
        }
    }

    /// <summary>
    /// Waits a frame so cells from this frame are in place and cells passed to Destroy are gone,
    /// since Unity destroys objects after the current update. It then resizes and resets, and
    /// resets once more a frame later after the layout settles.
    /// </summary>
    private IEnumerator Refresh()
    {
        yield return null;

        storageScrollView.GetComponent<UIScrollView>().ResetPosition();

        ItemGrid.gameObject.GetComponent<BetterGrid>().Resize();
        storageScrollView.GetComponent<UIScrollView>().RestrictWithinBounds(true);
        storageScrollView.GetComponent<UIScrollView>().ResetPosition();
        yield return null;
        storageScrollView.GetComponent<UIScrollView>().ResetPosition();
    }

    public override void Close()
    {
        DestroyElements();
        base.Close();
    }

    private void DestroyElements()
    {
        // Destroys each cell and empties the list.
        while (storageMenuItems.Count > 0)
        {
            Destroy(storageMenuItems[0].gameObject);
            storageMenuItems.RemoveAt(0);
        }
    }

    public void OnClickBuyBoost()
    {
        // This window closes before the booster window opens.
        OnClickClose();
        GameManager.GetGUIElement<GUISiloBooster>().Open();
    }

    public void OnClickBuyTools()
    {
        OnClickClose();
        // The tools tab is chosen before the shop initializes so the shop opens on it.
        ShopManager.ActualShopTab = ShopManager.ShopTab.Tools;
        ShopManager.Initialize();
    }

    public void OnClickFirstTab()
    {
        ChangeTabToFirst();
        // The highlight changes first, then ProductionManager is asked to update the menu for this
        // tab.
        ProductionManager.UpdateStorageMenu(StorageTab.First);
    }

    public void OnClickSecondTab()
    {
        ChangeTabToSecond();
        ProductionManager.UpdateStorageMenu(StorageTab.Second);
    }

    public void OnClickThirdTab()
    {
        ChangeTabToThird();
        ProductionManager.UpdateStorageMenu(StorageTab.Third);
    }

    public void OnClickFourthTab()
    {
        ChangeTabToFourth();
        ProductionManager.UpdateStorageMenu(StorageTab.Fourth);
    }

    public void ChangeTabToFirst()
    {
        tabOverlayFirst.SetActive(true);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(false);
    }

    public void ChangeTabToSecond()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(true);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(false);
    }

    public void ChangeTabToThird()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(true);
        tabOverlayFourth.SetActive(false);
    }

    public void ChangeTabToFourth()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(true);
    }

    public void OnClickClose()
    {
        GameManager.CloseOpenWindow();
    }

    /// <summary>
    /// Runs only after the game has started and not while visiting a friend; SiloBoostEndTimer is
    /// formatted as seconds remaining, even for non-silo storage whose timer is hidden.
    /// </summary>
    private void FixedUpdate()
    {
        if (GameManager.GameInitialized)
        {
            if (GameManager.ActualVisitedFriendID == null)
            {
                boostTimerLabel.text = TimeAddon.ConvertSecondsToTimeString((int) ProductionManager.SiloBoostEndTimer, TimeAddon.TimeFormatOptions.DaysHoursMinutesSeconds, false);
            }
        }
    }
}
