/*
 * Notice that a friend request was accepted. On Open, ActualChosenRelatedPlayer's name replaces
 * %%VARIABLE%% in the text, and the avatar uses the two-digit "avatar_NN" sprite.
 */
using UnityEngine;

public class GUIFriendRequestAccepted : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UISprite spriteIcon;
    public override void Open()
    {
        base.Open();
        this.labelDescription.text = TranslationManager.GetTranslation("relations_popup_friendRequestAccepted").Replace("%%VARIABLE%%", RelationsManager.ActualChosenRelatedPlayer.Name);
        this.spriteIcon.spriteName = "avatar_" + RelationsManager.ActualChosenRelatedPlayer.Avatar.ToString("00");
    }
}
