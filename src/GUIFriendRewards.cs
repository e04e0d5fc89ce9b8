/*
 * Daily friend reward window with turnable cards. Initialize shows page
 * FriendRewardManager.ActualPage of DailyRewardsList. It fills the reward slots, turns one card
 * for each reward already opened, plays a sound, shows the heart count and refreshes the free-card
 * text. ShowRewardPossibility marks a picked reward and raises OnSelectCard. Accept sends the
 * request and closes the open window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class GUIFriendRewards : GUIBase
{

    public delegate void SelectCardCallback(FriendRewardPossibilities frp);

    /// <summary>
    /// Raised by ShowRewardPossibility with the slot it just marked.
    /// </summary>
    public event SelectCardCallback OnSelectCard;

    [SerializeField]
    [FormerlySerializedAs("cardElements")] public List<GUIFriendRewardCardElement> CardElements = new List<GUIFriendRewardCardElement>();

    [SerializeField]
    private List<UISprite> spriteHearts = new List<UISprite>();

    [SerializeField]
    private UILabel labelFreeCardsLeft;
    /// <summary>
    /// Matched by index to the current page's rewards, so it needs at least as many entries as
    /// there are rewards.
    /// </summary>
    [SerializeField]
    private List<FriendRewardPossibilities> rewardPossibilities;

    [SerializeField]
    private UIButton _btnAccept;

    public void Initialize()
    {
        // With an empty list nothing happens and the window stays closed.
        if (FriendRewardManager.DailyRewardsList.Count > 0)
        {
            bool cardAvaiable = false;
            this.Open();
            GameManager.GetGUIElement(typeof (GUIActionBar)).Close();
            GameManager.HideHUDs(false);
            // All cards go back face down first, so the loop below turns exactly one card per
            // opened reward.
            this.CardElements.ForEach(obj => obj.Reset());
            FriendRewardManager.DailyRewards currentRewards =
                FriendRewardManager.DailyRewardsList[FriendRewardManager.ActualPage];
            int counter = 0;
            for (int i = 0; i < currentRewards.Rewards.Count; i++)
            {
                FriendRewardManager.Reward currentReward = currentRewards.Rewards[i];
                // Stores the reward ID so ShowRewardPossibility can find this slot later.
                this.rewardPossibilities[i].ID = currentReward.ID;
                this.rewardPossibilities[i].LabelAmount.text = currentReward.Amount.ToString();
                this.rewardPossibilities[i].SpriteIcon.spriteName =
                    FriendRewardManager.GetIconNameFromRewardID(currentReward.ItemID);
                this.rewardPossibilities[i].SpriteOpened.gameObject.SetActive(currentReward.Opened);
                this.rewardPossibilities[i].SpriteCheck.gameObject.SetActive(currentReward.Opened);

                if (currentReward.Opened)
                {
                    // Each opened reward turns the first card not yet turned, so there must be at
                    // least as many cards as opened rewards.
                    this.CardElements.Find(obj => !obj.IsTurned).TurnCard(currentReward.ItemID, currentReward.Amount);
                    cardAvaiable = true;
                    counter++;
                }
            }

            // Exactly one opened reward plays the single-card sound; two or more play the
            // multi-card sound.
            if (counter == 1)
            {
                FriendRewardManager.PlaySoundTurnCard();
            }
            else if (counter > 1)
            {
                FriendRewardManager.PlaySoundTurnCards();
            }

                for (int i = 0; i < this.spriteHearts.Count; i++)
                {
                    // The first AmountHearts sprites are shown; with 5 hearts, indexes 0 to 4 are
                    // visible.
                    this.spriteHearts[i].gameObject.SetActive(i < currentRewards.AmountHearts);
                }
                // Accept is enabled only when a card is already opened; ShowRewardPossibility
                // enables it later.
                _btnAccept.isEnabled = cardAvaiable;

                this.UpdateFreeCardCount();
        }
    }

    public void UpdateFreeCardCount()
    {
        FriendRewardManager.DailyRewards currentRewards =
                FriendRewardManager.DailyRewardsList[FriendRewardManager.ActualPage];
        int amount = 0;
        // Free cards by heart count: 8 or more gives 1, 18 or more gives 2, 32 or more gives 3,
        // and fewer than 8 gives none.
        if (currentRewards.AmountHearts >= 32)
        {
            amount = 3;
        }
        else if (currentRewards.AmountHearts >= 18)
        {
            amount = 2;
        }
        else if (currentRewards.AmountHearts >= 8)
        {
            amount = 1;
        }

	    int uncoveredCards = 0;
        for (int i = 0; i < currentRewards.Rewards.Count; i++)
        {
	        if (currentRewards.Rewards[i].Opened)
	        {
		        uncoveredCards++;
	        }
        }

	    // With 20 hearts and one opened card, 2 − 1 = 1 free card is left, which shows the
	    // singular text.
	    int amountFreeCardsLeft = amount - uncoveredCards;
		// Opened cards beyond the allowance would give a negative count, so it is clamped to zero.
		amountFreeCardsLeft = amountFreeCardsLeft < 0 ? 0 : amountFreeCardsLeft;
		if (amountFreeCardsLeft != 1)
		{
			this.labelFreeCardsLeft.text = TranslationManager.GetTranslation("friendRewards_free_cards").Replace("%%VARIABLE%%", amountFreeCardsLeft.ToString());
		}
		else
		{
			this.labelFreeCardsLeft.text = TranslationManager.GetTranslation("friendRewards_free_card");
		}
    }

    public void ShowRewardPossibility(int id)
    {
        // Finds the slot by the ID that Initialize stored.
        FriendRewardPossibilities frp = this.rewardPossibilities.Find(obj => obj.ID == id);
        frp.SpriteOpened.gameObject.SetActive(true);
        frp.SpriteCheck.gameObject.SetActive(true);
        _btnAccept.isEnabled = true;

        if (this.OnSelectCard != null)
        {
            this.OnSelectCard(frp);
        }
    }

    public void OnClickAccept()
    {
        FriendRewardManager.AcceptRewardsRequest();
        GameManager.CloseOpenWindow();
    }

    public void OnClickClose()
    {
        Close();
        GameManager.CloseOpenWindow();
    }

    [System.Serializable]
    public class FriendRewardPossibilities
    {
        [SerializeField]
        public UILabel LabelAmount;
        [SerializeField]
        public UISprite SpriteOpened;
        [SerializeField]
        public UISprite SpriteIcon;
        [SerializeField]
        public UISprite SpriteCheck;

        public int ID
        {
            get;
            set;
        }
    }
}
