/*
 * One highscore row showing rank, name, level with points, tasks and quests, on an odd or normal
 * background color. A friend request button appears unless the player is blocked or the row is the
 * player's own. A row whose name matches HighscoreManager.PlayerNameSearched has all its labels
 * tinted.
 */
using UnityEngine;

public class GUIHighscoreElement : MonoBehaviour
{

    [SerializeField]
    private UILabel labelRank;
    [SerializeField]
    private UILabel labelName;
    [SerializeField]
    private UILabel labelPoints;
    [SerializeField]
    private UILabel labelTasks;
    [SerializeField]
    private UILabel labelQuests;

    [SerializeField]
    private UISprite spriteBackground;
    [SerializeField]
    private Color colorNormal;
    [SerializeField]
    private Color colorOdd;
    [SerializeField]
    private Color colorOwnPlayer;

    [SerializeField]
    private UIButton buttonFriendRequest;

    public string PlayerName
    {
        get;
        private set;
    }

    public void Initialize(HighscoreManager.HighscoreData data, bool isOdd)
    {
        this.PlayerName = data.Name;
        this.labelRank.text = data.Rank.ToString();
        this.labelName.text = this.PlayerName;
        // Level 12 with 3400 points shows "12 (3400)".
        this.labelPoints.text = data.Level + " (" + data.Points + ")";
        this.labelTasks.text = data.Tasks.ToString();
        this.labelQuests.text = data.Quests.ToString();
        this.spriteBackground.color = isOdd ? this.colorOdd : this.colorNormal;
        // The comparison is by name, so the player's own row never gets the button.
        this.buttonFriendRequest.gameObject.SetActive(!data.BlockedForPlayer && data.Name != GameManager.Player.Name);

        if (data.Name == HighscoreManager.PlayerNameSearched)
        {
            this.labelRank.color = this.colorOwnPlayer;
            this.labelName.color = this.colorOwnPlayer;
            this.labelPoints.color = this.colorOwnPlayer;
            this.labelQuests.color = this.colorOwnPlayer;
            this.labelTasks.color = this.colorOwnPlayer;
        }
    }

    public void OnClickFriendRequest()
    {
        // Uses the name stored by Initialize.
        RelationsManager.AddFriendRequestPopup(this.PlayerName);
    }

    public void OnClickSendMessage()
    {
    }
}
