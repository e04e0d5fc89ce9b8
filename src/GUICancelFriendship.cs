using UnityEngine;

/// <summary>
/// Confirms ending a friendship; the player can also block that friend's requests and messages
/// at the same time.
/// </summary>
public class GUICancelFriendship : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;
    [SerializeField]
    private UISprite spriteAvatar;
    [SerializeField]
    private UIToggle toggleBlockRequests;
    [SerializeField]
    private UIToggle toggleBlockMessages;

    private RelationsManager.RelatedPlayer player;

    public void Initialize(RelationsManager.RelatedPlayer player)
    {
        this.player = player;
        // %%VARIABLE%% in the translation is replaced by the friend's name.
        labelDescription.text = TranslationManager.GetTranslation("relations_cancelFriendship_desc").Replace("%%VARIABLE%%", player.Name);
        spriteAvatar.spriteName = "avatar_" + player.Avatar.ToString("00");
        toggleBlockRequests.value = false;
        toggleBlockMessages.value = false;
        Open();
    }

    public void OnClickCancelFriendship()
    {
        RelationsManager.CancelFriendshipRequest(player.ID, toggleBlockRequests.value, toggleBlockMessages.value);
        Close();
    }

    public void OnClickClose()
    {
        Close();
    }
}
