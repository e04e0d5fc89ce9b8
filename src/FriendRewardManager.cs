/*
 * Runs the daily friend reward cards. Initialize asks the server for data, and InitializeCallback
 * stores the days, selects the last one as ActualPage and builds the rewards window. Turning a
 * card goes through TurnCardRequest, which remembers the clicked card, and then TurnCardCallback,
 * which marks the reward opened on the ActualPage day and flips that remembered card, so the
 * request must come first. Static members reach the serialized sounds through Instance, which
 * Awake sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendRewardManager : MonoBehaviour
{
	public static FriendRewardManager Instance;

	[SerializeField]
	private AudioClip soundAcceptRewards;

	[SerializeField]
	private AudioClip soundTurnCard;

	[SerializeField]
	private AudioClip soundTurnCards;

	private static bool hasFriendReward;

	public static int FriendPoints;

	/// <summary>
	/// Heart thresholds. AcceptRewardsRequest takes the index of the first one above a day's hearts
	/// as the number of cards expected to be open.
	/// </summary>
	public static List<int> RewardLevels = new List<int>
	{
		8,
		18,
		32
	};

	public static List<DailyRewards> DailyRewardsList { get; private set; }

	public static int ActualPage { get; set; }

	public static int TurnCardDiamondCost { get; private set; }

	public static bool HasFriendReward
	{
		get
		{
			return hasFriendReward;
		}
		set
		{
			hasFriendReward = value;
			// Every assignment refreshes the special offers display, even when the value does not
			// change.
			GameManager.UpdateSpecialOffersDisplay();
		}
	}

	public static bool AlreadyTurnedCards
	{
		get
		{
			if (DailyRewardsList == null || DailyRewardsList.Count <= 0)
			{
				return false;
			}
			// True once any reward on any day has been opened.
			return DailyRewardsList.Find((DailyRewards dr) => dr.Rewards.Find((Reward r) => r.Opened) != null) != null;
		}
	}

	private static GUIFriendRewardCardElement lastClickedCard { get; set; }

	public static void Initialize()
	{
		NetworkRequests.GetFriendRewardData();
	}

	public static void InitializeCallback(List<DailyRewards> dailyRewardsList)
	{
		DailyRewardsList = dailyRewardsList;
		// The newest day is taken to be the last entry.
		ActualPage = DailyRewardsList.Count - 1;
		((GUIFriendRewards)GameManager.GetGUIElement(typeof(GUIFriendRewards))).Initialize();
	}

	public static void TurnCardRequest(GUIFriendRewardCardElement card)
	{
		lastClickedCard = card;
		NetworkRequests.TurnFriendRewardCard(false);
	}

	public static void TurnCardForCoinsRequest()
	{
		if (GameManager.Player.Coins >= TurnCardDiamondCost)
		{
			NetworkRequests.TurnFriendRewardCard(true);
		}
		else
		{
			GameManager.GetGUIElement(typeof(GUIFriendRewards)).Close();
			GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
		}
	}

	public static void TurnCardCallback(int rewardID)
	{
		// Only the day at ActualPage is searched; an unknown reward ID leaves everything
		// unchanged.
		Reward reward = DailyRewardsList[ActualPage].Rewards.Find((Reward obj) => obj.ID == rewardID);
		if (reward != null)
		{
			reward.Opened = true;
			lastClickedCard.TurnCard(reward.ItemID, reward.Amount);
			((GUIFriendRewards)GameManager.GetGUIElement(typeof(GUIFriendRewards))).ShowRewardPossibility(rewardID);
		}
	}

	public static void ShowOpenForDiamondsPopup(int cost)
	{
		TurnCardDiamondCost = cost;
		((GUIBuyFriendReward)GameManager.GetGUIElement(typeof(GUIBuyFriendReward))).Initialize();
	}

	public static void AcceptRewardsRequest()
	{
		if (DailyRewardsList != null)
		{
			int count = DailyRewardsList[ActualPage].Rewards.FindAll((Reward obj) => obj.Opened).Count;
			if (count > 0)
			{
				// With levels 8, 18 and 32 and 20 hearts, the first level above 20 is 32 at index
				// 2. Two opened cards then send the request at once, and one card asks for
				// confirmation. With 40 hearts no level matches, so 3 cards are needed. Under 8
				// hearts the index is 0, so any opened card is enough.
				int num = RewardLevels.FindIndex((int obj) => obj > DailyRewardsList[ActualPage].AmountHearts);
				if (num == -1)
				{
					num = 3;
				}
				if (count >= num)
				{
					Instance.SendAcceptRewardsRequest();
				}
				else
				{
					PopupManager.ChangePopupNumber(1);
					// The Yes button names SendAcceptRewardsRequest as a string, so renaming that
					// method means updating this text too.
					PopupManager.NewPopup(TranslationManager.GetTranslation("friendRewards_warningCardsLeft"), new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), Instance, "SendAcceptRewardsRequest"), new PopupManager.PopupButton(TranslationManager.GetTranslation("No"), null, string.Empty));
					PopupManager.ChangePopupNumber(0);
				}
			}
			else
			{
				PopupManager.NewPopup(TranslationManager.GetTranslation("friendRewards_warningNoReward"), TranslationManager.GetTranslation("Okay"));
			}
		}
	}

	public static string GetIconNameFromRewardID(int rewardID)
	{
		// Negative IDs map to fixed icon names; any other ID becomes "Icon_" plus the ID, so 12
		// gives Icon_12.
		switch (rewardID)
		{
		case -3:
			return "Diamant";
		case -2:
			return "upcoin";
		case -1:
			return "Level";
		default:
			return "Icon_" + rewardID;
		}
	}

	public static void PlaySoundTurnCard()
	{
		// The single-card sound is skipped while either turn sound is already playing, so the
		// sounds don't stack.
		if (!AudioManager.IsSoundPlaying(Instance.soundTurnCard.name) && !AudioManager.IsSoundPlaying(Instance.soundTurnCards.name))
		{
			AudioManager.PlaySound(Instance.soundTurnCard, 1f, false);
		}
	}

	public static void PlaySoundTurnCards()
	{
		AudioManager.PlaySound(Instance.soundTurnCards, 1f, false);
	}

	public void SendAcceptRewardsRequest()
	{
		AudioManager.PlaySound(Instance.soundAcceptRewards, 1f, false);
		GameManager.GetGUIElement(typeof(GUIFriendRewards)).Close();
		NetworkRequests.AcceptFriendRewards();
	}

	private void Awake()
	{
		Instance = this;
	}

	public class DailyRewards
	{
		public int AmountHearts;

		public int AmountHeartsSpent;

		public List<Reward> Rewards;
	}

	public class Reward
	{
		public int ID;

		public int ItemID;

		public int Amount;

		public bool Opened;
	}
}
