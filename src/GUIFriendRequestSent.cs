/*
 * Notice that a friend request was sent. Open inserts RelationsManager.ActualChosenPlayerName at
 * %%VARIABLE%% in the translated description.
 */
using UnityEngine;

public class GUIFriendRequestSent : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;
    public override void Open()
    {
        base.Open();
        this.labelDescription.text = TranslationManager.GetTranslation("relations_sentFriendRequest_desc").Replace("%%VARIABLE%%", RelationsManager.ActualChosenPlayerName);
    }

}
