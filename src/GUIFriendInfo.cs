/*
 * Shows details for RelationsManager.ActualChosenRelatedPlayer: name, avatar, and a row of visit
 * hearts for each recent day. Every button works on that currently chosen player, through
 * RelationsManager, GameManager or MessageManager. Next and previous navigation is left to
 * RelationsManager, which re-initializes the window.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIFriendInfo : GUIBase
{
    [SerializeField]
    private UILabel playerName;
    [SerializeField]
    private UISprite spritePlayerIcon;

    [SerializeField]
    List<DateInfo> dateInfos = new List<DateInfo>();

    public void Initialize(List<RelationsManager.VisitStatusPerDate> visits)
    {
        this.Open();
        this.playerName.text = RelationsManager.ActualChosenRelatedPlayer.Name;
        // The avatar number is padded to two digits, so 7 gives "avatar_07".
        this.spritePlayerIcon.spriteName = "avatar_" + RelationsManager.ActualChosenRelatedPlayer.Avatar.ToString("00");

        // The first two rows show the translated today and yesterday labels instead of a date.
        // visits needs at least as many entries as dateInfos, matched by index.
        dateInfos[0].Initialize(visits[0].Visit, true);
        dateInfos[1].Initialize(visits[1].Visit, false);

        for (int i = 2; i < dateInfos.Count; i++)
        {
            dateInfos[i].Initialize(visits[i]);
        }
    }

    public void OnClickToNextFriend()
    {
        RelationsManager.InitializeNextFriendInfoWindow();
    }

    public void OnClickToPreviousFriend()
    {
        RelationsManager.InitializePreviousFriendInfoWindow();
    }

    public void OnClickVisitFarm()
    {
        GameManager.VisitFriendFarmRequest(RelationsManager.ActualChosenRelatedPlayer.ID);
    }

    public void OnClickSendMessage()
    {
        this.Close();
        MessageManager.Initialize(RelationsManager.ActualChosenRelatedPlayer.Name);
    }

    public void OnClickCancelFriendship()
    {
        RelationsManager.ShowCancelFriendshipPopup(RelationsManager.ActualChosenRelatedPlayer);
    }

    /// <summary>
    /// One date row, serializable so its labels and sprites can be set in the inspector.
    /// </summary>
    [System.Serializable]
    private class DateInfo
    {
        [SerializeField]
        private UILabel labelDate;
        [SerializeField]
        private UISprite spriteYourVisit;
        [SerializeField]
        private UISprite spriteFriendsVisit;

        public void Initialize(RelationsManager.VisitStatusPerDate visitStatus)
        {
            // When the system language is German, the date is converted from yyyy-MM-dd to
            // dd.MM.yyyy; in any other language the raw string is shown.
            this.labelDate.text = Application.systemLanguage == SystemLanguage.German ? TimeAddon.ConvertDateString(visitStatus.Date,"yyyy-MM-dd","dd.MM.yyyy"): visitStatus.Date;
            this.SetSprites(visitStatus.Visit);
        }

        public void Initialize(RelationsManager.VisitStatus visitStatus, bool isToday)
        {
            this.labelDate.text = TranslationManager.GetTranslation(isToday ? "friendInfo_today" : "friendInfo_yesterday");
            this.SetSprites(visitStatus);
        }

        private void SetSprites(RelationsManager.VisitStatus visitStatus)
        {
            // "heart3" marks a visit and "heart0" marks none. CompletedVisit fills both hearts;
            // each one-sided status fills only its own side.
            this.spriteYourVisit.spriteName = visitStatus == RelationsManager.VisitStatus.CompletedVisit || visitStatus == RelationsManager.VisitStatus.PlayerVisitedFriend ? "heart3" : "heart0";
            this.spriteFriendsVisit.spriteName = visitStatus == RelationsManager.VisitStatus.CompletedVisit || visitStatus == RelationsManager.VisitStatus.FriendVisitedPlayer ? "heart3" : "heart0";
        }
    }
}
