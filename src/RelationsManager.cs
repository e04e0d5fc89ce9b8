/*
 * Keeps the player's relation lists (own invites, received invites, blocked players, friends) and
 * friend slot data as static state, filled from server responses. Most actions are a
 * request/callback pair. The request method stores the chosen player and calls NetworkRequests.
 * The matching callback shows a popup chosen by the warning string, and on success usually calls
 * Initialize to fetch the lists again. Initialize only sends the request; InitializeCallback
 * stores the lists and rebuilds the relations GUI. The file also cycles through friend farms and
 * friend info windows, and pays coins to finish all visits at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RelationsManager : MonoBehaviour {
    public enum VisitStatus {
        NoVisit,
        PlayerVisitedFriend,
        FriendVisitedPlayer,
        CompletedVisit,
        NewFriend
    }

    /// <summary>
    /// One visit status for one date. InitializeFriendInfoWindowCallback sorts these by their Date
    /// strings.
    /// </summary>
    public struct VisitStatusPerDate {
        public string Date;
        public VisitStatus Visit;
    }

    public class RelatedPlayer {
        public int ID;
        public string Name;
        public int Avatar;
        public int Level;
        public int Points;
        public bool Blocked;
        public VisitStatus Visit;
    }

    /// <summary>
    /// A friend entry with this ID is skipped by one extra step when moving to the next or previous
    /// friend info window.
    /// </summary>
    public const int FakeFriendId = 0;

    /// <summary>
    /// Prefix of a per-player PlayerPrefs key holding a tutorial step number, which
    /// OnFinishedLoading moves from 2 to 3.
    /// </summary>
    public const string FriendTutorialKey = "FriendTutorial_";

    /// <summary>
    /// Invoked at the end of InitializeCallback, after the lists are stored and the relations GUI
    /// is rebuilt.
    /// </summary>
    public static UnityEvent OnInitialized = new UnityEvent();

    /// <summary>
    /// The key is built per player ID; for player 42 it is "LastTimeVisitedFriend_42".
    /// </summary>
    public static string LastVisitTimeStampKey {
        get {
            return "LastTimeVisitedFriend_" + GameManager.Player.ID;
        }
    }

    /// <summary>
    /// These lists are null until InitializeCallback first runs, so any method that calls Find or
    /// FindIndex on them depends on that callback having run.
    /// </summary>
    public static List<RelatedPlayer> PlayersOwnInvite { get; private set; }
    public static List<RelatedPlayer> PlayersInvite { get; private set; }
    public static List<RelatedPlayer> PlayersBlock { get; private set; }
    public static List<RelatedPlayer> PlayersFriend { get; private set; }

    public static int Slots { get; private set; }
    public static int SlotPrice { get; private set; }
    public static int OpenFriendInvites { get; private set; }
    /// <summary>
    /// Set by the request and popup methods and read by the callbacks to fill in the player's name.
    /// Each new action overwrites it.
    /// </summary>
    public static RelatedPlayer ActualChosenRelatedPlayer { get; private set; }
    public static string ActualChosenPlayerName { get; private set; }
    /// <summary>
    /// Compared against the player's coins in FinishAllVisitsRequest.
    /// </summary>
    public static int FinishAllVisitsCost { get; set; }

    [SerializeField]
    private AudioClip soundAddSlot;

    /// <summary>
    /// Set in Awake. AddFriendSlotConfirmation reads the sound clip from this instance, so a
    /// RelationsManager component must have awoken before that call.
    /// </summary>
    private static RelationsManager instance = null;

    /// <summary>
    /// While visiting a friend, the tutorial key is written back with its stored value, or 2 if it
    /// was never set. On the player's own farm, step 2 advances to 3 and any other value stays
    /// unchanged. For example, an unset key becomes 2 on the first friend visit and 3 on the next
    /// load at home.
    /// </summary>
    public static void OnFinishedLoading() {
        if (GameManager.ActualVisitedFriendID.HasValue) {
            PlayerPrefs.SetInt(FriendTutorialKey + GameManager.Player.ID, PlayerPrefs.GetInt(FriendTutorialKey + GameManager.Player.ID, 2));
            PlayerPrefs.Save();
        }
        else if (PlayerPrefs.GetInt(FriendTutorialKey + GameManager.Player.ID, 0) == 2) {
            PlayerPrefs.SetInt(FriendTutorialKey + GameManager.Player.ID, 3);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Only sends the request; the lists change when the server response reaches
    /// InitializeCallback.
    /// </summary>
    public static void Initialize() {
        NetworkRequests.GetRelationList();
    }
    /// <summary>
    /// Opens the relations menu, replaces all four lists and the slot price, and recomputes
    /// OpenFriendInvites from the received invites. Only then is the GUI rebuilt from the new data.
    /// This overload leaves Slots unchanged.
    /// </summary>
    public static void InitializeCallback(List<RelatedPlayer> playersOwnInvite, List<RelatedPlayer> playersInvite, List<RelatedPlayer> playersBlock, List<RelatedPlayer> playersFriend, int slotPrice) {
        GameManager.OpenRelationsMenu();

        PlayersOwnInvite = playersOwnInvite;
        PlayersInvite = playersInvite;
        PlayersBlock = playersBlock;
        PlayersFriend = playersFriend;
        SlotPrice = slotPrice;
        SetOpenFriendInvites();

        ((GUIRelations)GameManager.GetGUIElement(typeof(GUIRelations))).Initialize();

        OnInitialized.Invoke();
    }

    /// <summary>
    /// The lists with the number of friend slots the server grants; the slots are set first, so
    /// the menu is built once with the free slot rows.
    /// </summary>
    public static void InitializeCallback(List<RelatedPlayer> playersOwnInvite, List<RelatedPlayer> playersInvite, List<RelatedPlayer> playersBlock, List<RelatedPlayer> playersFriend, int slots, int slotPrice) {
        Slots = slots;
        InitializeCallback(playersOwnInvite, playersInvite, playersBlock, playersFriend, slotPrice);
    }

    /// <summary>
    /// slotPrice defaults to 0, so a call that passes only slots also resets SlotPrice to 0. The
    /// GUI is rebuilt only while the relations screen is the active game state.
    /// </summary>
    public static void SetSlots(int slots, int slotPrice = 0) {
        SlotPrice = slotPrice;
        Slots = slots;
        if (GameManager.ActualGameState == GameManager.GameState.Relations)
            ((GUIRelations)GameManager.GetGUIElement(typeof(GUIRelations))).Initialize();
    }

    /// <summary>
    /// Also refreshes the user status in the action bar, so the count shown there follows every
    /// change.
    /// </summary>
    public static void SetOpenFriendInvites(int openFriendInvites) {
        OpenFriendInvites = openFriendInvites;
        ((GUIActionBar)GameManager.GetGUIElement(typeof(GUIActionBar))).UpdateUserStatus();
    }

    /// <summary>
    /// Does nothing while the received-invite list has not been loaded.
    /// </summary>
    public static void SetOpenFriendInvites() {
        if (PlayersInvite != null)
            SetOpenFriendInvites(PlayersInvite.Count);
    }

    /// <summary>
    /// Stores the name that AddFriendRequest later sends to the server.
    /// </summary>
    public static void AddFriendRequestPopup(string playerName) {
        ActualChosenPlayerName = playerName;
        GameManager.GetGUIElement(typeof(GUIFriendRequest)).Open();
    }
    public static void AddFriendRequest() {
        NetworkRequests.RequestFriend(ActualChosenPlayerName);
    }
    /// <summary>
    /// A null or empty warning means success. Any other warning becomes a translation key, so "x"
    /// looks up "popup_x".
    /// </summary>
    public static void AddFriendCallback(string warning) {
        if (string.IsNullOrEmpty(warning))
            GameManager.GetGUIElement(typeof(GUIFriendRequestSent)).Open();
        else
            PopupManager.NewPopup(TranslationManager.GetTranslation("popup_" + warning), TranslationManager.GetTranslation("Okay"));
    }

    public static void AddIgnoreRequest(string playerName) {
        ActualChosenPlayerName = playerName;
        NetworkRequests.BlockPlayer(playerName, true, true);
    }
    /// <summary>
    /// On success, the ignored player's name comes from ActualChosenPlayerName, which
    /// AddIgnoreRequest set.
    /// </summary>
    public static void AddIgnoreCallback(string warning) {
        if (string.IsNullOrEmpty(warning))
            PopupManager.NewPopup(TranslationManager.GetTranslation("relations_popup_playerIgnoreAdded").Replace("%%VARIABLE%%", ActualChosenPlayerName), TranslationManager.GetTranslation("Okay"));
        else
            PopupManager.NewPopup(TranslationManager.GetTranslation("popup_" + warning), TranslationManager.GetTranslation("Okay"));
    }

    /// <summary>
    /// The request is sent only when the ID is in PlayersInvite. Otherwise nothing is sent and
    /// ActualChosenRelatedPlayer becomes null.
    /// </summary>
    public static void AcceptFriendRequest(int playerID) {
        ActualChosenRelatedPlayer = PlayersInvite.Find(obj => obj.ID == playerID);
        if (ActualChosenRelatedPlayer != null)
            NetworkRequests.AcceptFriendRequest(playerID);
    }
    /// <summary>
    /// A full friend list opens the slot offer at the current SlotPrice. Any other warning shows
    /// nothing.
    /// </summary>
    public static void AcceptFriendCallback(string warning) {
        if (string.IsNullOrEmpty(warning)) {
            GameManager.GetGUIElement(typeof(GUIFriendRequestAccepted)).Open();
            Initialize();
        }
        else if (string.Equals(warning, "friendlist full")) {
            GameManager.GetGUIElement<GUINotEnoughFriendSlots>().Initialize(SlotPrice);
        }
    }

    public static void DeclineFriendRequest(int playerID) {
        ActualChosenRelatedPlayer = PlayersInvite.Find(obj => obj.ID == playerID);
        if (ActualChosenRelatedPlayer != null)
            NetworkRequests.DeclineFriendRequest(playerID);
    }
    /// <summary>
    /// The success popup reads ActualChosenRelatedPlayer.Name, which DeclineFriendRequest set.
    /// </summary>
    public static void DeclineFriendCallback(string warning) {
        if (string.IsNullOrEmpty(warning)) {
            PopupManager.NewPopup(TranslationManager.GetTranslation("relations_popup_friendRequestDeclined").Replace("%%VARIABLE%%", ActualChosenRelatedPlayer.Name), TranslationManager.GetTranslation("Okay"));
            Initialize();
        }
        else
            PopupManager.NewPopup(TranslationManager.GetTranslation("popup_" + warning), TranslationManager.GetTranslation("Okay"));
    }

    public static void ShowCancelFriendshipPopup(RelatedPlayer player) {
        ActualChosenRelatedPlayer = player;
        ((GUICancelFriendship)GameManager.GetGUIElement(typeof(GUICancelFriendship))).Initialize(player);
    }
    /// <summary>
    /// This does not set ActualChosenRelatedPlayer. CancelFriendshipCallback names the player set
    /// earlier by ShowCancelFriendshipPopup.
    /// </summary>
    public static void CancelFriendshipRequest(int playerID, bool blockRequests, bool blockMessages) {
        NetworkRequests.CancelFriendship(playerID, blockRequests, blockMessages);
    }
    public static void CancelFriendshipCallback(string warning) {
        // Besides refetching the lists, success closes the friend info window and, if a friend's
        // farm is being visited, returns to the player's own farm.
        if (string.IsNullOrEmpty(warning)) {
            PopupManager.NewPopup(TranslationManager.GetTranslation("relations_popup_friendshipCanceled").Replace("%%VARIABLE%%", ActualChosenRelatedPlayer.Name), TranslationManager.GetTranslation("Okay"));
            Initialize();
            GameManager.GetGUIElement(typeof(GUIFriendInfo)).Close();
            if (GameManager.ActualVisitedFriendID.HasValue)
                GameManager.GoBackToOwnFarm();
        }
        else
            PopupManager.NewPopup(TranslationManager.GetTranslation("popup_" + warning), TranslationManager.GetTranslation("Okay"));
    }

    public static void CancelFriendRequestRequest(int playerID) {
        NetworkRequests.CancelFriendRequest(playerID, false, false);
    }
    /// <summary>
    /// The warning is ignored; the lists are fetched again in every case.
    /// </summary>
    public static void CancelFriendRequestCallback(string warning) {
        Initialize();
    }

    public static void UnblockPlayerRequest(int playerID) {
        ActualChosenRelatedPlayer = PlayersBlock.Find(obj => obj.ID == playerID);
        if (ActualChosenRelatedPlayer != null)
            NetworkRequests.UnblockPlayer(playerID, true, true);
    }
    public static void UnblockPlayerCallback(string warning) {
        if (string.IsNullOrEmpty(warning)) {
            PopupManager.NewPopup(TranslationManager.GetTranslation("relations_popup_playerIgnoreRemoved").Replace("%%VARIABLE%%", ActualChosenRelatedPlayer.Name), TranslationManager.GetTranslation("Okay"));
            Initialize();
        }
        else
            PopupManager.NewPopup(TranslationManager.GetTranslation("popup_" + warning), TranslationManager.GetTranslation("Okay"));
    }

    public static void AddFriendSlotRequest() {
        GameManager.GetGUIElement(typeof(GUIAddFriendSlot)).Open();
    }
    /// <summary>
    /// Coins are checked against SlotPrice here. The sound plays as soon as the request is sent,
    /// before the server replies.
    /// </summary>
    public static void AddFriendSlotConfirmation() {
        if (GameManager.Player.Coins >= SlotPrice) {
            NetworkRequests.AddFriendSlot();
            AudioManager.PlaySound(instance.soundAddSlot, 1f, false);
        }
        else
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
    }

    public static void ClickSearchPlayer(SearchManager.SearchMode searchMode) {
        ((GUIBottom)GameManager.GetGUIElement(typeof(GUIBottom))).OnClickClose();
        SearchManager.Initialize(searchMode);
    }

    /// <summary>
    /// Moves from the friend whose farm is being visited to the next one in PlayersFriend, wrapping
    /// after the last. With 3 friends and the visit at index 2, the next index is 0. Requires
    /// ActualVisitedFriendID to have a value.
    /// </summary>
    public static void VisitNextFarm() {
        int t = PlayersFriend.FindIndex(obj => obj.ID == GameManager.ActualVisitedFriendID.Value);
        if (PlayersFriend.Count > t && PlayersFriend[t] != null) {
            t = t + 1 < PlayersFriend.Count ? t + 1 : 0;
            GameManager.VisitFriendFarmRequest(PlayersFriend[t].ID);
        }
    }

    /// <summary>
    /// Same as VisitNextFarm but steps backwards, wrapping from index 0 to Count - 1.
    /// </summary>
    public static void VisitPreviousFarm() {
        int t = PlayersFriend.FindIndex(obj => obj.ID == GameManager.ActualVisitedFriendID.Value);
        if (PlayersFriend.Count > t && PlayersFriend[t] != null) {
            t = t > 0 ? t - 1 : PlayersFriend.Count - 1;
            GameManager.VisitFriendFarmRequest(PlayersFriend[t].ID);
        }
    }

    /// <summary>
    /// Coins are checked only when at least one friend still has NoVisit or FriendVisitedPlayer.
    /// Otherwise a popup says either that all friends were visited or, with an empty list, that
    /// there are no friends.
    /// </summary>
    public static void FinishAllVisitsRequest() {
        if (PlayersFriend.Exists((obj) => obj.Visit == VisitStatus.NoVisit || obj.Visit == VisitStatus.FriendVisitedPlayer)) {
            if (GameManager.Player.Coins >= FinishAllVisitsCost)
                NetworkRequests.InstantFinishAllVisits();
            else
                GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
        else if (PlayersFriend.Count > 0)
            PopupManager.NewPopup(TranslationManager.GetTranslation("relations_playersAlreadyVisited"), TranslationManager.GetTranslation("Okay"));
        else
            PopupManager.NewPopup(TranslationManager.GetTranslation("relations_noFriends"), TranslationManager.GetTranslation("Okay"));
    }

    /// <summary>
    /// The reward shown is money and experience minus the player's current values. For example,
    /// money 1500 with Player.Money 1200 shows 300.
    /// </summary>
    public static void FinishAllVisitsCallback(int money, int experience, List<ProductionManager.Item> items) {
        Initialize();
        if (GameManager.ActualVisitedFriendID.HasValue) {
            GameManager.GoBackToOwnFarm();
        }

        ((GUIFinishAllVisitsReward)GameManager.GetGUIElement(typeof(GUIFinishAllVisitsReward))).Initialize(money - GameManager.Player.Money, experience - GameManager.Player.Experience, items);
    }

    public static void InitializeFriendInfoWindowRequest(RelatedPlayer player) {
        ActualChosenRelatedPlayer = player;
        NetworkRequests.GetFriendVisitLog(player.ID);
    }

    /// <summary>
    /// Steps one entry forward with wrap-around, and steps once more if that entry has
    /// FakeFriendId. With friend IDs [7, 0, 9] and the current friend 7, index 1 holds 0, so the
    /// window opens for 9.
    /// </summary>
    public static void InitializeNextFriendInfoWindow() {
        int i = PlayersFriend.FindIndex(obj => obj.ID == ActualChosenRelatedPlayer.ID);
        i = i + 1 < PlayersFriend.Count ? i + 1 : 0;
        if (PlayersFriend[i].ID == FakeFriendId)
            i = i + 1 < PlayersFriend.Count ? i + 1 : 0;
        InitializeFriendInfoWindowRequest(PlayersFriend[i]);
    }

    /// <summary>
    /// Same as the next-window step in reverse: back one entry with wrap, then one more if that
    /// entry has FakeFriendId.
    /// </summary>
    public static void InitializePreviousFriendInfoWindow() {
        int i = PlayersFriend.FindIndex(obj => obj.ID == ActualChosenRelatedPlayer.ID);
        i = i > 0 ? i - 1 : PlayersFriend.Count - 1;
        if (PlayersFriend[i].ID == FakeFriendId)
            i = i > 0 ? i - 1 : PlayersFriend.Count - 1;
        InitializeFriendInfoWindowRequest(PlayersFriend[i]);
    }

    public static void InitializeFriendInfoWindowCallback(List<VisitStatusPerDate> visits) {
        // Negating the comparison sorts the visits in descending order of their Date strings,
        // compared ordinally and ignoring case.
        visits.Sort((x, y) => -String.Compare(x.Date, y.Date, StringComparison.OrdinalIgnoreCase));
        ((GUIFriendInfo)GameManager.GetGUIElement(typeof(GUIFriendInfo))).Initialize(visits);
    }

    private void Awake() {
        instance = this;
    }
}
