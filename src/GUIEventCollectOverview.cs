/*
 * Shows a collect event's overview: translated texts picked by the event name and by whether time
 * remains, a progress bar with one marker per milestone, and a countdown refreshed every frame.
 * Milestone markers are cached and reused when the same event is shown again; switching to another
 * event destroys them first. Opening hides the HUDs and closes the action bar, and closing shows
 * both again. The spend button opens the spend panel while the event runs, or requests the rewards
 * and closes once it has ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIEventCollectOverview : GUIBase
{
    [SerializeField]
    private GUIEventMilestoneElement prefabMilestoneElement;

    [SerializeField]
    private UISimpleBar progressBar;

    [SerializeField]
    private UILabel labelProgressAmount;

    [SerializeField]
    private UISprite spriteCharacter;

    [SerializeField]
    private UISprite spriteCharacter2;

    [SerializeField]
    private UISprite spritePicture;

    [SerializeField]
    private UILabel labelHeader;

    [SerializeField]
    private UILabel labelHead;

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UILabel labelButton;

    [SerializeField]
    private UISprite spriteIcon;

    [SerializeField]
    private UILabel labelTimeRemaining;

    /// <summary>
    /// Cached markers, where index i always holds the marker for milestone i of the current event.
    /// </summary>
    private List<GUIEventMilestoneElement> instantiatedMilestoneElements = new List<GUIEventMilestoneElement>();

    private EventManager.CollectEvent collectEvent;

    public void Initialize(EventManager.CollectEvent collectEvent)
    {
        GameManager.HideHUDs(true, true, true);
        // For the same event the markers are kept and only repositioned and reinitialized by the
        // loop below.
        if (this.collectEvent == null || this.collectEvent != collectEvent)
        {
            this.collectEvent = collectEvent;
            if (instantiatedMilestoneElements != null && instantiatedMilestoneElements.Count > 0)
            {
                instantiatedMilestoneElements.ForEach(obj => Destroy(obj.gameObject));
                instantiatedMilestoneElements.Clear();
            }
        }

        Open();

        labelHeader.text = TranslationManager.GetTranslation(collectEvent.Name + "_overview_head");
        UIAtlas atlas = EventManager.GetEventAtlas(collectEvent);
        spriteCharacter.atlas = atlas;
        spriteCharacter2.atlas = atlas;
        spritePicture.atlas = atlas;
        // A positive TimeRemaining selects the running texts; zero or less selects the finished
        // texts and a button key shared by all events.
        if (collectEvent.TimeRemaining > 0)
        {
            labelHead.text = TranslationManager.GetTranslation(collectEvent.Name + "_overview");
            labelDescription.text = TranslationManager.GetTranslation(collectEvent.Name + "_overview_desc");
            labelButton.text = TranslationManager.GetTranslation(collectEvent.Name + "_overview_btn");
        }
        else
        {
            labelHead.text = TranslationManager.GetTranslation(collectEvent.Name + "_finished");
            labelDescription.text = TranslationManager.GetTranslation(collectEvent.Name + "_finished_desc");
            labelButton.text = TranslationManager.GetTranslation("CollectEvent_finished_btn");
        }
        spriteIcon.spriteName = "Icon_" + collectEvent.ItemID;

        // The bar is split into one equal segment per milestone, e.g. width 400 with 4 milestones
        // gives w = 100. The last milestone's amount is the cap, and the collected amount is
        // clamped to it so the bar never runs past its end.
        float maxWidth = progressBar.SizeMax.x;
        float w = maxWidth / collectEvent.Milestones.Count;
        int maxAmount = collectEvent.Milestones[collectEvent.Milestones.Count - 1].Amount;
        int amountCollected = Mathf.Min(collectEvent.AmountCollected, maxAmount);

        for (int i = 0; i < collectEvent.Milestones.Count; i++)
        {
            EventManager.CollectEventMilestone collectEventMilestone = collectEvent.Milestones[i];
            GUIEventMilestoneElement milestoneElement;
            if (i >= instantiatedMilestoneElements.Count)
            {
                milestoneElement = Instantiate(prefabMilestoneElement.gameObject).GetComponent<GUIEventMilestoneElement>();
                milestoneElement.transform.parent = progressBar.transform;
                milestoneElement.transform.localScale = Vector3.one;
                instantiatedMilestoneElements.Add(milestoneElement);
            }
            else
            {
                milestoneElement = instantiatedMilestoneElements[i];
            }
            // Markers sit at Tier * w along the bar, so with w = 100 a tier-2 milestone is drawn
            // at x = 200, at a fixed height of 17.
            milestoneElement.transform.localPosition = new Vector3(collectEventMilestone.Tier * w, 17f, 0f);
            milestoneElement.Initialize(collectEvent, collectEventMilestone);
        }

        labelProgressAmount.text = amountCollected.ToString();

        // Because amountCollected is clamped to the last milestone's amount, this Find matches at
        // least that last milestone. The previous milestone is the one whose tier is one lower,
        // and is null for the lowest tier.
        EventManager.CollectEventMilestone nextHigherMilestone = collectEvent.Milestones.Find(obj => obj.Amount >= amountCollected);
        EventManager.CollectEventMilestone previousMilestone = collectEvent.Milestones.Find(obj => obj.Tier == nextHigherMilestone.Tier - 1);

        progressBar.MaxValue = maxWidth;
        // With no previous milestone the segment starts at position 0 and amount 0.
        float v = previousMilestone != null ? previousMilestone.Tier * w : 0f;
        int prevAmount = previousMilestone != null ? previousMilestone.Amount : 0;
        // Fills whole segments up to the previous milestone, then the fraction of the current
        // segment: with w = 100, previous tier 1 at 50, next tier 2 at 150 and 100 collected, the
        // value is 100 + (50 / 100) * 100 = 150.
        progressBar.CurrentValue = (v + (amountCollected - prevAmount) / (float)(nextHigherMilestone.Amount - prevAmount) * w);
    }

    /// <summary>
    /// Undoes what Initialize and Open did: HUDs are shown and the action bar reopened.
    /// </summary>
    public override void Close()
    {
        base.Close();
        GameManager.ShowHUDs();
        GameManager.GetGUIElement<GUIActionBar>().Open();
    }

    public override void Open()
    {
        base.Open();
        GameManager.GetGUIElement<GUIActionBar>().Close();
    }

    /// <summary>
    /// Truncates the remaining time to whole seconds; above 3600 seconds it shows days, hours and
    /// minutes, otherwise minutes and seconds.
    /// </summary>
    protected void Update()
    {
        int timeRemaining = (int)collectEvent.TimeRemaining;
        labelTimeRemaining.text = timeRemaining > 3600 ? TimeAddon.ConvertSecondsToTimeString(timeRemaining, TimeAddon.TimeFormatOptions.DaysHoursMinutes, true) : TimeAddon.ConvertSecondsToTimeString(timeRemaining, TimeAddon.TimeFormatOptions.MinutesSeconds, true);
    }

    public void OnClickSpend()
    {
        // The same TimeRemaining test as Initialize decides between spending items and claiming
        // rewards.
        if (collectEvent.TimeRemaining > 0)
        {
            ((GUIEventCollectSpend)GameManager.GetGUIElement(typeof(GUIEventCollectSpend))).Initialize(collectEvent);
        }
        else
        {
            EventManager.GetEventRewardsRequest(collectEvent);
            Close();
        }
    }
}
