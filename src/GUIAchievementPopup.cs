/*
 * Shows an unlocked achievement as a popup queued on the main popup stack, with its icon, a
 * translated title and up to three reward displays. Close advances the stack so the next queued
 * popup can appear.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIAchievementPopup : GUIBase
{
    [SerializeField]
    private List<GUIItemCount> itemDisplays;
    [SerializeField]
    private ParticleSystem particle;
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UISprite spriteAchievementBackground;
    [SerializeField]
    private UISprite spriteAchievementIcon;


    public void Initialize(AchievementManager.Achievement achievement)
    {
        GameManager.GetPopupStack(GameManager.PopupStacks.Main).Add(this, true);
        spriteAchievementIcon.spriteName = AchievementManager.GetSpriteFromName(achievement);
        labelDescription.text = TranslationManager.GetTranslation("popup_achievement_desc");
        // The %%VARIABLE%% placeholder is replaced by the translated achievement head and level
        // suffix joined with a space.
        labelDescription.text = labelDescription.text.Replace("%%VARIABLE%%", TranslationManager.GetTranslation("Achievement_head_"+achievement.Name) + " "+ TranslationManager.GetTranslation("Achievement_suffix_"+achievement.Level));
        // counter fills display slots in order: with only money and diamond rewards, slot 0 shows
        // upcoin, slot 1 Diamant and slot 2 is hidden. itemDisplays needs at least three entries.
        var counter = 0;

        if (achievement.EXPReward > 0)
        {
            itemDisplays[counter].gameObject.SetActive(true);
            itemDisplays[counter].Initialize("Level", achievement.EXPReward, 1f, string.Empty);
            counter++;
        }
        if (achievement.MoneyReward > 0)
        {
            itemDisplays[counter].gameObject.SetActive(true);
            itemDisplays[counter].Initialize("upcoin", achievement.MoneyReward, 1f, string.Empty);
            counter++;
        }
        if (achievement.DiamondReward > 0)
        {
            itemDisplays[counter].gameObject.SetActive(true);
            itemDisplays[counter].Initialize("Diamant", achievement.DiamondReward, 1f, string.Empty);
            counter++;
        }

        for (var i = counter; i < 3; i++)
        {
            itemDisplays[i].gameObject.SetActive(false);
        }

        particle.Play();
    }

    public override void Close()
    {
        GameManager.GetPopupStack(GameManager.PopupStacks.Main).Next();
        base.Close();
    }

    public void OnClickJumpToAchievements()
    {
        // Closing first lets the popup stack move on before the profile opens.
        Close();
        ProfileManager.Initialize(ProfileManager.ProfileTab.Achievement);
    }
}
