/*
 * Runs the story quest window. One part is a paged list of quest buttons. The other is a detail
 * panel for one selected quest, with its title, description, story elements and reward icons. Open
 * picks the quest to show, rebuilds the list through UpdateElements and ShowElements, and then
 * fills the panel with ShowInfo. The list reads the shared fields page, maxPage, showOnlyActive
 * and shownStoryQuests, while shownStoryQuestID keeps the selected quest's button disabled when
 * the page changes. Each ShowInfo call empties both detail grids and instantiates fresh prefabs
 * into them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIStoryQuest : GUIBase
{
    [SerializeField]
    List<GUIStoryQuestElement> storyQuestElements;

    [SerializeField]
    UILabel labelDisplayHead;

    [SerializeField]
    UILabel labelDisplayDesc;

    [SerializeField]
    UILabel labelPage;

    [SerializeField]
    UIButton buttonForward;

    [SerializeField]
    UIButton buttonBackwards;

    [SerializeField]
    UIToggle toggleActiveQuests;

    [SerializeField]
    List<GUIStoryQuestTask> taskElements;

    [SerializeField]
    UIGrid rewardDisplay;

    [SerializeField]
    Object rewardElementPrefab;

    [SerializeField]
    UIGrid storyElementDisplay;

    [SerializeField]
    Object storyElementPrefab;

    [SerializeField]
    UILabel _lblNoActiveQuests;

    /// <summary>
    /// Counts from 1 once UpdateElements has run; it is 0 before that.
    /// </summary>
    int page = 0;

    int maxPage = 0;

    bool showOnlyActive;

    /// <summary>
    /// With the filter off this is the manager's own list, not a copy, so changes there show up
    /// here.
    /// </summary>
    List<StoryQuestManager.StoryQuest> shownStoryQuests;

    /// <summary>
    /// Quest currently in the detail panel; the list button carrying this ID is disabled.
    /// </summary>
    int shownStoryQuestID;

    public override void Open()
    {
        // The window only opens when quests exist; otherwise a translated popup is shown and the
        // window stays closed.
        if (StoryQuestManager.ActualStoryQuests != null && StoryQuestManager.ActualStoryQuests.Count > 0)
        {
            StoryQuestManager.StoryQuest storyQuest = null;
            if (StoryQuestManager.NewStoryQuestID.HasValue)
            {
                // A newly announced quest takes priority if it is still in the list.
                storyQuest = StoryQuestManager.ActualStoryQuests.Find(obj => obj.QuestID == StoryQuestManager.NewStoryQuestID.Value);
            }
            if (storyQuest == null)
            {
                // Otherwise the first unfinished quest is used, and if every quest is finished,
                // the first quest.
                storyQuest = StoryQuestManager.ActualStoryQuests.Find(obj => !obj.Finished) ?? StoryQuestManager.ActualStoryQuests[0];
            }
            base.Open();
            // UpdateElements runs before ShowInfo. ShowElements compares slots against a
            // shownStoryQuestID that may be left over from an earlier open, and ShowInfo then
            // resets the button states for the new selection.
            UpdateElements();
            ShowInfo(storyQuest);
        }
        else
        {
            PopupManager.NewPopup(TranslationManager.GetTranslation("storyQuest_noQuest"), TranslationManager.GetTranslation("Okay"));
        }
    }

    void UpdateElements()
    {
        // Changing the filter always returns the list to page 1.
        shownStoryQuests = showOnlyActive ? StoryQuestManager.ActualStoryQuests.FindAll(obj => !obj.Finished) : StoryQuestManager.ActualStoryQuests;
        page = 1;
        // For example, 7 quests in 5 slots gives ceil(1.4) = 2 pages. With no quests, maxPage is
        // 0, the label reads "1 / 0", and both arrows are disabled.
        maxPage = Mathf.CeilToInt((float)shownStoryQuests.Count / (float)storyQuestElements.Count);
        ShowElements();
    }

    void ShowElements()
    {
        labelPage.text = page + " / " + maxPage;
        buttonForward.isEnabled = page < maxPage;
        buttonBackwards.isEnabled = page > 1;
        // The "no active quests" label appears only in filtered mode with an empty result.
        _lblNoActiveQuests.gameObject.SetActive(showOnlyActive && shownStoryQuests.Count == 0);
        for (int i = 0; i < storyQuestElements.Count; i++)
        {
            // Index into shownStoryQuests for this slot; on page 2 with 5 slots, slot 3 maps to
            // index 8.
            int playerOwnedCalloutID = (page - 1) * storyQuestElements.Count + i;
            if (shownStoryQuests != null && playerOwnedCalloutID < shownStoryQuests.Count)
            {
                storyQuestElements[i].gameObject.SetActive(true);
                storyQuestElements[i].Initialize(shownStoryQuests[playerOwnedCalloutID].QuestID, shownStoryQuests[playerOwnedCalloutID].Finished);
            }
            else
            {
                storyQuestElements[i].gameObject.SetActive(false);
            }
        }
        // Hidden slots are checked too, using whatever ID they last received.
        foreach (GUIStoryQuestElement guistoryQuestElement in storyQuestElements)
        {
            guistoryQuestElement.Button.isEnabled = !(shownStoryQuestID == guistoryQuestElement.ID);
        }
    }

    public void ShowInfo(int storyQuestID)
    {
        // An ID not found in ActualStoryQuests leaves the panel unchanged.
        StoryQuestManager.StoryQuest storyQuest = StoryQuestManager.ActualStoryQuests.Find(obj => obj.QuestID == storyQuestID);
        if (storyQuest != null)
        {
            ShowInfo(storyQuest);
        }
    }

    public void ShowInfo(StoryQuestManager.StoryQuest storyQuest)
    {
        if (storyQuest != null)
        {
            shownStoryQuestID = storyQuest.QuestID;
            foreach (GUIStoryQuestElement guistoryQuestElement in storyQuestElements)
            {
                guistoryQuestElement.Button.isEnabled = !(shownStoryQuestID == guistoryQuestElement.ID);
            }
            labelDisplayHead.text = TranslationManager.GetTranslation("storyQuest_questHead_" + storyQuest.QuestID);
            labelDisplayDesc.text = TranslationManager.GetTranslation("storyQuest_questDesc_" + storyQuest.QuestID);
            // The grid's own transform is skipped so that only its children are removed.
            // DestroyImmediate removes them at once, so the Resize call further down lays out only
            // the new children.
            foreach (Transform transform in storyElementDisplay.transform.GetAllChildComponents<Transform>())
            {
                if (transform != null && transform != storyElementDisplay.transform)
                {
                    DestroyImmediate(transform.gameObject);
                }
            }
            for (int i = 0; i < storyQuest.Elements.Count; i++)
            {
                GUIStoryElement guistoryElement = ((GameObject)Instantiate(storyElementPrefab)).GetComponent<GUIStoryElement>();
                // Reparenting keeps the world transform, so local position, rotation and scale are
                // reset afterwards to sit cleanly in the grid.
                guistoryElement.gameObject.transform.parent = storyElementDisplay.transform;
                guistoryElement.transform.localPosition = Vector3.zero;
                guistoryElement.transform.localEulerAngles = Vector3.zero;
                guistoryElement.transform.localScale = new Vector3(1f,1f,1f);
                guistoryElement.Initialize(storyQuest.Elements[i]);
            }
            storyElementDisplay.gameObject.GetComponent<BetterGrid>().Resize();
            foreach (Transform transform in rewardDisplay.transform.GetAllChildComponents<Transform>())
            {
                if (transform != null && transform != rewardDisplay.transform)
                {
                    DestroyImmediate(transform.gameObject);
                }
            }
            for (int i = 0; i < storyQuest.RewardItems.Count; i++)
            {
                GUIItemCount guiitemCount = ((GameObject)Instantiate(rewardElementPrefab)).GetComponent<GUIItemCount>();
                guiitemCount.gameObject.transform.parent = rewardDisplay.transform;
                guiitemCount.transform.localPosition = Vector3.zero;
                guiitemCount.transform.localEulerAngles = Vector3.zero;
                guiitemCount.transform.localScale = new Vector3(1f,1f,1f);
                guiitemCount.Initialize(storyQuest.RewardItems[i], 1f);
            }
            // Currency rewards come after the item rewards, in the order money, diamonds,
            // experience, and each appears only when its value is positive.
            if (storyQuest.RewardMoney > 0)
            {
                GUIItemCount guiitemCount = ((GameObject)Instantiate(rewardElementPrefab)).GetComponent<GUIItemCount>();
                guiitemCount.gameObject.transform.parent = rewardDisplay.transform;
                guiitemCount.transform.localPosition = Vector3.zero;
                guiitemCount.transform.localEulerAngles = Vector3.zero;
                guiitemCount.transform.localScale = new Vector3(1f,1f,1f);
                guiitemCount.Initialize("upcoin", storyQuest.RewardMoney, 1f, "money");
            }
            if (storyQuest.RewardDiamonds > 0)
            {
                GUIItemCount guiitemCount = ((GameObject)Instantiate(rewardElementPrefab)).GetComponent<GUIItemCount>();
                guiitemCount.gameObject.transform.parent = rewardDisplay.transform;
                guiitemCount.transform.localPosition = Vector3.zero;
                guiitemCount.transform.localEulerAngles = Vector3.zero;
                guiitemCount.transform.localScale = new Vector3(1f,1f,1f);
                guiitemCount.Initialize("Diamant", storyQuest.RewardDiamonds, 1f, "vip_tickets");
            }
            if (storyQuest.RewardExp > 0)
            {
                GUIItemCount guiitemCount = ((GameObject)Instantiate(rewardElementPrefab)).GetComponent<GUIItemCount>();
                guiitemCount.gameObject.transform.parent = rewardDisplay.transform;
                guiitemCount.transform.localPosition = Vector3.zero;
                guiitemCount.transform.localEulerAngles = Vector3.zero;
                guiitemCount.transform.localScale = new Vector3(1f,1f,1f);
                guiitemCount.Initialize("Level", storyQuest.RewardExp, 1f, "experience");
            }
            rewardDisplay.gameObject.GetComponent<BetterGrid>().Resize();
        }
    }

    public void OnClickForward()
    {
        // No clamp is applied here; ShowElements disables this button when page reaches maxPage.
        page++;
        ShowElements();
    }

    public void OnClickBackwards()
    {
        page--;
        ShowElements();
    }

    public void OnClickClose()
    {
        GameManager.CloseOpenWindow();
    }

    public void OnClickToggleActiveQuests()
    {
        // Nothing is rebuilt unless the toggle value actually changed.
        if (toggleActiveQuests.value != showOnlyActive)
        {
            showOnlyActive = toggleActiveQuests.value;
            UpdateElements();
        }
    }
}
