/*
 * Drives the dolphin-show delivery panel: for two required items it shows how many are already
 * delivered, how many the player has in stock and how many are queued to hand over, and lets the
 * player change the queue by holding plus/minus buttons or dragging a tooltip along each bar.
 * Initialize opens the panel, reads stock, subscribes input and drag handlers and draws the bars,
 * while Close undoes its HUD and input changes. The queued counts are state shared by
 * FixedUpdate's hold-to-repeat logic and the drag handlers, and each change is followed by
 * ComputeFillBars to redraw labels, bar widths and button states. The OK button either starts the
 * show or passes the queued counts to DolphinShowManager.DeliverItems.
 */
using System;
using System.Linq;
using UnityEngine;
using Circus;
using Circus.Popups;

public class GUIDolphinShow : GUIBase
{
    /// <summary>
    /// Hold flags set by OnTouchBegin for whichever plus or minus button is under the pointer;
    /// FixedUpdate steps the matching queued amount while one is set, and OnTouchRelease clears all
    /// four.
    /// </summary>
    private bool addItemA;
    private bool addItemB;
    /// <summary>
    /// Seconds between repeated steps while a button is held; it starts at 1, shrinks in
    /// FixedUpdate during a hold and is set back to 1 on release.
    /// </summary>
    private float addItemInterval = 1f;
    /// <summary>
    /// Time.time at which the next repeated step may happen; it is 0 after a release, so the first
    /// step of a new hold fires on the next FixedUpdate.
    /// </summary>
    private float addItemTimer;
    [SerializeField]
    private UIButton barA_ButtonMinus;
    [SerializeField]
    private UIButton barA_ButtonPlus;
    [SerializeField]
    private UISprite barA_FillA;
    [SerializeField]
    private UISprite barA_FillB;
    [SerializeField]
    private UISprite barA_FillC;
    [SerializeField]
    private UIButton barB_ButtonMinus;
    [SerializeField]
    private UIButton barB_ButtonPlus;
    [SerializeField]
    private UISprite barB_FillA;
    [SerializeField]
    private UISprite barB_FillB;
    [SerializeField]
    private UISprite barB_FillC;
    [SerializeField]
    private UIButton buttonDeliver;
    [SerializeField]
    private UIButton buttonExtendTime;
    [SerializeField]
    private UIButton buttonPremiumA;
    [SerializeField]
    private UIButton buttonPremiumB;
    /// <summary>
    /// Queued amounts are what the player has chosen to hand over now, on top of what the manager
    /// already counts as delivered; the InStock values are the usable stock read in Initialize.
    /// </summary>
    private int itemA_AddedAmount;
    private int itemA_InStock;
    private int itemB_AddedAmount;
    private int itemB_InStock;
    [SerializeField]
    private UILabel labelBarA;
    [SerializeField]
    private UILabel labelBarB;
    [SerializeField]
    private UILabel labelButtonOK;
    [SerializeField]
    private UILabel labelShowDescription;
    [SerializeField]
    private UILabel labelTimeLeft;
    [SerializeField]
    private UILabel labelTooltipA;
    [SerializeField]
    private UILabel labelTooltipB;
    [SerializeField]
    private Circus.Popups.GUIItemElement rewardElement;
    [SerializeField]
    private UISprite spriteItemA;
    [SerializeField]
    private UISprite spriteItemB;
    private bool subItemA;
    private bool subItemB;
    [SerializeField]
    private UnityEngine.GameObject tooltipA;
    /// <summary>
    /// Read in Initialize and used by OnToolTipAPress to restore the tooltip's anchor offsets when
    /// a drag ends.
    /// </summary>
    private UIRect toolTipAAnchors;
    private bool toolTipADragged;
    [SerializeField]
    private UnityEngine.Transform toolTipALimitLeft;
    [SerializeField]
    private UnityEngine.Transform toolTipALimitRight;
    [SerializeField]
    private UnityEngine.GameObject tooltipB;
    private UIRect toolTipBAnchors;
    [SerializeField]
    private UnityEngine.Transform toolTipBLimitLeft;
    [SerializeField]
    private UnityEngine.Transform toolTipBLimitRight;

    /// <summary>
    /// Reopens the action bar, shows the HUDs and removes the input handlers, so touches no longer
    /// reach this panel once it is closed.
    /// </summary>
    public override void Close()
    {
        base.Close();
        GameManager.GetGUIElement(typeof(GUIActionBar)).Open();
        GameManager.ShowHUDs();
        InputManager.Press -= new InputManager.ClickAction(this.OnTouchBegin);
        InputManager.Release -= new InputManager.ClickAction(this.OnTouchRelease);
    }

    /// <summary>
    /// Must run each time the panel is shown: it resets the queued amounts, rereads stock and
    /// rebuilds both bars from the manager's current state.
    /// </summary>
    public void Initialize()
    {
        // While the show is locked or already playing the panel is not opened at all.
        if (!DolphinShowManager.Instance.Unlocked || DolphinShowManager.Instance.ShowIsPlaying)
        {
            return;
        }
        this.Open();
        GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
        GameManager.HideHUDs(false, true, true);
        // Removing each handler before adding it keeps a single subscription even when Initialize
        // runs again without Close in between.
        InputManager.Press -= new InputManager.ClickAction(this.OnTouchBegin);
        InputManager.Press += new InputManager.ClickAction(this.OnTouchBegin);
        InputManager.Release -= new InputManager.ClickAction(this.OnTouchRelease);
        InputManager.Release += new InputManager.ClickAction(this.OnTouchRelease);
        this.itemA_InStock = ProductionManager.GetItemAmount(DolphinShowManager.Instance.ItemNeededA.ID);
        // For items in the "crop" category one unit is held back from usable stock, so stock 5
        // offers at most 4; stock 0 becomes -1, which leaves the plus button disabled and the
        // queue range at 0/0.
        if (ProductionManager.GetItem(DolphinShowManager.Instance.ItemNeededA.ID).Category == "crop")
        {
            this.itemA_InStock--;
        }
        this.itemB_InStock = ProductionManager.GetItemAmount(DolphinShowManager.Instance.ItemNeededB.ID);
        if (ProductionManager.GetItem(DolphinShowManager.Instance.ItemNeededB.ID).Category == "crop")
        {
            this.itemB_InStock--;
        }
        // Cached for the press handlers, which restore the tooltip anchors from these after a
        // drag.
        this.toolTipAAnchors = this.tooltipA.GetComponent<UIWidget>();
        this.toolTipBAnchors = this.tooltipB.GetComponent<UIWidget>();
        // The same remove-then-add pattern applies to the tooltip drag and press events.
        this.tooltipA.GetComponent<UIDragObject>().OnDragEvent -= new UIDragObject.DragAction(this.OnToolTipADrag);
        this.tooltipA.GetComponent<UIDragObject>().OnDragEvent += new UIDragObject.DragAction(this.OnToolTipADrag);
        this.tooltipA.GetComponent<UIDragObject>().OnPressEvent -= new UIDragObject.PressAction(this.OnToolTipAPress);
        this.tooltipA.GetComponent<UIDragObject>().OnPressEvent += new UIDragObject.PressAction(this.OnToolTipAPress);
        this.tooltipB.GetComponent<UIDragObject>().OnDragEvent -= new UIDragObject.DragAction(this.OnToolTipBDrag);
        this.tooltipB.GetComponent<UIDragObject>().OnDragEvent += new UIDragObject.DragAction(this.OnToolTipBDrag);
        this.tooltipB.GetComponent<UIDragObject>().OnPressEvent -= new UIDragObject.PressAction(this.OnToolTipBPress);
        this.tooltipB.GetComponent<UIDragObject>().OnPressEvent += new UIDragObject.PressAction(this.OnToolTipBPress);
        // Queues start empty on every open, and OnTouchRelease clears any held-button state left
        // over.
        this.itemA_AddedAmount = (this.itemB_AddedAmount = 0);
        this.OnTouchRelease(UnityEngine.Vector3.zero);
        this.spriteItemA.spriteName = ("Icon_" + DolphinShowManager.Instance.ItemNeededA.ID);
        this.spriteItemB.spriteName = ("Icon_" + DolphinShowManager.Instance.ItemNeededB.ID);
        // The reward shows money with the coin icon when Money is above zero, otherwise the points
        // value with the level icon.
        this.rewardElement.SprItemIcon.spriteName = ((DolphinShowManager.Instance.CurrentShow.ShowReward.Money <= 0) ? "Level" : "upcoin");
        this.rewardElement.LblAmount.text = ((DolphinShowManager.Instance.CurrentShow.ShowReward.Money <= 0) ? DolphinShowManager.Instance.CurrentShow.ShowReward.Points.ToString() : DolphinShowManager.Instance.CurrentShow.ShowReward.Money.ToString());
        // When the show is ready to start, the stepping controls, tooltips and stock/queue fills
        // are hidden and OK becomes a start button; otherwise each control is shown only for an
        // item whose ID is above zero.
        if (DolphinShowManager.Instance.ReadyForStart)
        {
            this.labelShowDescription.text = TranslationManager.GetTranslation("popup_dolphinShowStartDesc");
            this.labelButtonOK.text = TranslationManager.GetTranslation("btn_start");
            this.buttonDeliver.isEnabled = true;
            this.barA_ButtonPlus.gameObject.SetActive(false);
            this.barA_ButtonMinus.gameObject.SetActive(false);
            this.barB_ButtonPlus.gameObject.SetActive(false);
            this.barB_ButtonMinus.gameObject.SetActive(false);
            this.buttonPremiumA.gameObject.SetActive(false);
            this.buttonPremiumB.gameObject.SetActive(false);
            this.tooltipA.SetActive(false);
            this.tooltipB.SetActive(false);
            this.barA_FillA.gameObject.SetActive(false);
            this.barA_FillB.gameObject.SetActive(false);
            this.barB_FillA.gameObject.SetActive(false);
            this.barB_FillB.gameObject.SetActive(false);
        }
        else
        {
            this.labelShowDescription.text = TranslationManager.GetTranslation("popup_dolphinShowDesc");
            this.labelButtonOK.text = TranslationManager.GetTranslation("btn_deliver");
            this.barA_ButtonPlus.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededA.ID > 0));
            this.barA_ButtonMinus.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededA.ID > 0));
            this.barB_ButtonPlus.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededB.ID > 0));
            this.barB_ButtonMinus.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededB.ID > 0));
            this.buttonPremiumA.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededA.ID > 0));
            this.buttonPremiumB.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededB.ID > 0));
            this.tooltipA.SetActive((DolphinShowManager.Instance.ItemNeededA.ID > 0));
            this.tooltipB.SetActive((DolphinShowManager.Instance.ItemNeededB.ID > 0));
            this.barA_FillA.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededA.ID > 0));
            this.barA_FillB.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededA.ID > 0));
            this.barB_FillA.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededB.ID > 0));
            this.barB_FillB.gameObject.SetActive((DolphinShowManager.Instance.ItemNeededB.ID > 0));
        }
        // The delivered fill of each bar replays its color tween from the start on every open.
        this.barA_FillC.GetComponent<TweenColor>().enabled = true;
        this.barA_FillC.GetComponent<TweenColor>().ResetToBeginning();
        this.barA_FillC.GetComponent<TweenColor>().PlayForward();
        this.barB_FillC.GetComponent<TweenColor>().enabled = true;
        this.barB_FillC.GetComponent<TweenColor>().ResetToBeginning();
        this.barB_FillC.GetComponent<TweenColor>().PlayForward();
        // ComputeFillBars runs last because it hides the controls of an item that is already fully
        // delivered, overriding the visibility set above.
        this.ComputeFillBars();
    }

    public void OnClickExtendTime()
    {
        this.Close();
        DolphinShowManager.Instance.ClickExtendTime();
    }

    /// <summary>
    /// Closes first, then either starts the show or delivers the queued amounts; the input handlers
    /// are removed after the manager call.
    /// </summary>
    public void OnClickOK()
    {
        this.Close();
        if (DolphinShowManager.Instance.ReadyForStart)
        {
            DolphinShowManager.Instance.StartShow();
        }
        else
        {
            DolphinShowManager.Instance.DeliverItems(this.itemA_AddedAmount, this.itemB_AddedAmount);
        }
        InputManager.Press -= new InputManager.ClickAction(this.OnTouchBegin);
        InputManager.Release -= new InputManager.ClickAction(this.OnTouchRelease);
    }

    /// <summary>
    /// Premium buttons close the panel and ask the manager to fill the whole requirement for that
    /// item.
    /// </summary>
    public void OnClickPremiumA()
    {
        this.Close();
        DolphinShowManager.Instance.FillItemCompletly(DolphinShowManager.Instance.ItemNeededA);
    }

    public void OnClickPremiumB()
    {
        this.Close();
        DolphinShowManager.Instance.FillItemCompletly(DolphinShowManager.Instance.ItemNeededB);
    }

    /// <summary>
    /// Redraws both bars from the delivered count, usable stock and queued amount. Each bar has
    /// three fills sized by right-anchor offsets on a 264-unit track: FillC for delivered, FillA
    /// for stock that could still be delivered, and FillB for the queued part of FillA. Example:
    /// Amount 10, delivered 4, stock 3 and queued 2 give FillC 107, FillA (264 - 107) * 0.5 = 78,
    /// FillB 78 * 2/3 = 52 and the tooltip "+2/3".
    /// </summary>
    private void ComputeFillBars()
    {
        // Labels count queued items as if already delivered, so 4 delivered plus 2 queued of 10
        // reads 6/10.
        this.labelBarA.text = string.Concat(new object[]
        {
            DolphinShowManager.Instance.ItemNeededADeliverCount + this.itemA_AddedAmount,
            "/",
            DolphinShowManager.Instance.ItemNeededA.Amount
        });
        this.labelBarB.text = string.Concat(new object[]
        {
            DolphinShowManager.Instance.ItemNeededBDeliverCount + this.itemB_AddedAmount,
            "/",
            DolphinShowManager.Instance.ItemNeededB.Amount
        });
        // A fully delivered item gets a full delivered fill and loses its stock and queue fills,
        // stepping buttons, premium button and tooltip.
        if (DolphinShowManager.Instance.ItemNeededADeliverCount >= DolphinShowManager.Instance.ItemNeededA.Amount)
        {
            this.barA_FillC.rightAnchor.absolute = 266;
            this.barA_FillB.gameObject.SetActive(false);
            this.barA_FillA.gameObject.SetActive(false);
            this.barA_ButtonPlus.gameObject.SetActive(false);
            this.barA_ButtonMinus.gameObject.SetActive(false);
            this.buttonPremiumA.gameObject.SetActive(false);
            this.tooltipA.SetActive(false);
        }
        else
        {
            // The delivered share maps onto offsets 2 to 266, e.g. 0.4 gives (int)(2 + 105.6) =
            // 107.
            float deliveredShareA = (float)DolphinShowManager.Instance.ItemNeededADeliverCount / (float)DolphinShowManager.Instance.ItemNeededA.Amount;
            this.barA_FillC.rightAnchor.absolute = (int)(2f + 264f * deliveredShareA);
            // Stock fill is usable stock relative to what is still missing, capped at 1, and spans
            // only the width left after the delivered fill.
            float stockFillA = (float)this.itemA_InStock / (float)(DolphinShowManager.Instance.ItemNeededA.Amount - DolphinShowManager.Instance.ItemNeededADeliverCount);
            stockFillA = ((stockFillA <= 1f) ? stockFillA : 1f);
            this.barA_FillA.leftAnchor.absolute = -1;
            this.barA_FillA.rightAnchor.absolute = (int)((float)(264 - this.barA_FillC.rightAnchor.absolute) * stockFillA);
            // The most that can be queued is the smaller of remaining need and usable stock; with
            // 6 remaining and stock 3 it is 3.
            int maxQueueA = (DolphinShowManager.Instance.ItemNeededA.Amount - DolphinShowManager.Instance.ItemNeededADeliverCount >= this.itemA_InStock) ? this.itemA_InStock : (DolphinShowManager.Instance.ItemNeededA.Amount - DolphinShowManager.Instance.ItemNeededADeliverCount);
            if (maxQueueA > 0)
            {
                // Queued fill is a share of the stock fill's width, so FillB never reaches past
                // FillA.
                float queuedFillA = (float)this.itemA_AddedAmount / (float)maxQueueA;
                queuedFillA = ((queuedFillA <= 1f) ? queuedFillA : 1f);
                this.barA_FillB.leftAnchor.absolute = -1;
                this.barA_FillB.rightAnchor.absolute = (int)((float)this.barA_FillA.rightAnchor.absolute * queuedFillA);
                this.labelTooltipA.text = string.Concat(new object[]
                {
                    "+",
                    this.itemA_AddedAmount,
                    "/",
                    maxQueueA,
                    " ",
                    TranslationManager.GetTranslation("popup_dolphinShowInStock")
                });
            }
            else
            {
                // With nothing queueable both fills collapse to -1 and the tooltip reads 0/0.
                this.barA_FillA.leftAnchor.absolute = -1;
                this.barA_FillA.rightAnchor.absolute = -1;
                this.barA_FillB.leftAnchor.absolute = -1;
                this.barA_FillB.rightAnchor.absolute = -1;
                this.labelTooltipA.text = "+ 0/0 " + TranslationManager.GetTranslation("popup_dolphinShowInStock");
            }
        }
        // Bar B follows the same rules with item B's values.
        if (DolphinShowManager.Instance.ItemNeededBDeliverCount >= DolphinShowManager.Instance.ItemNeededB.Amount)
        {
            this.barB_FillC.rightAnchor.absolute = 266;
            this.barB_FillB.gameObject.SetActive(false);
            this.barB_FillA.gameObject.SetActive(false);
            this.barB_ButtonPlus.gameObject.SetActive(false);
            this.barB_ButtonMinus.gameObject.SetActive(false);
            this.buttonPremiumB.gameObject.SetActive(false);
            this.tooltipB.SetActive(false);
        }
        else
        {
            float deliveredShareB = (float)DolphinShowManager.Instance.ItemNeededBDeliverCount / (float)DolphinShowManager.Instance.ItemNeededB.Amount;
            this.barB_FillC.rightAnchor.absolute = (int)(2f + 264f * deliveredShareB);
            float stockFillB = (float)this.itemB_InStock / (float)(DolphinShowManager.Instance.ItemNeededB.Amount - DolphinShowManager.Instance.ItemNeededBDeliverCount);
            stockFillB = ((stockFillB <= 1f) ? stockFillB : 1f);
            this.barB_FillA.leftAnchor.absolute = -1;
            this.barB_FillA.rightAnchor.absolute = (int)((float)(264 - this.barB_FillC.rightAnchor.absolute) * stockFillB);
            int maxQueueB = (DolphinShowManager.Instance.ItemNeededB.Amount - DolphinShowManager.Instance.ItemNeededBDeliverCount >= this.itemB_InStock) ? this.itemB_InStock : (DolphinShowManager.Instance.ItemNeededB.Amount - DolphinShowManager.Instance.ItemNeededBDeliverCount);
            if (maxQueueB > 0)
            {
                float queuedFillB = (float)this.itemB_AddedAmount / (float)maxQueueB;
                queuedFillB = ((queuedFillB <= 1f) ? queuedFillB : 1f);
                this.barB_FillB.leftAnchor.absolute = -1;
                this.barB_FillB.rightAnchor.absolute = (int)((float)this.barB_FillA.rightAnchor.absolute * queuedFillB);
                this.labelTooltipB.text = string.Concat(new object[]
                {
                    "+",
                    this.itemB_AddedAmount,
                    "/",
                    maxQueueB,
                    " ",
                    TranslationManager.GetTranslation("popup_dolphinShowInStock")
                });
            }
            else
            {
                this.barB_FillA.leftAnchor.absolute = -1;
                this.barB_FillA.rightAnchor.absolute = -1;
                this.barB_FillB.leftAnchor.absolute = -1;
                this.barB_FillB.rightAnchor.absolute = -1;
                this.labelTooltipB.text = "+ 0/0 " + TranslationManager.GetTranslation("popup_dolphinShowInStock");
            }
        }
        // Minus is enabled while something is queued; plus only while the queue is below usable
        // stock and delivered plus queued is below the required amount.
        this.barA_ButtonMinus.isEnabled = (this.itemA_AddedAmount > 0);
        this.barB_ButtonMinus.isEnabled = (this.itemB_AddedAmount > 0);
        if ((this.itemA_AddedAmount < this.itemA_InStock) && ((this.itemA_AddedAmount + DolphinShowManager.Instance.ItemNeededADeliverCount) < DolphinShowManager.Instance.ItemNeededA.Amount))
        {
            this.barA_ButtonPlus.isEnabled = true;
        }
        else
        {
            this.barA_ButtonPlus.isEnabled = false;
        }
        if ((this.itemB_AddedAmount < this.itemB_InStock) && ((this.itemB_AddedAmount + DolphinShowManager.Instance.ItemNeededBDeliverCount) < DolphinShowManager.Instance.ItemNeededB.Amount))
        {
            this.barB_ButtonPlus.isEnabled = true;
        }
        else
        {
            this.barB_ButtonPlus.isEnabled = false;
        }
        // Deliver can be pressed when anything is queued, or whenever the show is ready to start.
        this.buttonDeliver.isEnabled = (this.itemA_AddedAmount > 0 || this.itemB_AddedAmount > 0 || DolphinShowManager.Instance.ReadyForStart);
    }

    /// <summary>
    /// Runs the hold-to-repeat stepping and refreshes the timer area; it does nothing until the
    /// panel is active and the manager, its items, the current show and the timer widgets all
    /// exist.
    /// </summary>
    private void FixedUpdate()
    {
        if (!base.gameObject.activeSelf || DolphinShowManager.Instance == null || DolphinShowManager.Instance.ItemNeededA == null || DolphinShowManager.Instance.ItemNeededB == null || DolphinShowManager.Instance.CurrentShow == null || this.buttonExtendTime == null || this.labelTimeLeft == null)
        {
            return;
        }
        // At most one branch runs per step, in the order add A, subtract A, add B, subtract B, and
        // all share one timer. Each step changes the queue by one and schedules the next after
        // addItemInterval; reaching a limit ends the hold through OnTouchRelease.
        if (this.addItemA && this.addItemTimer <= Time.time)
        {
            if (this.itemA_AddedAmount < this.itemA_InStock && this.itemA_AddedAmount + DolphinShowManager.Instance.ItemNeededADeliverCount < DolphinShowManager.Instance.ItemNeededA.Amount)
            {
                this.itemA_AddedAmount++;
                this.addItemTimer = Time.time + this.addItemInterval;
                this.ComputeFillBars();
            }
            else
            {
                this.OnTouchRelease(UnityEngine.Vector3.zero);
            }
        }
        else if (this.subItemA && this.addItemTimer <= Time.time)
        {
            if (this.itemA_AddedAmount > 0)
            {
                this.itemA_AddedAmount--;
                this.addItemTimer = Time.time + this.addItemInterval;
                this.ComputeFillBars();
            }
            else
            {
                this.OnTouchRelease(UnityEngine.Vector3.zero);
            }
        }
        else if (this.addItemB && this.addItemTimer <= Time.time && this.itemB_AddedAmount + DolphinShowManager.Instance.ItemNeededBDeliverCount < DolphinShowManager.Instance.ItemNeededB.Amount)
        {
            if (this.itemB_AddedAmount < this.itemB_InStock)
            {
                this.itemB_AddedAmount++;
                this.addItemTimer = Time.time + this.addItemInterval;
                this.ComputeFillBars();
            }
            else
            {
                this.OnTouchRelease(UnityEngine.Vector3.zero);
            }
        }
        else if (this.subItemB && this.addItemTimer <= Time.time)
        {
            if (this.itemB_AddedAmount > 0)
            {
                this.itemB_AddedAmount--;
                this.addItemTimer = Time.time + this.addItemInterval;
                this.ComputeFillBars();
            }
            else
            {
                this.OnTouchRelease(UnityEngine.Vector3.zero);
            }
        }
        // While a button is held the interval shrinks by 0.4 seconds per second of fixed time,
        // floored at 0: it reaches 0 after 2.5 seconds of holding, after which a step can happen
        // on every FixedUpdate.
        if (this.addItemA || this.addItemB || this.subItemA || this.subItemB)
        {
            this.addItemInterval -= Time.fixedDeltaTime * 0.4f;
            this.addItemInterval = ((this.addItemInterval < 0f) ? 0f : this.addItemInterval);
        }
        // A show ready to start hides the extend-time button; otherwise the remaining timeout,
        // clamped at 0 and floored to whole seconds, is shown as hours, minutes and seconds.
        if (DolphinShowManager.Instance.ReadyForStart)
        {
            this.buttonExtendTime.gameObject.SetActive(false);
            this.labelTimeLeft.text = TranslationManager.GetTranslation("popup_dolphinShowReady");
        }
        else
        {
            this.buttonExtendTime.gameObject.SetActive(true);
            this.labelTimeLeft.text = TimeAddon.ConvertSecondsToTimeString((int)Math.Floor(DolphinShowManager.Instance.CurrentShow.ShowStatus.Timeout > 0.0 ? DolphinShowManager.Instance.CurrentShow.ShowStatus.Timeout : 0.0), TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
        }
    }

    /// <summary>
    /// Turns the tooltip's horizontal position into a queued amount. The tooltip is first clamped
    /// between the two limit transforms, then its share of the track measured from the left limit
    /// is scaled by the most that can be queued and rounded up. Example: halfway along with a
    /// maximum of 3 gives CeilToInt(1.5) = 2, and any position right of the left limit queues at
    /// least 1.
    /// </summary>
    private void OnToolTipADrag()
    {
        // With no usable stock the handler leaves both the queue and the tooltip position
        // untouched.
        if (this.itemA_InStock <= 0)
        {
            return;
        }
        if (this.tooltipA.transform.position.x < this.toolTipALimitLeft.position.x)
        {
            this.tooltipA.transform.position = new UnityEngine.Vector3(this.toolTipALimitLeft.position.x, this.tooltipA.transform.position.y, this.tooltipA.transform.position.z);
        }
        if (this.tooltipA.transform.position.x > this.toolTipALimitRight.position.x)
        {
            this.tooltipA.transform.position = new UnityEngine.Vector3(this.toolTipALimitRight.position.x, this.tooltipA.transform.position.y, this.tooltipA.transform.position.z);
        }
        float trackWidth = this.toolTipALimitRight.position.x - this.toolTipALimitLeft.position.x;
        float distanceFromRight = this.toolTipALimitRight.position.x - this.tooltipA.transform.position.x;
        float dragShare = 1f - distanceFromRight / trackWidth;
        dragShare = ((dragShare <= 1f) ? dragShare : 1f);
        float maxQueue = (float)((DolphinShowManager.Instance.ItemNeededA.Amount - DolphinShowManager.Instance.ItemNeededADeliverCount >= this.itemA_InStock) ? this.itemA_InStock : (DolphinShowManager.Instance.ItemNeededA.Amount - DolphinShowManager.Instance.ItemNeededADeliverCount));
        this.itemA_AddedAmount = Mathf.CeilToInt(maxQueue * dragShare);
        this.ComputeFillBars();
    }

    /// <summary>
    /// While pressed, the tooltip's anchors are detached so the drag can move it freely; on release
    /// they are reattached to barA_FillB with offsets read from toolTipAAnchors, placing the
    /// tooltip relative to the queued fill again.
    /// </summary>
    private void OnToolTipAPress(bool pressed)
    {
        if (this.itemA_InStock <= 0)
        {
            return;
        }
        this.toolTipADragged = pressed;
        if (this.toolTipADragged)
        {
            this.tooltipA.GetComponent<UISprite>().leftAnchor.target = null;
            this.tooltipA.GetComponent<UISprite>().rightAnchor.target = null;
            this.tooltipA.GetComponent<UISprite>().topAnchor.target = null;
            this.tooltipA.GetComponent<UISprite>().bottomAnchor.target = null;
        }
        else
        {
            this.tooltipA.GetComponent<UISprite>().leftAnchor.target = this.barA_FillB.transform;
            this.tooltipA.GetComponent<UISprite>().leftAnchor.absolute = this.toolTipAAnchors.leftAnchor.absolute;
            this.tooltipA.GetComponent<UISprite>().rightAnchor.target = this.barA_FillB.transform;
            this.tooltipA.GetComponent<UISprite>().rightAnchor.absolute = this.toolTipAAnchors.rightAnchor.absolute;
            this.tooltipA.GetComponent<UISprite>().topAnchor.target = this.barA_FillB.transform;
            this.tooltipA.GetComponent<UISprite>().topAnchor.absolute = this.toolTipAAnchors.topAnchor.absolute;
            this.tooltipA.GetComponent<UISprite>().bottomAnchor.target = this.barA_FillB.transform;
            this.tooltipA.GetComponent<UISprite>().bottomAnchor.absolute = this.toolTipAAnchors.bottomAnchor.absolute;
        }
    }

    /// <summary>
    /// Same mapping as OnToolTipADrag, using item B's limits, stock and requirement.
    /// </summary>
    private void OnToolTipBDrag()
    {
        if (this.itemB_InStock <= 0)
        {
            return;
        }
        if (this.tooltipB.transform.position.x < this.toolTipBLimitLeft.position.x)
        {
            this.tooltipB.transform.position = new UnityEngine.Vector3(this.toolTipBLimitLeft.position.x, this.tooltipB.transform.position.y, this.tooltipB.transform.position.z);
        }
        if (this.tooltipB.transform.position.x > this.toolTipBLimitRight.position.x)
        {
            this.tooltipB.transform.position = new UnityEngine.Vector3(this.toolTipBLimitRight.position.x, this.tooltipB.transform.position.y, this.tooltipB.transform.position.z);
        }
        float trackWidth = this.toolTipBLimitRight.position.x - this.toolTipBLimitLeft.position.x;
        float distanceFromRight = this.toolTipBLimitRight.position.x - this.tooltipB.transform.position.x;
        float dragShare = 1f - distanceFromRight / trackWidth;
        dragShare = ((dragShare <= 1f) ? dragShare : 1f);
        float maxQueue = (float)((DolphinShowManager.Instance.ItemNeededB.Amount - DolphinShowManager.Instance.ItemNeededBDeliverCount >= this.itemB_InStock) ? this.itemB_InStock : (DolphinShowManager.Instance.ItemNeededB.Amount - DolphinShowManager.Instance.ItemNeededBDeliverCount));
        this.itemB_AddedAmount = Mathf.CeilToInt(maxQueue * dragShare);
        this.ComputeFillBars();
    }

    /// <summary>
    /// Mirrors OnToolTipAPress for tooltip B, reattaching it to barB_FillB on release.
    /// </summary>
    private void OnToolTipBPress(bool pressed)
    {
        if (this.itemB_InStock <= 0)
        {
            return;
        }
        this.toolTipADragged = pressed;
        if (this.toolTipADragged)
        {
            this.tooltipB.GetComponent<UISprite>().leftAnchor.target = null;
            this.tooltipB.GetComponent<UISprite>().rightAnchor.target = null;
            this.tooltipB.GetComponent<UISprite>().topAnchor.target = null;
            this.tooltipB.GetComponent<UISprite>().bottomAnchor.target = null;
        }
        else
        {
            this.tooltipB.GetComponent<UISprite>().leftAnchor.target = this.barB_FillB.transform;
            this.tooltipB.GetComponent<UISprite>().leftAnchor.absolute = this.toolTipBAnchors.leftAnchor.absolute;
            this.tooltipB.GetComponent<UISprite>().rightAnchor.target = this.barB_FillB.transform;
            this.tooltipB.GetComponent<UISprite>().rightAnchor.absolute = this.toolTipBAnchors.rightAnchor.absolute;
            this.tooltipB.GetComponent<UISprite>().topAnchor.target = this.barB_FillB.transform;
            this.tooltipB.GetComponent<UISprite>().topAnchor.absolute = this.toolTipBAnchors.topAnchor.absolute;
            this.tooltipB.GetComponent<UISprite>().bottomAnchor.target = this.barB_FillB.transform;
            this.tooltipB.GetComponent<UISprite>().bottomAnchor.absolute = this.toolTipBAnchors.bottomAnchor.absolute;
        }
    }

    /// <summary>
    /// Starts a hold when a touch lands on one of the four stepping buttons. Touches are ignored
    /// while visiting a friend, while the panel is inactive, when not over UI or when any button is
    /// missing; otherwise all hold state is cleared first so only the button under the pointer
    /// becomes active.
    /// </summary>
    private void OnTouchBegin(UnityEngine.Vector3 pos)
    {
        if (GameManager.ActualVisitedFriendID != null || !base.gameObject.activeSelf || !CameraController.IsOverUIElement() || this.barA_ButtonPlus == null || this.barA_ButtonMinus == null || this.barB_ButtonPlus == null || this.barB_ButtonMinus == null)
        {
            return;
        }
        this.OnTouchRelease(UnityEngine.Vector3.zero);
        if (CameraController.UIElementUnderTouchOfMouse == this.barA_ButtonPlus.gameObject)
        {
            this.addItemA = true;
            return;
        }
        if (CameraController.UIElementUnderTouchOfMouse == this.barA_ButtonMinus.gameObject)
        {
            this.subItemA = true;
            return;
        }
        if (CameraController.UIElementUnderTouchOfMouse == this.barB_ButtonPlus.gameObject)
        {
            this.addItemB = true;
            return;
        }
        if (CameraController.UIElementUnderTouchOfMouse == this.barB_ButtonMinus.gameObject)
        {
            this.subItemB = true;
        }
    }

    /// <summary>
    /// Ends any hold and resets the repeat speed; with the timer back at 0, the next press steps on
    /// the very next FixedUpdate and the 1-second interval applies again from there.
    /// </summary>
    private void OnTouchRelease(UnityEngine.Vector3 pos)
    {
        // Like OnTouchBegin, it does nothing while visiting a friend or while the panel is
        // inactive.
        if (GameManager.ActualVisitedFriendID != null || !base.gameObject.activeSelf)
        {
            return;
        }
        this.addItemA = (this.addItemB = (this.subItemA = (this.subItemB = false)));
        this.addItemInterval = 1f;
        this.addItemTimer = 0f;
    }
}
