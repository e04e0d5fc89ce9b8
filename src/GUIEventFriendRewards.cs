/*
 * Shows a friend reward event: a row of face-down cards, the list of possible rewards with opened
 * ones marked, and a points bar with one marker per reward level. Initialize applies the event
 * atlas here and to the info and buy panels, resets every card, turns one card for each reward
 * already opened, and opens the info panel on the first call only. TurnCard remembers the clicked
 * card and sends the request; UpdateDisplay takes a revealed reward, marks it and flips that
 * remembered card if still face down. Collecting compares opened cards with levels reached and
 * asks for confirmation when cards remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIEventFriendRewards : GUIBase
{
    [SerializeField]
    private GUIEventFriendRewardsMilestoneElement milestoneElementPrefab;

    [SerializeField]
    private UISimpleBar bar;

    [SerializeField]
    private List<GUIEventFriendRewardCardElement> cardElements;

    /// <summary>
    /// Filled by index in parallel with the event's Rewards, so it needs at least as many entries
    /// as there are rewards.
    /// </summary>
    [SerializeField]
    private List<GUIFriendRewards.FriendRewardPossibilities> rewardPossibilities;

    [SerializeField]
    private UILabel labelPoints;

    [SerializeField]
    private UISprite spriteIcon;

    private List<GUIEventFriendRewardsMilestoneElement> instantiatedMilestoneElements = new List<GUIEventFriendRewardsMilestoneElement>();

    private EventManager.FriendRewardEvent friendRewardEvent;

    /// <summary>
    /// Set only when TurnCard receives a card; UpdateDisplay reads it, so a card must have been
    /// clicked before a reward arrives.
    /// </summary>
    private GUIFriendRewardCardElement lastClickedCard;

    /// <summary>
    /// Per-instance flag, so the info panel opens automatically only on the first Initialize of
    /// this panel.
    /// </summary>
    private bool alreadyShownInfo;

    public void Initialize(EventManager.FriendRewardEvent friendRewardEvent)
    {
        this.friendRewardEvent = friendRewardEvent;
        Open();

        UIAtlas atlas = EventManager.GetEventAtlas(friendRewardEvent);

        spriteIcon.atlas = atlas;

        ((GUIEventFriendRewardsInfo)GameManager.GetGUIElement(typeof(GUIEventFriendRewardsInfo))).Initialize(atlas);
        ((GUIBuyFriendReward)GameManager.GetGUIElement(typeof(GUIBuyFriendReward))).SetEventAtlas(atlas);

        // Cards are reset before the opened rewards are turned, so a card face from an earlier
        // showing does not remain.
        foreach (GUIEventFriendRewardCardElement cardElement in cardElements)
        {
            cardElement.SetSprites(atlas, "CardEvent", "CardOpenEvent");
            cardElement.Reset();
        }

        for (int i = 0; i < friendRewardEvent.Rewards.Count; i++)
        {
            FriendRewardManager.Reward reward = friendRewardEvent.Rewards[i];
            rewardPossibilities[i].ID = reward.ID;
            rewardPossibilities[i].LabelAmount.text = reward.Amount.ToString();
            rewardPossibilities[i].SpriteIcon.spriteName = FriendRewardManager.GetIconNameFromRewardID(reward.ItemID);
            rewardPossibilities[i].SpriteOpened.gameObject.SetActive(reward.Opened);
            rewardPossibilities[i].SpriteCheck.gameObject.SetActive(reward.Opened);
            if (reward.Opened)
            {
                // Each opened reward turns the first card still face down, so opened rewards fill
                // the cards from the start of the list.
                cardElements.Find(obj => !obj.IsTurned).TurnCard(reward.ItemID, reward.Amount);
            }
        }

        // Equal steps per level, e.g. width 300 with 3 levels gives step 100; markers go at (i +
        // 1) * step, so 100, 200 and 300, with the last at the bar's end.
        float maxWidth = bar.SizeMax.x;
        float step = maxWidth / friendRewardEvent.RewardLevels.Count;
        int maxAmount = friendRewardEvent.RewardLevels[friendRewardEvent.RewardLevels.Count - 1];
        int amountCollected = Mathf.Min(friendRewardEvent.Points, maxAmount);

        for (int i = 0; i < friendRewardEvent.RewardLevels.Count; i++)
        {
            GUIEventFriendRewardsMilestoneElement milestoneElement;
            if (i >= instantiatedMilestoneElements.Count)
            {
                milestoneElement = Instantiate(milestoneElementPrefab.gameObject).GetComponent<GUIEventFriendRewardsMilestoneElement>();
                milestoneElement.transform.parent = bar.transform;
                milestoneElement.transform.localScale = Vector3.one;
                instantiatedMilestoneElements.Add(milestoneElement);
            }
            else
            {
                milestoneElement = instantiatedMilestoneElements[i];
            }
            milestoneElement.transform.localPosition = new Vector3((i + 1) * step, 13f, 0f);
            milestoneElement.Initialize(friendRewardEvent.RewardLevels[i], friendRewardEvent.Points);
        }

        bar.MaxValue = maxWidth;
        labelPoints.text = friendRewardEvent.Points.ToString();

        // First level at or above the points; -1 means the points exceed every level and the bar
        // is drawn full. E.g. levels 10, 20, 30 with 15 points: index 1, v = 100, previous 10, so
        // 100 + (5 / 10) * 100 = 150.
        int nextIndex = friendRewardEvent.RewardLevels.FindIndex(obj => obj >= friendRewardEvent.Points);
        if (nextIndex < 0)
        {
            bar.CurrentValue = maxWidth;
        }
        else
        {
            float v = nextIndex * step;
            int prevAmount = nextIndex > 0 ? friendRewardEvent.RewardLevels[nextIndex - 1] : 0;
            bar.CurrentValue = (v + (amountCollected - prevAmount) / (float)(friendRewardEvent.RewardLevels[nextIndex] - prevAmount) * step);
        }

        if (!alreadyShownInfo)
        {
            alreadyShownInfo = true;
            GameManager.GetGUIElement(typeof(GUIEventFriendRewardsInfo)).Open();
        }
    }

    public void UpdateDisplay(FriendRewardManager.Reward reward)
    {
        GUIFriendRewards.FriendRewardPossibilities rewardPossibility = rewardPossibilities.Find(obj => obj.ID == reward.ID);
        rewardPossibility.SpriteOpened.gameObject.SetActive(true);
        rewardPossibility.SpriteCheck.gameObject.SetActive(true);

        if (!lastClickedCard.IsTurned)
        {
            lastClickedCard.TurnCard(reward.ItemID, reward.Amount);
        }
    }

    /// <summary>
    /// withDiamonds is forwarded to the request; a null card keeps the previously remembered card.
    /// </summary>
    public void TurnCard(bool withDiamonds, GUIFriendRewardCardElement card = null)
    {
        if (card != null)
        {
            lastClickedCard = card;
        }
        NetworkRequests.TurnEventFriendRewardCard(friendRewardEvent.ID, withDiamonds);
    }

    public void OnClickCollect()
    {
        // With null Rewards the click does nothing.
        if (friendRewardEvent.Rewards != null)
        {
            int cardsOpened = friendRewardEvent.Rewards.FindAll(obj => obj.Opened).Count;
            if (cardsOpened > 0)
            {
                // Index of the first level above the points equals the number of levels reached;
                // -1 means all are reached. E.g. levels 10, 20, 30 with 20 points gives 2, so two
                // opened cards are needed to collect without a warning.
                int newLevelIndex = friendRewardEvent.RewardLevels.FindIndex(obj => obj > friendRewardEvent.Points);
                if (newLevelIndex == -1)
                {
                    newLevelIndex = friendRewardEvent.RewardLevels.Count;
                }

                if (cardsOpened >= newLevelIndex)
                {
                    AcceptEventFriendRewards();
                }
                else
                {
                    // The popup number is set to 1 only around this confirmation and back to 0;
                    // Yes calls AcceptEventFriendRewards by name, No does nothing.
                    PopupManager.ChangePopupNumber(1);
                    PopupManager.NewPopup(TranslationManager.GetTranslation("friendRewards_warningCardsLeft"), new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), this, "AcceptEventFriendRewards"), new PopupManager.PopupButton(TranslationManager.GetTranslation("No"), null, string.Empty));
                    PopupManager.ChangePopupNumber(0);
                }
            }
            else
            {
                // With no card opened, only a notice is shown and nothing is sent.
                PopupManager.NewPopup(TranslationManager.GetTranslation("friendRewards_warningNoReward"), TranslationManager.GetTranslation("Okay"));
            }
        }
    }

    /// <summary>
    /// Private but invoked by name from the confirmation popup, so its name must stay as passed
    /// there.
    /// </summary>
    private void AcceptEventFriendRewards()
    {
        NetworkRequests.AcceptEventFriendRewards(friendRewardEvent.ID);
        Close();
    }
}
