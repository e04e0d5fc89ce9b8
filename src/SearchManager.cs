/*
 * Runs the player search screen in one of four modes. The mode set by Initialize decides what
 * clicking a result does and where closing leads. Static methods forward to NetworkRequests and
 * GUISearchMenu. The clicked player is kept on the single instance set in Awake, where the
 * instance Click methods read it; popup buttons call some of them by name.
 */
using System.Collections.Generic;
using UnityEngine;

public class SearchManager : MonoBehaviour {
    public enum SearchMode {
        Friends,
        Ignores,
        Message,
        Highscore
    }

    private static SearchManager instance = null;

    /// <summary>
    /// Set by ClickPlayer before any instance Click method reads it.
    /// </summary>
    private RelationsManager.RelatedPlayer selectedPlayer;

    public static SearchMode ActualSearchMode { get; private set; }

    private void Awake() {
        instance = this;
    }

    public static void Initialize(SearchMode searchMode) {
        ActualSearchMode = searchMode;

        GameManager.OpenSearchMenu();
    }

    public static void GetRandomSearchSuggestionRequest() {
        NetworkRequests.GetRandomSearchSuggestion();
    }

    public static void SearchPlayersRequest(string playerName) {
        NetworkRequests.SearchPlayers(playerName);
    }
    public static void SearchPlayersCallback(List<RelationsManager.RelatedPlayer> players) {
        ((GUISearchMenu)GameManager.GetGUIElement(typeof(GUISearchMenu))).ShowPlayers(players);
    }

    public static void ClickPlayer(RelationsManager.RelatedPlayer player) {
        instance.selectedPlayer = player;

        // The mode's action runs with the popup number set to 1, and the number is set back to 0
        // once it returns.
        PopupManager.ChangePopupNumber(1);

        switch (ActualSearchMode) {
            case SearchMode.Friends: {
                    instance.ClickAddToFriends();
                    break;
                }
            case SearchMode.Ignores: {
                    // Ignore mode asks for confirmation first. The Yes button calls
                    // ClickAddToIgnores on the instance by name, and the No button has no target.
                    PopupManager.NewPopup(TranslationManager.GetTranslation("popup_ignore_desc").Replace("%%VARIABLE%%", player.Name), new PopupManager.PopupButton(TranslationManager.GetTranslation("Yes"), instance, "ClickAddToIgnores"), new PopupManager.PopupButton(TranslationManager.GetTranslation("btn_nein"), null, string.Empty));
                    break;
                }
            case SearchMode.Message: {
                    instance.ClickWriteMessage();
                    break;
                }
            case SearchMode.Highscore: {
                    instance.ClickSearchInHighscore();
                    break;
                }
        }

        PopupManager.ChangePopupNumber(0);
    }

    /// <summary>
    /// Message mode returns to the message-writing tab, and Highscore mode reopens the highscore
    /// tab of the profile menu. Friends and Ignores just close the window.
    /// </summary>
    public static void ClickClose() {
        switch (ActualSearchMode) {
            case SearchMode.Message: {
                    MessageManager.Initialize(MessageManager.Tab.MessageWrite);
                    break;
                }
            case SearchMode.Highscore: {
                    GameManager.OpenProfileMenu();
                    ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).ChangeTabToHighscore();
                    HighscoreManager.Initialize();
                    break;
                }
            default: {
                    GameManager.CloseOpenWindow();
                    break;
                }
        }
    }

    public void ClickAddToFriends() {
        GameManager.CloseOpenWindow();
        RelationsManager.AddFriendRequestPopup(selectedPlayer.Name);
    }

    public void ClickAddToIgnores() {
        GameManager.CloseOpenWindow();

        RelationsManager.AddIgnoreRequest(selectedPlayer.Name);
    }

    public void ClickWriteMessage() {
        GameManager.CloseOpenWindow();

        MessageManager.SearchPlayerCallback(selectedPlayer);
    }

    /// <summary>
    /// Unlike the other Click methods, this does not close the open window first. It opens the
    /// profile menu on the highscore tab and passes the selected name to HighscoreManager.
    /// </summary>
    public void ClickSearchInHighscore() {
        GameManager.OpenProfileMenu();
        ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).ChangeTabToHighscore();
        HighscoreManager.Initialize(selectedPlayer.Name);
    }
}
