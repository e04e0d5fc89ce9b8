/*
 * Confirmation popup for a friend request. Open inserts the chosen player's name at %%VARIABLE%%
 * in the translated text, and Send calls RelationsManager before closing.
 */
using UnityEngine;

public class GUIFriendRequest : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;

    public override void Open()
    {
        base.Open();
        this.labelDescription.text = TranslationManager.GetTranslation("relations_sendFriendRequest_desc").Replace("%%VARIABLE%%", RelationsManager.ActualChosenPlayerName);
    }

    public void OnClickSend()
    {
        RelationsManager.AddFriendRequest();
        this.Close();
    }
}
