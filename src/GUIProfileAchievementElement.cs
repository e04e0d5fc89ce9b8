/*
 * Fills one achievement row: an icon, a header built from the name and level, progress text and
 * bar, a single reward and a completion mark.
 */
using UnityEngine;

public class GUIProfileAchievementElement : MonoBehaviour
{
    [SerializeField] private UISprite spriteIcon;
    [SerializeField] private UISprite spriteCompleted;
    [SerializeField] private UILabel labelHeader;
    [SerializeField] private UILabel labelDescription;
    [SerializeField] private UISimpleBar progressBar;
    [SerializeField] private GUIItemCount displayReward;

    public void Initialize(AchievementManager.Achievement achievement)
    {
        spriteIcon.spriteName = AchievementManager.GetSpriteFromName(achievement);
        labelHeader.text = TranslationManager.GetTranslation("Achievement_head_" + achievement.Name) + " " +
                           TranslationManager.GetTranslation("Achievement_suffix_" + achievement.Level);

        // The count shown is capped at the goal, so 15 of 10 reads "10 / 10", while the bar below
        // gets the uncapped amount.
        labelDescription.text = (achievement.CurrentAmount > achievement.GoalAmount
            ? achievement.GoalAmount
            : achievement.CurrentAmount) + " / " + achievement.GoalAmount + " " +
                                TranslationManager.GetTranslation("Achievement_desc_" + achievement.Name);

        progressBar.MaxValue = achievement.GoalAmount;
        progressBar.CurrentValue = achievement.CurrentAmount;

        // Only one reward is shown, picked in the order money, then diamonds, then experience.
        if (achievement.MoneyReward > 0)
        {
            displayReward.Initialize("upcoin", achievement.MoneyReward, 1f, string.Empty);
        }
        else if (achievement.DiamondReward > 0)
        {
            displayReward.Initialize("Diamant", achievement.DiamondReward, 1f, string.Empty);
        }
        else
        {
            displayReward.Initialize("Level", achievement.EXPReward, 1f, string.Empty);
        }

        // The completed mark shows once the current amount reaches or passes the goal.
        spriteCompleted.gameObject.SetActive(achievement.CurrentAmount >= achievement.GoalAmount);
    }
}
