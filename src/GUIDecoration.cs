/*
 * Opens a popup for one decoration, showing its name, icon, timer, experience and the chance of
 * each possible drop. Refillable decorations show a usage counter and swap the collect button for
 * a paid refill button once their cycles are used up. Plain decorations show a cycle counter and
 * always show collect. Initialize builds one table row per drop chance, plus an optional confetti
 * row. Close must destroy those rows, or they would pile up on the next opening. Update refreshes
 * the timer and button state about once a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIDecoration : GUIBase
{
    [SerializeField]
    private UIButton buttonCollect;

    [SerializeField]
    private UIButton buttonRefill;

    [SerializeField]
    private GUIItemCount decorationItemPercentagePrefab;

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UILabel labelExp;

    [SerializeField]
    private UILabel labelItemCount;

    [SerializeField]
    private UILabel labelName;

    [SerializeField]
    private UILabel labelRefillableUsage;

    [SerializeField]
    private UILabel labelRefillCost;

    [SerializeField]
    private UILabel labelTime;

    [SerializeField]
    private UISprite spriteIcon;

    [SerializeField]
    private UITable table;

    /// <summary>
    /// Holds every row instantiated by Initialize so that Close can destroy them.
    /// </summary>
    private readonly List<GUIItemCount> scrollViewElements = new List<GUIItemCount>();

    private float timer;

    /// <summary>
    /// May be null. OnClickCollect then sends a collect request directly instead of going through
    /// the building.
    /// </summary>
    private Building decorationBuilding;

    private DecorationManager.Decoration data { get; set; }

    public void Initialize(DecorationManager.Decoration decoration, DecorationManager.DecorationType decorationType, Building building)
    {
        this.Open();
        this.data = decoration;
        this.decorationBuilding = building;
        // The name and icon come from GameManager.SelectedBuilding, not from the building
        // argument, so a building must be selected before this runs.
        this.labelName.text = TranslationManager.GetTranslation(GameManager.SelectedBuilding.Data.Name);
        this.spriteIcon.spriteName = "Icon_b_" + GameManager.SelectedBuilding.Data.Type;
        this.labelTime.text = TimeAddon.ConvertSecondsToTimeString((int)decoration.Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
        this.labelExp.text = decorationType.Exp.ToString();
        DecorationManager.RefillableDecoration refillableDecoration = decoration as DecorationManager.RefillableDecoration;
        if (refillableDecoration != null)
        {
            this.labelItemCount.text = decorationType.Amount.ToString();
            this.labelDescription.text = TranslationManager.GetTranslation("popup_decoration_descRefillable");
            this.labelRefillableUsage.gameObject.SetActive(true);
            // Cycles is capped at CyclesMax for display. With 5 cycles and a maximum of 3, the
            // text shows "3/3".
            this.labelRefillableUsage.text = TranslationManager.GetTranslation("popup_decoration_refillCycles").Replace("{0}", ((refillableDecoration.Cycles > refillableDecoration.CyclesMax) ? refillableDecoration.CyclesMax : refillableDecoration.Cycles) + "/" + refillableDecoration.CyclesMax);
            // Collect is shown while cycles remain. At or above the maximum, only refill with its
            // money cost is offered.
            if (refillableDecoration.Cycles < refillableDecoration.CyclesMax)
            {
                this.buttonRefill.gameObject.SetActive(false);
                this.buttonCollect.gameObject.SetActive(true);
            }
            else
            {
                this.buttonRefill.gameObject.SetActive(true);
                this.buttonCollect.gameObject.SetActive(false);
                this.labelRefillCost.text = decorationType.RefillMoneyCost.ToString();
            }
        }
        else
        {
            // Uses the same cap: 4 cycles with a maximum of 3 reads "3/3".
            this.labelItemCount.text = ((decoration.Cycles <= decoration.CyclesMax) ? decoration.Cycles.ToString() : decoration.CyclesMax.ToString()) + "/" + decoration.CyclesMax.ToString();
            this.labelDescription.text = TranslationManager.GetTranslation("popup_decoration_desc");
            this.labelRefillableUsage.gameObject.SetActive(false);
            this.buttonRefill.gameObject.SetActive(false);
            this.buttonCollect.gameObject.SetActive(true);
        }
        foreach (DecorationManager.DropChance dropChance in decorationType.DropChances)
        {
            GUIItemCount row = UnityEngine.Object.Instantiate(this.decorationItemPercentagePrefab.gameObject).GetComponent<GUIItemCount>();
            // Rows are parented to the table and given unit scale so the table lays them out with
            // the others.
            row.transform.parent = this.table.transform;
            row.transform.localScale = UnityEngine.Vector3.one;
            row.Initialize("Icon_" + dropChance.ItemID, dropChance.Chance + "%", ProductionManager.GetItemName(dropChance.ItemID), string.Empty);
            this.scrollViewElements.Add(row);
        }
        if (decorationType.Confetti > 0)
        {
            GUIItemCount confettiRow = UnityEngine.Object.Instantiate(this.decorationItemPercentagePrefab.gameObject).GetComponent<GUIItemCount>();
            confettiRow.transform.parent = this.table.transform;
            confettiRow.transform.localScale = new UnityEngine.Vector3(0.9f, 0.9f, 0.9f);
            confettiRow.Initialize("icon_confetti", decorationType.Confetti.ToString(), "confetti", string.Empty);
            this.scrollViewElements.Add(confettiRow);
        }
        // Asks the table to lay out the new rows again.
        this.table.repositionNow = true;
        this.UpdateDisplay();
    }

    private void Update()
    {
        if (this.data != null)
        {
            this.timer += Time.deltaTime;
            // The timer is reset to zero rather than reduced by one, so a frame that overshoots
            // drops the extra time.
            if (this.timer >= 1f)
            {
                this.timer = 0f;
                this.UpdateDisplay();
            }
        }
    }

    private void UpdateDisplay()
    {
        this.labelTime.text = TimeAddon.ConvertSecondsToTimeString((int)this.data.Duration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
        DecorationManager.RefillableDecoration refillableDecoration = this.data as DecorationManager.RefillableDecoration;
        // Once all cycles are used, the countdown is replaced by a dashed placeholder even if
        // Duration is above zero.
        if (this.data.Cycles >= this.data.CyclesMax)
        {
            this.labelTime.text = "--:--:--";
        }
        if (refillableDecoration != null)
        {
            if (this.buttonCollect.gameObject.activeSelf)
            {
                // Refillable decorations only need the timer to have run out, because the collect
                // button is hidden once the cycles are exhausted.
                bool canCollect = this.data.Duration <= 0.0;
                if (this.buttonCollect.isEnabled != canCollect)
                {
                    this.buttonCollect.isEnabled = canCollect;
                    return;
                }
            }
        }
        else if (this.buttonCollect.gameObject.activeSelf)
        {
            // Plain decorations keep the collect button visible, so they also need remaining
            // cycles before it can be clicked.
            bool canCollect = this.data.Duration <= 0.0 && this.data.Cycles < this.data.CyclesMax;
            if (this.buttonCollect.isEnabled != canCollect)
            {
                this.buttonCollect.isEnabled = canCollect;
            }
        }
    }

    public override void Close()
    {
        this.scrollViewElements.ForEach(delegate(GUIItemCount obj)
        {
            UnityEngine.Object.Destroy(obj.gameObject);
        });
        // The list is cleared after destroying the rows so it does not keep references to
        // destroyed objects.
        this.scrollViewElements.Clear();
        base.Close();
    }

    public void OnClickRefill()
    {
        DecorationManager.RefillDecorationRequest(this.data);
        this.Close();
    }

    public void OnClickCollect()
    {
        if (this.decorationBuilding != null)
        {
            // If a building was supplied, collecting goes through the building's own click action.
            // Otherwise a collect request is sent for the data directly.
            this.decorationBuilding.ClickAction(true);
        }
        else
        {
            DecorationManager.CollectDecorationItemRequest(this.data);
        }
        this.Close();
    }
}
