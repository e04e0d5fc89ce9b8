/*
 * Fills the reward info popup for one collect event milestone: translated header and tier-specific
 * description with %%VARIABLE%% replaced by the milestone amount, a line saying how much is still
 * missing or that it was reached, and item slots for the rewards. Small slots show the reward
 * items; big slots are filled in turn by the building, money and diamond rewards that are present,
 * and the rest are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIEventCollectRewardInfo : GUIBase
{
    [SerializeField]
    private UILabel labelHeader;

    [SerializeField]
    private UILabel labelRewardDescription;

    [SerializeField]
    private UILabel labelRewardInfo;

    [SerializeField]
    private List<GUIItemCount> rewardItemsBig;

    [SerializeField]
    private List<GUIItemCount> rewardItems;

    [SerializeField]
    private UISprite spriteCharacter;

    public void Initialize(EventManager.CollectEvent collectEvent, EventManager.CollectEventMilestone collectEventMilestone)
    {
        Open();
        labelHeader.text = TranslationManager.GetTranslation(collectEvent.Name + "_rewardInfo_head");

        string description = TranslationManager.GetTranslation(collectEvent.Name + "_rewardInfo_rewardTier" + collectEventMilestone.Tier);
        labelRewardDescription.text = description.Replace("%%VARIABLE%%", collectEventMilestone.Amount.ToString());

        // E.g. a milestone of 500 with 320 collected leaves 180, inserted into the not-reached
        // text; zero or less shows the reached text.
        int amountRemaining = collectEventMilestone.Amount - collectEvent.AmountCollected;
        labelRewardInfo.text = amountRemaining > 0 ? TranslationManager.GetTranslation(collectEvent.Name + "_rewardInfo_notReached").Replace("%%VARIABLE%%", amountRemaining.ToString()) : TranslationManager.GetTranslation(collectEvent.Name + "_rewardInfo_reached");

        // With null RewardItems the small slots keep whatever they showed before.
        if (collectEventMilestone.RewardItems != null)
        {
            // Slots beyond the number of reward items are hidden, and reward items beyond the
            // number of slots are not shown.
            for (int i = 0; i < rewardItems.Count; i++)
            {
                if (i < collectEventMilestone.RewardItems.Count)
                {
                    rewardItems[i].gameObject.SetActive(true);
                    rewardItems[i].Initialize(collectEventMilestone.RewardItems[i], 1f);
                }
                else
                {
                    rewardItems[i].gameObject.SetActive(false);
                }
            }
        }

        // Index of the next free big slot; e.g. money and diamonds without a building fill slots 0
        // and 1.
        int showItem = 0;
        if (collectEventMilestone.RewardBuildingID > 0)
        {
            // The building reward is shown only if a shop entry with that building ID exists; its
            // icon name is built from the ID.
            ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == collectEventMilestone.RewardBuildingID);
            if (shopEntry != null)
            {
                rewardItemsBig[showItem].gameObject.SetActive(true);
                rewardItemsBig[showItem].Initialize("Icon_b_" + collectEventMilestone.RewardBuildingID, TranslationManager.GetTranslation(shopEntry.Name), string.Empty, string.Empty);
                showItem++;
            }
        }
        if (collectEventMilestone.RewardMoney > 0)
        {
            rewardItemsBig[showItem].gameObject.SetActive(true);
            rewardItemsBig[showItem].Initialize("upcoin", collectEventMilestone.RewardMoney + " " + TranslationManager.GetTranslation("money"), string.Empty, string.Empty);
            showItem++;
        }
        if (collectEventMilestone.RewardDiamonds > 0)
        {
            rewardItemsBig[showItem].gameObject.SetActive(true);
            // Exactly one diamond uses the singular key, more use the plural key.
            string money = TranslationManager.GetTranslation(collectEventMilestone.RewardDiamonds > 1 ? "vip_tickets" : "vip_ticket");
            rewardItemsBig[showItem].Initialize("Diamant", collectEventMilestone.RewardDiamonds + " " + money, string.Empty, string.Empty);
            showItem++;
        }
        // Hides every big slot not filled above.
        for (; showItem < rewardItemsBig.Count; showItem++)
        {
            rewardItemsBig[showItem].gameObject.SetActive(false);
        }

        spriteCharacter.atlas = EventManager.GetEventAtlas(collectEvent);
    }
}
