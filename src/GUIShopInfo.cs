/*
 * Shows the detail popup for the entry in ShopManager.ActualShopEntry and lets the player buy it.
 * Each of the three entry methods first calls UpdateOuterWindow, which destroys clones left from
 * the previous showing and fills icon, header, description and price. It then either fills the
 * table with clones of the scrollViewElement template or, for a circus character, shows one sprite
 * with the visitor gain. Every clone is recorded in scrollViewElements so DestroyElements can
 * remove it on the next showing or on Close. Each entry method ends by setting Buy button
 * visibility and calling Open, which blocks clicks outside the window until Close releases them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gui shop info.
/// </summary>
public class GUIShopInfo : GUIBase
{
    /// <summary>
    /// The sprite icon.
    /// </summary>
    [SerializeField]
    private UISprite spriteIcon;
    /// <summary>
    /// The label header.
    /// </summary>
    [SerializeField]
    private UILabel labelHeader;
    /// <summary>
    /// The label price.
    /// </summary>
    [SerializeField]
    private UILabel labelPrice;
    /// <summary>
    /// The label description.
    /// </summary>
    [SerializeField]
    private UILabel labelDescription;
    /// <summary>
    /// The label decoration amount.
    /// </summary>
    [SerializeField]
    private UILabel labelDecorationAmount;

    /// <summary>
    /// The label decoration time.
    /// </summary>
    [SerializeField]
    private UILabel labelDecorationTime;

    /// <summary>
    /// The scroll view element.
    /// </summary>
    [SerializeField]
    private GUIItemCount scrollViewElement;
    /// <summary>
    /// The sprite diamonds.
    /// </summary>
    [SerializeField]
    private UISprite spriteDiamonds;
    /// <summary>
    /// The sprite money.
    /// </summary>
    [SerializeField]
    private UISprite spriteMoney;
    /// <summary>
    /// The stand alone sprite.
    /// </summary>
    [SerializeField]
    private UISprite standAloneSprite;
    /// <summary>
    /// The table.
    /// </summary>
    [SerializeField]
    private UITable table;
    /// <summary>
    /// The scroll view.
    /// </summary>
    [SerializeField]
    private UIScrollView scrollView;
    /// <summary>
    /// The btn buy.
    /// </summary>
    public UIButton BtnBuy;
    
    /// <summary>
    /// Gui shop
    /// </summary>
    private GUIShop _guiShop;

    /// <summary>
    /// The scroll view elements.
    /// </summary>
    private List<GameObject> scrollViewElements =
        new List<GameObject>();

    /// <summary>
    /// The _lbl visitor gain.
    /// </summary>
    [SerializeField]
    private UILabel _lblVisitorGain;

    /// <summary>
    /// Initialize the specified ids and isStable.
    /// </summary>
    /// <param name="ids">Identifiers.</param>
    /// <param name="isStable">If set to <c>true</c> is stable.</param>
    public void Initialize(List<int> ids, bool isStable)
    {
		// _guiShop must be fetched before UpdateOuterWindow, which reads its atlases to set the
		// header icon.
		_guiShop = GameManager.GetGUIElement<GUIShop>();

        //Update First Panel
        UpdateOuterWindow();

        // Restores the scroll area and hides the standalone sprite and visitor label, which
        // InitializeCircusCharacter leaves in the opposite state.
        this.scrollView.horizontalScrollBar.gameObject.SetActive(true);
        this.scrollView.gameObject.SetActive(true);
        this.scrollViewElement.gameObject.SetActive(true);
        this.standAloneSprite.gameObject.SetActive(false);
        this._lblVisitorGain.gameObject.SetActive(false);

        // One table row is cloned from the template for each id.
        if (ids != null && ids.Count > 0)
        {
            foreach (int id in ids)
            {
                // The clone is parented under the table, and its local scale is then reset to one
                // so it takes its size from the table.
                var newScrollItem = Instantiate(scrollViewElement);

                newScrollItem.transform.parent = this.table.transform;
                newScrollItem.transform.localScale = Vector3.one;
                newScrollItem.gameObject.SetActive(true);

                // Stable entries use the "Icon_a_" prefix, so id 7 gives "Icon_a_7" and otherwise
                // "Icon_7"; the count argument is null.
                newScrollItem.Initialize((isStable ? "Icon_a_" : "Icon_") + id, null, 1,
                        ProductionManager.GetItemName(id));

                scrollViewElements.Add(newScrollItem.gameObject);
            }

            // The template is hidden once clones exist, so only the clones appear in the table.
            scrollViewElement.gameObject.SetActive(false);
        }
        else
        {
            // With no ids, no clones are made and the template itself stays visible, set up with a
            // null icon and an empty name.
            scrollViewElement.Initialize(null, null, 1, string.Empty);
        }

        // Asks the UITable to lay out the newly parented clones.
        this.table.repositionNow = true;

        // The decoration amount and time labels are shown only by the decoration branch of the
        // item-list Initialize.
        this.labelDecorationAmount.gameObject.SetActive(false);
        this.labelDecorationTime.gameObject.SetActive(false);


        // The Buy button is shown only when the entry is purchasable in the shop, but the popup
        // opens either way.
        this.BtnBuy.gameObject.SetActive(ShopManager.ActualShopEntry.PurchaseableInShop);
        Open();
    }
    /// <summary>
    /// Shows a circus character with no table: the standalone sprite is set to the visitor icon and
    /// the gain is shown with a plus sign, so 12 becomes "+12".
    /// </summary>
    public void InitializeCircusCharacter(int visitorGain)
    {
        _guiShop = GameManager.GetGUIElement<GUIShop>();

        //Update First Panel
        UpdateOuterWindow();

        // Hides the scroll bar and scroll view, so no item rows are visible.
        this.scrollView.horizontalScrollBar.gameObject.SetActive(false);
        this.scrollView.gameObject.SetActive(false);

        this.labelDecorationAmount.gameObject.SetActive(false);
        this.labelDecorationTime.gameObject.SetActive(false);

        this.standAloneSprite.gameObject.SetActive(true);
        this.standAloneSprite.spriteName = "icon_visitor";
        // Clears the template's count label.
        this.scrollViewElement.labelCount.text = string.Empty;
        // Header and description move down from the 140 and 120 set by UpdateOuterWindow to 110
        // and 90; UpdateOuterWindow moves them back on the next showing of any kind.
        this.labelHeader.transform.localPosition = new Vector3(-99, 110, 0);
        this.labelDescription.transform.localPosition = new Vector3(-99, 90, 0);

        this._lblVisitorGain.gameObject.SetActive(true);
        this._lblVisitorGain.text = "+" + visitorGain;

        this.BtnBuy.gameObject.SetActive(ShopManager.ActualShopEntry.PurchaseableInShop);
        Open();
    }
    /// <summary>
    /// Initialize the specified items.
    /// </summary>
    /// <param name="items">Items.</param>
    public void Initialize(List<ProductionManager.Item> items)
    {
        _guiShop = GameManager.GetGUIElement<GUIShop>();

        //Update First Panel
        UpdateOuterWindow();


        // Resets visibility in the same way as the id-list Initialize.
        this.scrollView.gameObject.SetActive(true);
        this.scrollViewElement.gameObject.SetActive(true);
        this.standAloneSprite.gameObject.SetActive(false);
        this._lblVisitorGain.gameObject.SetActive(false);

        // Production items become one cloned row each.
        if (items != null && items.Count > 0)
        {
            foreach (ProductionManager.Item item in items)
            {
                var newScrollItem = Instantiate(scrollViewElement);

                newScrollItem.transform.parent = this.table.transform;
                newScrollItem.transform.localScale = Vector3.one;
                newScrollItem.gameObject.SetActive(true);

                // An amount above one is passed as the row's count, so Amount 3 shows 3; a single
                // item passes null instead.
                if (item.Amount > 1)
                {
                    newScrollItem.Initialize("Icon_" + item.ID, item.Amount, 1,
                        ProductionManager.GetItemName(item.ID));
                }
                else
                {
                    newScrollItem.Initialize("Icon_" + item.ID, null, 1,
                        ProductionManager.GetItemName(item.ID));
                }

                scrollViewElements.Add(newScrollItem.gameObject);
            }

            // Hides the template and the decoration labels, since this entry is not shown as a
            // decoration.
            scrollViewElement.gameObject.SetActive(false);
            this.labelDecorationAmount.gameObject.SetActive(false);
            this.labelDecorationTime.gameObject.SetActive(false);
        }
        else
        {
            // With no items, the entry is looked up as a decoration by its BuildingID; if none
            // matches, no rows or decoration labels are added.
            var type =
                DecorationManager.DecorationTypes.Find(
                    obj => obj.ID == ShopManager.ActualShopEntry.BuildingID);

            if (type != null)
            {
                // Each drop chance gets a row with its chance as a percentage, so Chance 25 shows
                // "25%", together with the item's name.
                foreach (DecorationManager.DropChance dropChance in type.DropChances)
                {
                    var newScrollItem = Instantiate(scrollViewElement);

                    newScrollItem.transform.parent = this.table.transform;
                    newScrollItem.transform.localScale = Vector3.one;
                    newScrollItem.gameObject.SetActive(true);

                    newScrollItem.Initialize("Icon_" + dropChance.ItemID, dropChance.Chance.ToString() + "%",
                        ProductionManager.GetItemName(dropChance.ItemID), string.Empty);

                    scrollViewElements.Add(newScrollItem.gameObject);
                }

                // A decoration with confetti gets one more row, scaled to 0.9. It is not activated
                // here and relies on being cloned from the template, which is active at this
                // point.
                if (type.Confetti > 0)
                {
                    var newScrollItem = Instantiate(scrollViewElement);
                    newScrollItem.transform.parent = this.table.transform;
                    newScrollItem.transform.localScale = new Vector3(0.9f,0.9f,0.9f);

                    newScrollItem.Initialize("icon_confetti", type.Confetti.ToString(), "confetti", string.Empty);

                    scrollViewElements.Add(newScrollItem.gameObject);
                }

                scrollViewElement.gameObject.SetActive(false);
                this.labelDecorationAmount.gameObject.SetActive(true);
                // Shows Cycles as text, or "0" when it is null.
                this.labelDecorationAmount.text = ShopManager.ActualShopEntry.Cycles != null
                    ? ShopManager.ActualShopEntry.Cycles.ToString()
                    : "0";

                this.labelDecorationTime.gameObject.SetActive(true);
                // The decoration's cooldown, in seconds, is shown as a time string.
                this.labelDecorationTime.text = TimeAddon.ConvertSecondsToTimeString(type.Cooldown);
            }
        }

        // Sets Buy button visibility for all three branches.
        this.BtnBuy.gameObject.SetActive(ShopManager.ActualShopEntry.PurchaseableInShop);
        this.table.repositionNow = true;

        Open();
    }

    /// <summary>
    /// Updates the outer window.
    /// </summary>
    private void UpdateOuterWindow()
    {
        // Closes the not-enough-level window if it is open.
        if (GameManager.GetGUIElement(typeof(GUINotEnoughLevel)).gameObject.activeSelf)
            GameManager.GetGUIElement(typeof(GUINotEnoughLevel)).Close();

        // Removes clones from any earlier showing before new ones are added.
        DestroyElements();

		// Building entries take their icons from the helper atlas, as in the shop list. All other
		// categories use the original atlas.
		if (ShopManager.ActualShopEntry.CategoryID == (int)ShopManager.ShopTab.Buildings)
		{
			// Building entries use the helper atlas and all others use the original one; if no
			// GUIShop was found, the atlas is left unchanged.
			if(_guiShop != null)
				spriteIcon.atlas = _guiShop.AtlasIconsHelper;
		}
		else
		{
			if(_guiShop != null)
			spriteIcon.atlas = _guiShop.AtlasIconsOriginal;
		}

		// The sprite name is "Icon_" plus the entry ID, so ID 12 gives "Icon_12".
		spriteIcon.spriteName = "Icon_" + ShopManager.ActualShopEntry.ID;
		labelHeader.text = TranslationManager.GetTranslation(ShopManager.ActualShopEntry.Name);
		// Puts the header back at its default position, undoing the shift made by
		// InitializeCircusCharacter.
		labelHeader.transform.localPosition = new Vector3(-99, 140, 0);
		// The default description key is the entry name plus "_desc"; decorations override it
		// below.
		labelDescription.text = TranslationManager.GetTranslation(ShopManager.ActualShopEntry.Name + "_desc");
		labelDescription.transform.localPosition = new Vector3(-99, 120, 0);
		var type =
			DecorationManager.DecorationTypes.Find(
				obj => obj.ID == ShopManager.ActualShopEntry.BuildingID);
		// Decorations use a shared description, or the refillable variant when RefillMoneyCost is
		// above zero.
		if (type != null)
		{
			labelDescription.text = TranslationManager.GetTranslation("popup_decoration_desc");
			if (type.RefillMoneyCost > 0)
			{
				labelDescription.text = TranslationManager.GetTranslation("popup_decoration_descRefillable");
			}
		}

		// Shows CostMoney when the entry is bought with money and CostCoins otherwise. The same
		// flag shows exactly one of the money and diamond sprites.
		labelPrice.text = ShopManager.ActualShopEntry.PurchaseableWithMoney
                    ? ShopManager.ActualShopEntry.CostMoney.ToString()
                    : ShopManager.ActualShopEntry.CostCoins.ToString();


        spriteMoney.gameObject.SetActive(ShopManager.ActualShopEntry.PurchaseableWithMoney);
        spriteDiamonds.gameObject.SetActive(!ShopManager.ActualShopEntry.PurchaseableWithMoney);

        // Activates the scroll view's parent, which the circus view leaves as it is.
        scrollView.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Raises the click buy event.
    /// </summary>
    public void OnClickBuy()
    {
        // Close then destroys the clones and releases the click block.
        ShopManager.BuyItem(ShopManager.ActualShopEntry);
        Close();
    }

    /// <summary>
    /// Open this instance.
    /// </summary>
    public override void Open()
    {
        //Block input outside the gui
        GameManager.SetClickBlock(true);
        // The click block is set before the base window opens.
        base.Open();
    }

    /// <summary>
    /// Close this instance.
    /// </summary>
    public override void Close()
    {
        //Do not block input outside the gui anymore
        GameManager.SetClickBlock(false);
        // Destroys the clones, so a closed popup keeps no rows.
        DestroyElements();
        base.Close();
    }

    /// <summary>
    /// Destroies the elements.
    /// </summary>
    public void DestroyElements()
    {
        // Destroys each clone and then clears the list, so no destroyed references remain; the
        // template is never in the list, so it survives.
        scrollViewElements.ForEach(Destroy);
        scrollViewElements.Clear();
    }

    /// <summary>
    /// Resets the scroll view coroutine.
    /// </summary>
    /// <returns>The scroll view coroutine.</returns>
    IEnumerator ResetScrollViewCoroutine()
    {
        // Waits one frame and then resets the scroll view position.
        yield return null;

        scrollView.ResetPosition();
    }
}
