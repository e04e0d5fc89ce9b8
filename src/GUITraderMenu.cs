/*
 * Runs the trader window. It lists the trader's items in a grid of GUITraderMenuItem widgets and
 * keeps a cart of ProductionManager.Item entries, shown as a second grid of
 * GUITraderShoppingCartItem rows with money and coin totals. Menu widgets call AddToCart and cart
 * rows call RemoveFromCart. If an existing entry's amount changes, UpdateShoppingCartItem relabels
 * the rows in place; if an entry is added or removed, UpdateShoppingCartScrollview destroys and
 * rebuilds every row. BuyNow checks the whole cart against the player's money, coins and storage
 * before sending it to TradingManager. FixedUpdate and LateUpdate reapply the lock state and grid
 * positions every frame.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class GUITraderMenu : GUIBase
{
    [SerializeField]
    private UIButton buttonBuy;
    [SerializeField]
    private UIButton buttonClearCart;
    [SerializeField]
    private Color colorProgressBarValid;
    [SerializeField]
    private GameObject itemMenuScrollBar;
    [SerializeField]
    private UIScrollView itemMenuScrollView;
    [SerializeField]
    private UILabel labelBuyButton;
    [SerializeField]
    private UILabel labelEmptyCart;
    [SerializeField]
    private UILabel labelHeader;
    [SerializeField]
    private UILabel labelNoItems;
    [SerializeField]
    private UILabel labelPriceCoins;
    [SerializeField]
    private UILabel labelPleaseMakeYourSelection;
    [SerializeField]
    private TweenAlpha priceCoinsGlowTween;
    [SerializeField]
    private UILabel labelPricePremium;
    [SerializeField]
    private TweenAlpha pricePremiumGlowTween;
    [SerializeField]
    private GameObject traderBubbleWindow;
    [SerializeField]
    private GameObject shoppingCartScrollBar;
    [SerializeField]
    private UIScrollView shoppingCartScrollView;
    [SerializeField]
    private GameObject tabOverlayFirst;
    [SerializeField]
    private GameObject tabOverlayFourth;
    [SerializeField]
    private GameObject tabOverlaySecond;
    [SerializeField]
    private GameObject tabOverlayThird;
    [SerializeField]
    private GameObject tabOverlayFifth;
    [SerializeField]
    private UILabel labelPlayerMoney;
    [SerializeField]
    private UILabel labelPlayerCoins;

    public UIGrid MenuItemGrid;
    public UIGrid ShoppingCartGrid;
    public GUITraderMenuItem TraderMenuItemPrefab;
    public GUITraderShoppingCartItem TraderShoppingCartItemPrefab;

    /// <summary>
    /// Cart row widgets, one per shoppingCart entry after each rebuild. UpdateBuyButton and the
    /// empty-cart checks count this list, not shoppingCart.
    /// </summary>
    readonly List<GUITraderShoppingCartItem> shoppingCartItems = new List<GUITraderShoppingCartItem>();
    /// <summary>
    /// Menu widgets built by UpdateMenuItemScrollview. ClearItemList destroys them before each
    /// rebuild and on Close.
    /// </summary>
    readonly List<GUITraderMenuItem> traderMenuItems = new List<GUITraderMenuItem>();

    /// <summary>
    /// Cart data keyed by item ID, with at most one entry per ID. Close does not clear it, so its
    /// contents survive a reopen and UpdateMenuItemScrollview restores the menu counts from it.
    /// </summary>
    List<ProductionManager.Item> shoppingCart = new List<ProductionManager.Item>();

    /// <summary>
    /// Adds units of an item, checking that money, coins and storage can hold the current cart plus
    /// the new units. Only the first failing check opens a warning.
    /// </summary>
    public void AddToCart(ProductionManager.Item item, TradingManager.TraderConfigItem itemConfig)
    {
        //On Re-Roll Status: Car is locked
        if (TradingManager.CurrentTrading != null)
        {
            // While a trading timer is still running the cart is locked, and the call returns
            // without any warning.
            if (TradingManager.CurrentTrading.SecondsLeft > 0)
                return;
        }

        // A new entry adds AmountMin units at once; an existing one adds a single unit. For
        // example, with AmountMin 5, Money 10 and 30 money already in the cart, a new item needs
        // 30 + 5*10 = 80 money.
        ProductionManager.Item itemToAddToShoppingCartCheck = shoppingCart.Find(obj => obj.ID == item.ID);
        //The amount of an item which will be added
        int amountOfItemsToAddMin = (itemToAddToShoppingCartCheck == null ? itemConfig.AmountMin : 1);
        //If you don't have enough money or coins, or the storage isn't enough
        //open a warning message

        if (GameManager.Player.Money < GetItemsInCartMoneyValue() + (itemConfig.Money * amountOfItemsToAddMin))
        {
            // The warning element is fetched once to open it and again to set its type.
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            ((GUITraderWarning)GameManager.GetGUIElement(typeof(GUITraderWarning))).Initialize(GUITraderWarning.Type.Money);
        }
        else if (GameManager.Player.Coins < GetItemsInCartPremiumValue() + (itemConfig.Coins * amountOfItemsToAddMin))
        {
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            ((GUITraderWarning)GameManager.GetGUIElement(typeof(GUITraderWarning))).Initialize(GUITraderWarning.Type.Coins);
        }
        else if (ProductionManager.CheckIfStorageFull(true, CountItemsInCart() + amountOfItemsToAddMin))
        {
            // The storage check is given the total cart units plus the units about to be added.
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            ((GUITraderWarning)GameManager.GetGUIElement(typeof(GUITraderWarning))).Initialize(GUITraderWarning.Type.StorageFull);
        }
        else if (itemToAddToShoppingCartCheck != null)
        {
            // At AmountMax the amount stays the same, but the labels are still refreshed.
            if (itemToAddToShoppingCartCheck.Amount < itemConfig.AmountMax)
            {
                itemToAddToShoppingCartCheck.Amount++;
            }
            // The entry already has a row, so it is relabelled in place instead of rebuilding the
            // grid.
            UpdateShoppingCartItem(itemToAddToShoppingCartCheck);
        }
        else
        {
            // The cart holds a ReturnCopy of the menu data with its Amount set to AmountMin, so
            // later cart edits work on that copy.
            ProductionManager.Item itemCopy = item.ReturnCopy();

            itemCopy.Amount = itemConfig.AmountMin;
            shoppingCart.Add(itemCopy);

            // A new entry needs a new row widget, which only the full rebuild creates.
            UpdateShoppingCartScrollview();
        }
    }

    /// <summary>
    /// Writes the current balances to the header labels. Initialize and BuyNow call it.
    /// </summary>
    void SetPlayerAccount()
    {
        labelPlayerCoins.text = GameManager.Player.Coins.ToString();
        labelPlayerMoney.text = GameManager.Player.Money.ToString();
    }

    public void BuyNow()
    {
        //On Re-Roll Status: Car is locked
        if (TradingManager.CurrentTrading != null)
        {
            // The same cart lock as AddToCart.
            if (TradingManager.CurrentTrading.SecondsLeft > 0)
                return;
        }

        //If you don't have enough money/coins for all the items in the shopping cart,
        //or if the storage isn't enough, an warning message will open, otherwise
        //the buy-request will be sent to server
        if (GameManager.Player.Money < GetItemsInCartMoneyValue())
        {
            // The same three checks as AddToCart, applied to the cart totals alone.
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            ((GUITraderWarning)GameManager.GetGUIElement(typeof(GUITraderWarning))).Initialize(GUITraderWarning.Type.Money);
        }
        else if (GameManager.Player.Coins < GetItemsInCartPremiumValue())
        {
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            ((GUITraderWarning)GameManager.GetGUIElement(typeof(GUITraderWarning))).Initialize(GUITraderWarning.Type.Coins);
        }
        else if (ProductionManager.CheckIfStorageFull(true, CountItemsInCart()))
        {
            GameManager.GetGUIElement(typeof(GUITraderWarning)).Open();
            ((GUITraderWarning)GameManager.GetGUIElement(typeof(GUITraderWarning))).Initialize(GUITraderWarning.Type.StorageFull);
        }
        else
        {
            // The request is sent while shoppingCart still holds the items, before
            // ClearShoppingCart(true) empties it and the window closes.
            TradingManager.BuyItemsRequest(shoppingCart);
            buttonBuy.isEnabled = false;
            ClearShoppingCart(true);
            OnClickClose();
        }


        // Runs after a warning as well as after a purchase; only the lock return skips it.
        SetPlayerAccount();
    }

    /// <summary>
    /// Sums Amount * Money for each entry, looking up its config by ID. For example, 3 units at 20
    /// plus 2 units at 5 gives 70. Each cart ID needs a TraderConfigItems entry, because the result
    /// of Find is used directly.
    /// </summary>
    public int GetItemsInCartMoneyValue()
    {
        int cartValue = 0;
        foreach (ProductionManager.Item item in shoppingCart)
        {
            TradingManager.TraderConfigItem itemConfig = TradingManager.TraderConfigItems.Find(obj => obj.ID == item.ID);
            cartValue += item.Amount * itemConfig.Money;
        }
        return cartValue;
    }

    /// <summary>
    /// The same sum as GetItemsInCartMoneyValue, using Coins.
    /// </summary>
    public int GetItemsInCartPremiumValue()
    {
        int cartValue = 0;
        foreach (ProductionManager.Item item in shoppingCart)
        {
            TradingManager.TraderConfigItem itemConfig = TradingManager.TraderConfigItems.Find(obj => obj.ID == item.ID);
            cartValue += item.Amount * itemConfig.Coins;
        }
        return cartValue;
    }

    /// <summary>
    /// Total units across all entries (for example 5 + 2 = 7), not the number of entries. The
    /// storage checks use it.
    /// </summary>
    public int CountItemsInCart()
    {
        int itemsCount = 0;
        foreach (ProductionManager.Item item in shoppingCart)
        {
            itemsCount = itemsCount + item.Amount;
        }
        return itemsCount;
    }

    /// <summary>
    /// Each ChangeTabTo method activates exactly one of the five overlays and deactivates the other
    /// four. They change only the visuals; the OnClick tab handlers also ask TradingManager for
    /// that tab's content.
    /// </summary>
    public void ChangeTabToFirst()
    {
        tabOverlayFirst.SetActive(true);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(false);
        tabOverlayFifth.SetActive(false);
    }

    public void ChangeTabToFifth()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(false);
        tabOverlayFifth.SetActive(true);
    }

    public void ChangeTabToFourth()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(true);
        tabOverlayFifth.SetActive(false);
    }

    public void ChangeTabToSecond()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(true);
        tabOverlayThird.SetActive(false);
        tabOverlayFourth.SetActive(false);
        tabOverlayFifth.SetActive(false);
    }

    public void ChangeTabToThird()
    {
        tabOverlayFirst.SetActive(false);
        tabOverlaySecond.SetActive(false);
        tabOverlayThird.SetActive(true);
        tabOverlayFourth.SetActive(false);
        tabOverlayFifth.SetActive(false);
    }

    /// <summary>
    /// With fullClear true, it empties the cart data, zeroes the price labels, selects the first
    /// tab, hides the scroll bar and shows the trader bubble. With false, it only destroys the row
    /// widgets, which is how UpdateShoppingCartScrollview starts its rebuild.
    /// </summary>
    public void ClearShoppingCart(bool fullClear)
    {
        if (fullClear)
        {
            shoppingCart.Clear();
            labelPriceCoins.text = "0";
            labelPricePremium.text = "0";
            // This also calls TradingManager.UpdateTraderMenu for the first tab, not just the
            // overlay.
            OnClickFirstTab();
            shoppingCartScrollBar.gameObject.SetActive(false);
            ShowTraderBubble();
        }

        // Hidden on both paths; the rebuild turns it back on if rows remain.
        buttonClearCart.gameObject.SetActive(false);

        // Destroys from the front until the list is empty, so the list never refers to a destroyed
        // row.
        while (shoppingCartItems.Count > 0)
        {
            Destroy(shoppingCartItems[0].gameObject);
            shoppingCartItems.RemoveAt(0);
        }
        // With no rows left, this disables the buy button.
        UpdateBuyButton();
    }

    public override void Close()
    {
        // Only the menu widgets are destroyed here; the cart data is kept.
        ClearItemList();
        base.Close();
    }

    public void Initialize(List<ProductionManager.Item> items)
    {
        //When you open the OnlyTestingInEditor Scene, no trader exist, so we've to set this as selected building here
        if (GameManager.SelectedBuilding == null)
        {
            GameManager.SelectedBuilding = BuildingTrader.Instance;
        }

        labelHeader.text = TranslationManager.GetTranslation("trader_head");
        labelNoItems.text = TranslationManager.GetTranslation("trader_no_items");
        labelEmptyCart.text = TranslationManager.GetTranslation("trader_empty_cart");
        labelBuyButton.text = TranslationManager.GetTranslation("trader_send_out");

        // Resetting the labels to "0" gives the later int.Parse comparisons a starting value, so a
        // cart carried over from before glows on open.
        labelPriceCoins.text = "0";
        labelPricePremium.text = "0";

        labelPleaseMakeYourSelection.text = TranslationManager.GetTranslation("trader_make_selection");

        // Activates the parent object of every tab overlay so that all five tabs can be clicked.
        tabOverlayFirst.transform.parent.gameObject.SetActive(true);
        tabOverlaySecond.transform.parent.gameObject.SetActive(true);
        tabOverlayThird.transform.parent.gameObject.SetActive(true);
        tabOverlayFourth.transform.parent.gameObject.SetActive(true);
        tabOverlayFifth.transform.parent.gameObject.SetActive(true);

        // The menu is built before the cart rebuild so that the rebuild can write cart amounts
        // onto existing menu widgets.
        UpdateMenuItemScrollview(items);
        UpdateShoppingCartScrollview();
        // The first tab is selected now and again by the coroutine after its fade-in.
        OnClickFirstTab();
        StartCoroutine(ChangeTabToFirstDelayed());
        itemMenuScrollView.gameObject.SetActive(true);
        shoppingCartScrollView.ResetPosition();

        SetPlayerAccount();
    }

    /// <summary>
    /// With no trading or with its timer finished, the button opens GUITraderBuyNow. While the
    /// timer runs, it requests the price for skipping the wait instead.
    /// </summary>
    public void OnClickBuyNow()
    {
        //The buy-now button will change its function dynamically from price to buy as soon the
        //reroll-duration ends
        if (TradingManager.CurrentTrading == null || TradingManager.CurrentTrading.SecondsLeft <= 0)
        {
            ((GUITraderBuyNow)GameManager.GetGUIElement(typeof(GUITraderBuyNow))).Initialize();
        }
        else
        {
            TradingManager.GetSkipWaitingTimePriceRequest();
        }
    }

    /// <summary>
    /// Hands off to GUITraderClearCart; the cart itself is not changed here.
    /// </summary>
    public void OnClickClearCart()
    {
        ((GUITraderClearCart)GameManager.GetGUIElement(typeof(GUITraderClearCart))).Initialize();
    }

    /// <summary>
    /// Closes through GameManager, which ends in this class's Close override and so clears the menu
    /// widgets.
    /// </summary>
    public void OnClickClose()
    {
        GameManager.CloseOpenWindow();
    }

    /// <summary>
    /// Each tab handler switches the overlay, then asks TradingManager to update the menu for that
    /// tab.
    /// </summary>
    public void OnClickFirstTab()
    {
        ChangeTabToFirst();
        TradingManager.UpdateTraderMenu(TraderTab.First);
    }

    public void OnClickFourthTab()
    {
        ChangeTabToFourth();
        TradingManager.UpdateTraderMenu(TraderTab.Fourth);
    }

    public void OnClickFifthTab()
    {
        ChangeTabToFifth();
        TradingManager.UpdateTraderMenu(TraderTab.Fifth);
    }

    public void OnClickSecondTab()
    {
        ChangeTabToSecond();
        TradingManager.UpdateTraderMenu(TraderTab.Second);
    }

    public void OnClickThirdTab()
    {
        ChangeTabToThird();
        TradingManager.UpdateTraderMenu(TraderTab.Third);
    }

    /// <summary>
    /// Removes one unit, or the whole entry when one more unit would drop it below AmountMin or to
    /// zero.
    /// </summary>
    public void RemoveFromCart(ProductionManager.Item item)
    {
        //On Re-Roll Status: Car is locked
        if (TradingManager.CurrentTrading != null)
        {
            // The same cart lock as AddToCart.
            if (TradingManager.CurrentTrading.SecondsLeft > 0)
                return;
        }

        //If the remove-button will be pressed an item, gets the equal item
        //from the shoppingCart-list und sunstracts the wished amount
        ProductionManager.Item itemToRemoveFromCartCheck = shoppingCart.Find(obj => obj.ID == item.ID);
        TradingManager.TraderConfigItem itemConfig = TradingManager.TraderConfigItems.Find(obj => obj.ID == item.ID);
        // For example, with AmountMin 5: an amount of 6 becomes 5, and an amount of 5 removes the
        // entry. With AmountMin 1, an amount of 1 also removes it.
        bool mustRemove = false;

        if (itemToRemoveFromCartCheck != null)
        {
            if (itemToRemoveFromCartCheck.Amount > 1)
            {
                if (itemToRemoveFromCartCheck.Amount > itemConfig.AmountMin)
                {
                    itemToRemoveFromCartCheck.Amount--;
                }
                else
                {
                    mustRemove = true;
                }
            }
            else
            {
                mustRemove = true;
            }
        }

        if (mustRemove)
        {
            shoppingCart.Remove(itemToRemoveFromCartCheck);

            //Updates the equal items in the menu-item-scrollview to avoid errors
            foreach (GUITraderMenuItem menuItem in traderMenuItems)
            {
                // The rebuild only updates menu widgets that still have a cart entry, so the
                // removed item's count must be reset to 0 here.
                if (menuItem.data.ID == itemToRemoveFromCartCheck.ID)
                {
                    menuItem.UpdateCount(0);
                }
            }

            UpdateShoppingCartScrollview();
        }
        else
        {
            // The entry still exists, so only labels, totals and counts are refreshed.
            UpdateShoppingCartItem(itemToRemoveFromCartCheck);
        }
    }

    /// <summary>
    /// Rebuilds the menu grid from the given items. Items with no trader config are skipped. Each
    /// widget gets a fresh Item with its fields copied and its Amount taken from the cart, or 0.
    /// </summary>
    public void UpdateMenuItemScrollview(List<ProductionManager.Item> items)
    {
        ClearItemList();

        foreach (ProductionManager.Item originalItem in items)
        {
            TradingManager.TraderConfigItem traderConfigItem = TradingManager.TraderConfigItems.Find(obj => obj.ID == originalItem.ID);

            if (traderConfigItem != null)
            {
                // A new object rather than originalItem, so that UpdateCount writing Amount does
                // not touch the caller's list.
                ProductionManager.Item newItem = new ProductionManager.Item
                {
                    Amount = originalItem.Amount,
                    Category = originalItem.Category,
                    HarvestExp = originalItem.HarvestExp,
                    ID = originalItem.ID,
                    Level = originalItem.Level,
                    Name = originalItem.Name,
                    Value = originalItem.Value
                };
                newItem.Amount = 0;
                // After the widget is reparented under the grid, its local scale is reset to one.
                GUITraderMenuItem guiTraderMenuItem = Instantiate(TraderMenuItemPrefab.gameObject).GetComponent<GUITraderMenuItem>();
                guiTraderMenuItem.transform.parent = MenuItemGrid.transform;
                guiTraderMenuItem.transform.localScale = Vector3.one;

                //Update the amount data of the menu items if there are items in the shoppingcart
                ProductionManager.Item itemToAddToMenuItemCheck = shoppingCart.Find(obj => obj.ID == newItem.ID);
                if (itemToAddToMenuItemCheck != null)
                {
                    newItem.Amount = itemToAddToMenuItemCheck.Amount;
                }

                guiTraderMenuItem.Initialize(newItem, traderConfigItem);
                guiTraderMenuItem.UpdateCount(newItem.Amount);
                traderMenuItems.Add(guiTraderMenuItem);
            }
        }

        // The grid is repositioned, and the grid, scroll bar and scroll view are moved back to
        // their fixed starting positions, so each rebuild starts scrolled to the top.
        MenuItemGrid.repositionNow = true;
        MenuItemGrid.transform.localPosition = new Vector3(-306, 87, 0);
        itemMenuScrollBar.GetComponent<UIScrollBar>().value = 0;
        itemMenuScrollView.transform.localPosition = new Vector3(-53, 10, 0);

        // Uses the input list's count, which includes items skipped for having no config.
        if (items.Count > 0)
        {
            labelNoItems.gameObject.SetActive(false);
        }
        else
        {
            labelNoItems.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes after an existing entry's amount changes. It relabels the matching rows,
    /// recomputes both totals, updates menu counts and the empty-cart state, and reapplies the buy
    /// button and lock, without recreating any rows.
    /// </summary>
    public void UpdateShoppingCartItem(ProductionManager.Item itemToChange)
    {
        //Updates the shoppingCart-item-lables if the amount changed 
        foreach (GUITraderShoppingCartItem shoppingCartItem in shoppingCartItems)
        {
            if (shoppingCartItem.Data.ID == itemToChange.ID)
            {
                shoppingCartItem.Initialize(itemToChange);
            }
        }

        //Updates the price lables
        int itemsInCartValue = 0;
        // Computed the same way as GetItemsInCartMoneyValue and GetItemsInCartPremiumValue, in a
        // single pass.
        int shoppingCartItemsPremiumValue = 0;

        foreach (ProductionManager.Item item in shoppingCart)
        {
            TradingManager.TraderConfigItem itemConfig = TradingManager.TraderConfigItems.Find(obj => obj.ID == item.ID);
            itemsInCartValue = itemsInCartValue + (item.Amount * itemConfig.Money);
            shoppingCartItemsPremiumValue = shoppingCartItemsPremiumValue + (item.Amount * itemConfig.Coins);
        }

        //Updates the menu-item count
        foreach (GUITraderMenuItem menuItem in traderMenuItems)
        {
            // Only menu widgets whose item is in the cart are updated.
            ProductionManager.Item itemOfMenuItemCheck = shoppingCart.Find(obj => obj.ID == menuItem.data.ID);
            if (itemOfMenuItemCheck != null)
            {
                menuItem.UpdateCount(itemOfMenuItemCheck.Amount);
            }
        }

        // The label still holds the previous total, so the glow plays only when a total rises. For
        // example, 40 to 60 glows, but 60 to 40 does not.
        if (int.Parse(labelPriceCoins.text) < itemsInCartValue)
        {
            priceCoinsGlowTween.ResetToBeginning();
            priceCoinsGlowTween.PlayForward();
        }

        labelPriceCoins.text = itemsInCartValue.ToString();

        if (int.Parse(labelPricePremium.text) < shoppingCartItemsPremiumValue)
        {
            pricePremiumGlowTween.ResetToBeginning();
            pricePremiumGlowTween.PlayForward();
        }

        labelPricePremium.text = shoppingCartItemsPremiumValue.ToString();

        // Decided by the number of row widgets, not by the cart data.
        if (shoppingCartItems.Count > 0)
        {
            labelEmptyCart.gameObject.SetActive(false);
            buttonClearCart.gameObject.SetActive(true);
            shoppingCartScrollBar.gameObject.SetActive(true);
            ShowTraderBubble(false);
        }
        else
        {
            labelEmptyCart.gameObject.SetActive(true);
            buttonClearCart.gameObject.SetActive(false);
            ShowTraderBubble();
        }

        UpdateBuyButton();

        //Check if the cart is locked
        if (TradingManager.CurrentTrading != null && TradingManager.CurrentTrading.SecondsLeft > 0)
        {
            DisableCart();
        }
        else
        {
            EnableCart();
        }
    }

    /// <summary>
    /// Full rebuild: destroys all rows and creates one per cart entry, then refreshes totals, menu
    /// counts, empty state, buy button and lock. Used whenever entries are added or removed.
    /// </summary>
    public void UpdateShoppingCartScrollview()
    {
        // False keeps the data and removes only the widgets. It also hides the clear button and
        // disables buying, which the checks below restore when rows exist.
        ClearShoppingCart(false);

        int shoppingCartItemsValue = 0;
        int shoppingCartItemsPremiumValue = 0;

        //Creates a new GUITraderShoppingCartItem for every entry on the shoppingCart-list
        foreach (ProductionManager.Item item in shoppingCart)
        {
            TradingManager.TraderConfigItem itemConfig = TradingManager.TraderConfigItems.Find(obj => obj.ID == item.ID);
            // Each new row is parented to the grid, its local scale is reset to one, and it is
            // bound to the live cart entry.
            GUITraderShoppingCartItem guiTraderShoppingCartItem = Instantiate(TraderShoppingCartItemPrefab.gameObject).GetComponent<GUITraderShoppingCartItem>();
            guiTraderShoppingCartItem.transform.parent = ShoppingCartGrid.transform;
            guiTraderShoppingCartItem.transform.localScale = Vector3.one;
            guiTraderShoppingCartItem.Initialize(item);

            shoppingCartItemsValue = shoppingCartItemsValue + (item.Amount * itemConfig.Money);
            shoppingCartItemsPremiumValue = shoppingCartItemsPremiumValue + (item.Amount * itemConfig.Coins);

            //Store it in a list wich is easier to manipulate
            shoppingCartItems.Add(guiTraderShoppingCartItem);
        }

        // Lays the new rows out again.
        ShoppingCartGrid.repositionNow = true;

        //Updates the menu-item count
        foreach (GUITraderMenuItem menuItem in traderMenuItems)
        {
            // Menu widgets without a cart entry keep their old count, which is why RemoveFromCart
            // zeroes them itself.
            ProductionManager.Item itemOfMenuItemCheck = shoppingCart.Find(obj => obj.ID == menuItem.data.ID);
            if (itemOfMenuItemCheck != null)
            {
                menuItem.UpdateCount(itemOfMenuItemCheck.Amount);
            }
        }

        // The same rising-total glow test as in UpdateShoppingCartItem.
        if (int.Parse(labelPriceCoins.text) < shoppingCartItemsValue)
        {
            priceCoinsGlowTween.ResetToBeginning();
            priceCoinsGlowTween.PlayForward();
        }

        labelPriceCoins.text = shoppingCartItemsValue.ToString();

        if (int.Parse(labelPricePremium.text) < shoppingCartItemsPremiumValue)
        {
            pricePremiumGlowTween.ResetToBeginning();
            pricePremiumGlowTween.PlayForward();
        }

        labelPricePremium.text = shoppingCartItemsPremiumValue.ToString();

        // The empty-state and bubble handling matches UpdateShoppingCartItem.
        if (shoppingCartItems.Count > 0)
        {
            labelEmptyCart.gameObject.SetActive(false);
            buttonClearCart.gameObject.SetActive(true);
            shoppingCartScrollBar.gameObject.SetActive(true);
            ShowTraderBubble(false);
        }
        else
        {
            labelEmptyCart.gameObject.SetActive(true);
            buttonClearCart.gameObject.SetActive(false);
            ShowTraderBubble();
        }

        UpdateBuyButton();

        //Check if the cart is locked
        if (TradingManager.CurrentTrading != null && TradingManager.CurrentTrading.SecondsLeft > 0)
        {
            DisableCart();
        }
        else
        {
            EnableCart();
        }
    }

    /// <summary>
    /// Hides the item panel almost fully, waits 0.4 seconds, selects the first tab, and fades the
    /// panel in by 8 per second. At 60 fps that is about 0.13 per frame, so the fade takes about 8
    /// frames. It then selects the first tab once more.
    /// </summary>
    IEnumerator ChangeTabToFirstDelayed()
    {
        itemMenuScrollView.gameObject.GetComponent<UIPanel>().alpha = 0.01f;

        yield return new WaitForSeconds(0.4f);

        OnClickFirstTab();

        while (itemMenuScrollView.gameObject.GetComponent<UIPanel>().alpha < 1)
        {
            itemMenuScrollView.gameObject.GetComponent<UIPanel>().alpha = itemMenuScrollView.gameObject.GetComponent<UIPanel>().alpha + (Time.deltaTime * 8);
            yield return new WaitForEndOfFrame();
        }
        OnClickFirstTab();
    }

    /// <summary>
    /// Shown by default. When shown, it restarts its TweenAlpha from the beginning so the fade
    /// plays each time.
    /// </summary>
    void ShowTraderBubble(bool show = true)
    {
        traderBubbleWindow.SetActive(show);

        if (show)
        {
            traderBubbleWindow.GetComponent<TweenAlpha>().enabled = true;
            traderBubbleWindow.GetComponent<TweenAlpha>().ResetToBeginning();
            traderBubbleWindow.GetComponent<TweenAlpha>().PlayForward();
        }
    }

    /// <summary>
    /// Destroys the menu widgets from the front until the list is empty.
    /// </summary>
    void ClearItemList()
    {
        while (traderMenuItems.Count > 0)
        {
            Destroy(traderMenuItems[0].gameObject);
            traderMenuItems.RemoveAt(0);
        }
    }

    /// <summary>
    /// The enabled check means repeated calls from FixedUpdate do nothing after the first. It dims
    /// the panel to half alpha and disables scrolling and the scroll bar collider.
    /// </summary>
    void DisableCart()
    {
        if (shoppingCartScrollView.enabled)
        {
            shoppingCartScrollView.enabled = false;
            shoppingCartScrollView.gameObject.GetComponent<UIPanel>().alpha = 0.5f;
            shoppingCartScrollBar.GetComponent<UIScrollBar>().enabled = false;
            shoppingCartScrollBar.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// The reverse of DisableCart, with the same guard.
    /// </summary>
    void EnableCart()
    {
        if (!shoppingCartScrollView.enabled)
        {
            shoppingCartScrollView.enabled = true;
            shoppingCartScrollView.gameObject.GetComponent<UIPanel>().alpha = 1f;
            shoppingCartScrollBar.GetComponent<UIScrollBar>().enabled = true;
            shoppingCartScrollBar.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Polls the trading timer each physics step, hiding the buy button and locking the cart while
    /// time remains. Both come back once SecondsLeft reaches 0.
    /// </summary>
    void FixedUpdate()
    {
        //Checks if the buy-now-button has to be changed to price-button or vice versa and lock/unlocks the cart
        if (TradingManager.CurrentTrading != null && TradingManager.CurrentTrading.SecondsLeft > 0)
        {
            buttonBuy.gameObject.SetActive(false);
            DisableCart();
        }
        else
        {
            buttonBuy.gameObject.SetActive(true);
            EnableCart();
        }
    }

    /// <summary>
    /// Runs every frame, so short lists stay pinned even if the user drags them.
    /// </summary>
    void LateUpdate()
    {
        //If you don't have enough items to fill up the container, keep them on top
        if (shoppingCart.Count < 8)
        {
            // With fewer than 8 entries, the cart grid is held at its top position with a
            // full-size bar at 0.
            ShoppingCartGrid.transform.localPosition = new Vector3(-50f, 173f, 0f);
            shoppingCartScrollBar.GetComponent<UIScrollBar>().barSize = 1f;
            shoppingCartScrollBar.GetComponent<UIScrollBar>().value = 0;
        }

        //If the shoppingCartScrollview-clipRange is at a certain level, enable the centerOnChild-component
        //of the shoppingCartGrid, else disable it to avoid jumping items
        if (shoppingCartScrollView.transform.localPosition.y > -15)
        {
            // Centering on a child is enabled only while the scroll view's local y is above -15.
            ShoppingCartGrid.gameObject.GetComponent<UICenterOnChild>().enabled = true;
        }
        else
        {
            ShoppingCartGrid.gameObject.GetComponent<UICenterOnChild>().enabled = false;
        }

        //If you don't have enough items to fill up the container, keep them on top
        if (traderMenuItems.Count < 11)
        {
            // With fewer than 11 menu widgets, the menu is held at the same position
            // UpdateMenuItemScrollview sets.
            MenuItemGrid.transform.localPosition = new Vector3(-306f, 87f, 0f);
            itemMenuScrollBar.GetComponent<UIScrollBar>().barSize = 1f;
            itemMenuScrollBar.GetComponent<UIScrollBar>().value = 0;
        }
    }

    /// <summary>
    /// Sets both isEnabled and the collider from the number of cart rows, so an empty cart cannot
    /// be bought.
    /// </summary>
    void UpdateBuyButton()
    {
        //Checks if the buy-button has to be enabled or disabled
        if (shoppingCartItems.Count > 0)
        {
            buttonBuy.isEnabled = true;
            buttonBuy.gameObject.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            buttonBuy.isEnabled = false;
            buttonBuy.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Passed to TradingManager.UpdateTraderMenu by the tab click handlers.
    /// </summary>
    public enum TraderTab
    {
        First,
        Second,
        Third,
        Fourth,
        Fifth
    }
}
