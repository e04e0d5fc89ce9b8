/*
 * Draws one customer slot in one of three states: empty (no customer), cooling down (Duration
 * above zero) or active (an order that can be served). Initialize chooses the state and, for an
 * active order, totals the needed item across the main stock and the booth inventories. It then
 * records in HasEnoughItems whether the order can be filled, which the parent screen reads. Update
 * runs a countdown while the slot is cooling down and re-runs Initialize once Duration reaches
 * zero. The click handlers hand this slot or its Data to other windows.
 */
using UnityEngine;

public class GUICustomerElement : MonoBehaviour
{
    [SerializeField]
    private UIButton buttonDisplayActiveSlot;

    [SerializeField]
    private UIButton buttonDisplayInactiveSlot;

    [SerializeField]
    private UIButton buttonDisplayEmptySlot;

    [SerializeField]
    private GUIItemCost displayItemCost;

    [SerializeField]
    private GUIJumpToBuilding jumpToBuildingLinker;

    [SerializeField]
    private UILabel labelMoneyReward;

    [SerializeField]
    private UILabel labelSkipCustomerCost;

    [SerializeField]
    private UILabel labelCustomerTime;

    [SerializeField]
    private UILabel labelBuyNewSlotCost;

    [SerializeField]
    private UISprite spriteShadow;

    /// <summary>
    /// Null means the slot is empty. GUICustomer passes this to the deliver and dismiss actions.
    /// </summary>
    public TradingManager.Customer Data { get; private set; }

    /// <summary>
    /// Only set on the active branch of Initialize. The parent screen reads it to enable its
    /// deliver button.
    /// </summary>
    public bool HasEnoughItems { get; private set; }

    public void Initialize(TradingManager.Customer customer)
    {
        this.Data = customer;
        if (this.Data != null)
        {
            if (this.Data.Duration <= 0f)
            {
                this.buttonDisplayActiveSlot.gameObject.SetActive(true);
                this.buttonDisplayInactiveSlot.gameObject.SetActive(false);
                this.buttonDisplayEmptySlot.gameObject.SetActive(false);
                // Only the first requested item is checked and displayed.
                ProductionManager.Item itemNeeded = customer.Items[0];
                int num = ProductionManager.Items.Find((ProductionManager.Item obj) => obj.ID == itemNeeded.ID).Amount;
                // Booth inventories are only counted when the main stock holds none of the item.
                // If the main stock has any, booths are ignored.
                if (num == 0)
                {
                    foreach (ProductionManager.Booth booth in ProductionManager.BoothSetup.Values)
                    {
                        if (booth != null && booth.Inventory != null && booth.Inventory.Find((ProductionManager.Item obj) => obj.ID == itemNeeded.ID) != null)
                        {
                            num += booth.Inventory.Find((ProductionManager.Item obj) => obj.ID == itemNeeded.ID).Amount;
                        }
                    }
                }
                this.HasEnoughItems = this.displayItemCost.Initialize("Icon_" + itemNeeded.ID, num, itemNeeded.Amount, string.Empty);
                // If the check passes and IsLastAgricultureItem returns true for this item and
                // amount, the check is redone with one fewer unit. For example, needing 3 and
                // holding 3 is rechecked as 2 against 3.
                if (this.HasEnoughItems && ProductionManager.IsLastAgricultureItem(itemNeeded.ID, itemNeeded.Amount))
                {
                    this.HasEnoughItems = this.displayItemCost.Initialize("Icon_" + itemNeeded.ID, num - 1, itemNeeded.Amount, string.Empty);
                }
                this.jumpToBuildingLinker.Initialize(itemNeeded);
                // The jump-to-building link stays unclickable until SetAsSelected enables it.
                this.jumpToBuildingLinker.GetComponent<Collider>().enabled = false;
                this.labelMoneyReward.text = this.Data.Money.ToString();
                return;
            }
            this.buttonDisplayActiveSlot.gameObject.SetActive(false);
            this.buttonDisplayInactiveSlot.gameObject.SetActive(true);
            this.buttonDisplayEmptySlot.gameObject.SetActive(false);
            this.labelSkipCustomerCost.text = this.Data.SkipCost.ToString();
            return;
        }
        else
        {
            this.buttonDisplayActiveSlot.gameObject.SetActive(false);
            this.buttonDisplayInactiveSlot.gameObject.SetActive(false);
            this.buttonDisplayEmptySlot.gameObject.SetActive(true);
            this.labelBuyNewSlotCost.text = TradingManager.SlotCost.ToString();
        }
    }

    public void SetAsSelected(bool selected)
    {
        // While selected, the button is disabled, tilted 5 degrees, scaled to 1.1 and given a
        // shadow, and the building link is enabled. Deselecting undoes each of these.
        this.buttonDisplayActiveSlot.isEnabled = !selected;
        this.buttonDisplayActiveSlot.transform.localEulerAngles = selected ? new Vector3(0f, 0f, 5f) : Vector3.zero;
        this.buttonDisplayActiveSlot.transform.localScale = selected ? new Vector3(1.1f, 1.1f, 1.1f) : Vector3.one;
        this.spriteShadow.gameObject.SetActive(selected);
        this.jumpToBuildingLinker.GetComponent<Collider>().enabled = selected;
    }

    public void OnClickActiveSlot()
    {
        ((GUICustomer)GameManager.GetGUIElement(typeof(GUICustomer))).SelectActiveCustomerElement(this);
    }

    public void OnClickInactiveSlot()
    {
        ((GUISkipCustomerCooldown)GameManager.GetGUIElement(typeof(GUISkipCustomerCooldown))).Initialize(this.Data);
    }

    public void OnClickEmptySlot()
    {
        ((GUIAddQuestSlot)GameManager.GetGUIElement(typeof(GUIAddQuestSlot))).Initialize();
    }

    private void Update()
    {
        if (this.Data != null)
        {
            if (this.Data.Duration > 0f)
            {
                string translation = TranslationManager.GetTranslation("trading_nextCustomer");
                // CeilToInt rounds the countdown up, so 4.2 seconds left is shown as 5 and a value
                // above zero never shows as 0.
                this.labelCustomerTime.text = translation + "\n\n" + TimeAddon.ConvertSecondsToTimeString(Mathf.CeilToInt(this.Data.Duration), TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
                return;
            }
            // This switches the slot to the active display once the cooldown ends, but only if it
            // was showing the inactive state, so active slots are not rebuilt every frame.
            if (this.buttonDisplayInactiveSlot.gameObject.activeSelf && this.Data.Duration <= 0f)
            {
                this.Initialize(this.Data);
            }
        }
    }
}
