/*
 * Lets the player choose how many of the event's items from storage to spend. The chosen amount is
 * kept between 0 and maxAmount by UpdateDisplay, which runs after every change from Initialize,
 * the plus and minus buttons or typed input. Awake hooks the text input to OnChangeInput; the
 * spend button sends the request with the current amount and closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIEventCollectSpend : GUIBase
{
    [SerializeField]
    private UILabel labelSpendAmount;

    [SerializeField]
    private UIButton buttonDecrease;

    [SerializeField]
    private UIButton buttonIncrease;

    [SerializeField]
    private UIInput inputSiloAmount;

    [SerializeField]
    private UIButton buttonSpend;


    [SerializeField]
    private UISprite spriteIconLeft;

    [SerializeField]
    private UISprite spriteIconRight;

    [SerializeField]
    private UILabel labelHeader;

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UILabel labelInSilo;

    [SerializeField]
    private UILabel labelSpent;

    private int amount;

    private int maxAmount;

    private EventManager.CollectEvent collectEvent;

    private void Awake()
    {
        // Replaces the input's change list with one delegate bound by method name, so the string
        // must keep matching OnChangeInput.
        List<EventDelegate> eventDelegates = new List<EventDelegate> { new EventDelegate(this, "OnChangeInput") };
        inputSiloAmount.onChange = eventDelegates;
    }

    public void Initialize(EventManager.CollectEvent collectEvent)
    {
        // If the event's item is not in ProductionManager.Items, nothing happens: the panel is not
        // opened and its state is unchanged.
        ProductionManager.Item item = ProductionManager.Items.Find(obj => obj.ID == collectEvent.ItemID);
        if (item != null)
        {
            // Opens only when inactive, so calling Initialize again while shown just refreshes the
            // contents.
            if (!gameObject.activeSelf)
            {
                Open();
            }

            this.collectEvent = collectEvent;

            spriteIconLeft.spriteName = "Icon_" + collectEvent.ItemID;
            spriteIconRight.spriteName = "Icon_" + collectEvent.ItemID;
            labelHeader.text = TranslationManager.GetTranslation(collectEvent.Name + "_spend_head");
            labelDescription.text = TranslationManager.GetTranslation(collectEvent.Name + "_spend_desc");
            labelInSilo.text = TranslationManager.GetTranslation(collectEvent.Name + "_spend_silo");
            labelSpent.text = TranslationManager.GetTranslation(collectEvent.Name + "_spend_spent");
            // Shows the total already collected for the event, not the amount being chosen.
            labelSpendAmount.text = collectEvent.AmountCollected.ToString();
            maxAmount = item.Amount;
            // One unit is held back when this is the last agriculture item, e.g. 5 in storage
            // allows at most 4.
            if (ProductionManager.IsLastAgricultureItem(item))
            {
                maxAmount--;
            }
            // Starts at 1 when anything can be spent, otherwise 0.
            amount = maxAmount <= 0 ? 0 : 1;

            UpdateDisplay();
        }
    }

    public void OnChangeInput()
    {
        int parsedAmount;
        // Empty or non-numeric input counts as 0; UpdateDisplay then clamps the value and writes
        // it back into the field.
        amount = int.TryParse(inputSiloAmount.value, out parsedAmount) ? parsedAmount : 0;
        UpdateDisplay();
    }

    public void IncreaseValue()
    {
        amount++;
        UpdateDisplay();
    }

    public void DecreaseValue()
    {
        amount--;
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
        // Clamps to the range, e.g. with maxAmount 4 a typed 9 becomes 4 and -2 becomes 0.
        if (amount < 0)
        {
            amount = 0;
        }
        if (amount > maxAmount)
        {
            amount = maxAmount;
        }

        inputSiloAmount.value = amount.ToString();

        // Spending needs at least one item; decrease is disabled at 1, so the buttons alone never
        // reach 0, while typing can.
        buttonSpend.isEnabled = amount > 0;
        buttonDecrease.isEnabled = amount > 1;
        buttonIncrease.isEnabled = amount < maxAmount;
    }

    public void OnClickSpend()
    {
        EventManager.SpendCollectEventItemsRequest(collectEvent, amount);
        Close();
    }
}
