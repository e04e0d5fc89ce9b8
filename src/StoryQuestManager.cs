/*
 * Keeps the story quests fetched from the server and drives the story quest window, its button and
 * the reward flow. Initialize and NewStoryQuest both request the overview. The openWindow flag,
 * set before each request, decides whether InitializeCallback opens the menu or only refreshes the
 * data. After each overview arrives, the first finished but unrewarded quest is claimed, and the
 * reward callback marks it rewarded and shows the completion screen. The static methods work
 * through the instance stored in Awake, so that component must have woken first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoryQuestManager : MonoBehaviour
{
    #region Classes

    public class StoryQuest
    {
        public int ID;
        public int QuestID;
        public bool Rewarded;
        public bool Finished;
        public List<StoryQuestElement> Elements;
        public List<ProductionManager.Item> RewardItems;
        public int RewardMoney;
        public int RewardDiamonds;
        public int RewardExp;
    }

    public class StoryQuestElement
    {
        public int ID;
        public StoryQuestElementType Type;
        public int AmountNeeded;
        public int AmountHave;
    }

    public enum StoryQuestElementType
    {
        Structure,
        Animal,
        Item
    }

    #endregion

    #region Variables

    private static StoryQuestManager instance;

    public static List<StoryQuest> ActualStoryQuests { get; private set; }

    /// <summary>
    /// Set by NewStoryQuest and cleared when InitializeCallback opens the window.
    /// </summary>
    public static int? NewStoryQuestID { get; private set; }

    [SerializeField]
    private GUIStoryQuestButton storyQuestButton;

    /// <summary>
    /// True only from Initialize until its callback, so an overview requested by NewStoryQuest
    /// updates the data without opening the window.
    /// </summary>
    private bool openWindow;

    #endregion

    #region Functions

    public static void Initialize()
    {
        instance.openWindow = true;
        NetworkRequests.GetStoryQuestOverview();
    }

    public static void InitializeCallback(List<StoryQuest> storyQuests)
    {
        ActualStoryQuests = storyQuests;

        if (instance.openWindow)
        {
            GameManager.OpenStoryQuestMenu();
            instance.openWindow = false;
            NewStoryQuestID = null;
            instance.storyQuestButton.UpdateState(true);
        }

        // The button is not refreshed while a friend's farm is being visited.
        if (!GameManager.ActualVisitedFriendID.HasValue)
        {
            instance.storyQuestButton.UpdateButton();
        }

        // Claims at most one quest for each overview, since Find stops at the first match.
        ClaimUnrewardedQuests();
    }

    public static void GetReward(int storyQuestID)
    {
        NetworkRequests.GetStoryQuestReward(storyQuestID);
    }

    public static void GetRewardCallback(int storyQuestID)
    {
        // With no list yet, fetches the overview instead; its callback runs ClaimUnrewardedQuests
        // again.
        if (ActualStoryQuests == null)
        {
            NetworkRequests.GetStoryQuestOverview();
            return;
        }

        StoryQuest storyQuest = ActualStoryQuests.Find((StoryQuest obj) => obj.QuestID == storyQuestID);

        if (storyQuest != null)
        {
            storyQuest.Rewarded = true;
            ((GUIStoryQuestCompleted)GameManager.GetGUIElement(typeof(GUIStoryQuestCompleted))).Initialize(storyQuest);
        }
    }

    public static void NewStoryQuest(int storyQuestID)
    {
        NewStoryQuestID = storyQuestID;
        instance.openWindow = false;
        NetworkRequests.GetStoryQuestOverview();
    }

    public static void ClaimUnrewardedQuests()
    {
        if (ActualStoryQuests != null && ActualStoryQuests.Count > 0)
        {
            StoryQuest finishedQuest = ActualStoryQuests.Find((StoryQuest obj) => obj.Finished && !obj.Rewarded);

            if (finishedQuest != null)
            {
                GetReward(finishedQuest.ID);
            }
        }
    }

    public static void CloseWindow()
    {
        instance.storyQuestButton.UpdateState(false);
    }

    private void Awake()
    {
        instance = this;
        openWindow = false;
    }

    #endregion
}
