/*
 * Popup announcing a completed story quest. Initialize queues it on the main popup stack, puts the
 * translated quest title into the description, and fills a fixed set of reward slots. Close claims
 * unrewarded quests, closes the popup and advances the popup stack to the next entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIStoryQuestCompleted : GUIBase 
{
	[SerializeField]
	List<GUIItemCount> items;

    [SerializeField]
    UILabel labelDescription;

	public void Initialize(StoryQuestManager.StoryQuest storyQuest)
	{
		GameManager.GetPopupStack(GameManager.PopupStacks.Main).Add(this, true);
		// %%VARIABLE%% in the popup text is replaced by the translated quest title.
		labelDescription.text = TranslationManager.GetTranslation("popup_storyQuest_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation("storyQuest_questHead_"+storyQuest.QuestID));
		bool moneyShown = false;
		bool diamondShown = false;
		bool expShown = false;

		// Item rewards fill the first slots, then money, diamonds and experience take one slot
		// each when positive, and any leftover slots are hidden. For example, 4 slots, 2 items,
		// money and experience give items, items, money, experience. Rewards beyond the slot count
		// are not shown.
		for (int i = 0; i < items.Count; i++)
		{
			if (storyQuest.RewardItems != null && i < storyQuest.RewardItems.Count)
			{
				items[i].gameObject.SetActive(true);
				items[i].Initialize(storyQuest.RewardItems[i], 1f);
			}
			else
			{
                if (!moneyShown && storyQuest.RewardMoney > 0)
                {
                    items[i].gameObject.SetActive(true);
                    moneyShown = true;
                    items[i].Initialize("upcoin", storyQuest.RewardMoney, 1f);
                }
                else if (!diamondShown && storyQuest.RewardDiamonds > 0)
                {
                    items[i].gameObject.SetActive(true);
                    diamondShown = true;
                    items[i].Initialize("Diamant", storyQuest.RewardDiamonds, 1f);
                }
                else if (!expShown && storyQuest.RewardExp > 0)
                {
                    items[i].gameObject.SetActive(true);
                    expShown = true;
                    items[i].Initialize("Level", storyQuest.RewardExp, 1f);
                }
                else
                {
                    items[i].gameObject.SetActive(false);
                }
			}
		}
	}

	public override void Close()
	{
        StoryQuestManager.ClaimUnrewardedQuests();
		base.Close();
		GameManager.GetPopupStack(GameManager.PopupStacks.Main).Next();
	}


}
