/*
 * Holds the player's profile statistics and account settings, and sends profile changes through
 * NetworkRequests, applying them locally only when the matching callback arrives. Most changes
 * come as a Request/Callback pair. The Request side sends nothing when the value is unchanged. The
 * Callback side stores the result and, when the profile menu is the active game state, reopens its
 * stats tab. Graphics quality is the exception: it is saved in PlayerPrefs and applied at once,
 * with no network call. PlayerSettings stays null until UpdateSettings runs, so the block and
 * graphics methods need that call first.
 */
using UnityEngine;

public static class StatsManager
{
    #region Variables

    /// <summary>
    /// PlayerPrefs key for the graphics choice, stored as 1 for high and 0 for low.
    /// </summary>
    private const string GraphicsSettingsKey = "GraphicsQuality";

    public static Stats ProfileStats { get; private set; }

    public static Settings PlayerSettings { get; private set; }

    #endregion

    #region Functions

    /// <summary>
    /// Only starts the fetch; ProfileStats is filled later by one of the two callbacks below.
    /// </summary>
    public static void Initialize()
    {
        NetworkRequests.GetUserStats();
    }

    /// <summary>
    /// Stores the stats without changing game state or menus.
    /// </summary>
    public static void InitializeCallbackWithoutWin(Stats stats)
    {
        ProfileStats = stats;
    }

    /// <summary>
    /// Switches to the profile menu when it is not already the active state, then stores the stats
    /// and shows the stats tab.
    /// </summary>
    public static void InitializeCallback(Stats stats)
    {
        if (GameManager.ActualGameState != GameManager.GameState.Profile)
        {
            GameManager.OpenProfileMenu();
        }

        ProfileStats = stats;
        ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
    }

    /// <summary>
    /// An empty name or the current name sends no request and just returns the menu to the stats
    /// tab.
    /// </summary>
    public static void ChangeUserNameRequest(string newName)
    {
        if (!string.IsNullOrEmpty(newName) && newName != GameManager.Player.Name)
        {
            NetworkRequests.ChangeUserName(newName);
        }
        else
        {
            ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
        }
    }

    /// <summary>
    /// An empty warning means the rename was accepted; any warning leaves Player.Name unchanged.
    /// For example, the warning "too short" keeps the old name and shows the profile_tooShortName
    /// popup.
    /// </summary>
    public static void ChangeUserNameCallback(string newName, string warning)
    {
        if (string.IsNullOrEmpty(warning))
        {
            GameManager.Player.Name = newName;
        }

        if (GameManager.ActualGameState == GameManager.GameState.Profile)
        {
            ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
        }

        // Only these four warning strings show a popup; any other non-empty warning keeps the old
        // name without telling the player.
        switch (warning)
        {
            case "not unique":
                PopupManager.NewPopup(TranslationManager.GetTranslation("profile_redundantName"), TranslationManager.GetTranslation("Okay"));
                break;

            case "system":
                PopupManager.NewPopup(TranslationManager.GetTranslation("profile_forbiddenName"), TranslationManager.GetTranslation("Okay"));
                break;

            case "too short":
                PopupManager.NewPopup(TranslationManager.GetTranslation("profile_tooShortName"), TranslationManager.GetTranslation("Okay"));
                break;

            case "special chars":
                PopupManager.NewPopup(TranslationManager.GetTranslation("profile_forbiddenChars"), TranslationManager.GetTranslation("Okay"));
                break;
        }
    }

    /// <summary>
    /// Picking the avatar index already in use sends nothing.
    /// </summary>
    public static void ChangeUserAvatarRequest(int index)
    {
        if (index != GameManager.Player.Avatar)
        {
            NetworkRequests.ChangeUserAvatar(index);
        }
    }

    public static void ChangeUserAvatarCallback(int index)
    {
        GameManager.Player.Avatar = index;

        if (GameManager.ActualGameState == GameManager.GameState.Profile)
        {
            ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
        }
    }

    /// <summary>
    /// Compares against PlayerSettings, which starts null, so UpdateSettings must have stored
    /// settings before this runs.
    /// </summary>
    public static void ChangeBlockFriendRequestsRequest(bool block)
    {
        if (block != PlayerSettings.BlockFriendRequests)
        {
            NetworkRequests.BlockFriendList(block);
        }
    }

    public static void ChangeBlockMessagesRequest(bool block)
    {
        if (block != PlayerSettings.BlockMessages)
        {
            NetworkRequests.BlockMessages(block);
        }
    }

    /// <summary>
    /// Local only: saves the choice, updates the in-memory flag and asks GameManager to redo its
    /// low-end device setup.
    /// </summary>
    public static void ChangeGraphicsSettingsRequest(bool high)
    {
        PlayerPrefs.SetInt(GraphicsSettingsKey, high ? 1 : 0);
        PlayerSettings.HighGraphics = high;
        GameManager.SetupLowEndDevices();
    }

    public static void ChangeBlockFriendRequestsCallback(bool block)
    {
        PlayerSettings.BlockFriendRequests = block;

        if (GameManager.ActualGameState == GameManager.GameState.Profile)
        {
            ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
        }
    }

    public static void ChangeBlockMessagesCallback(bool block)
    {
        PlayerSettings.BlockMessages = block;

        if (GameManager.ActualGameState == GameManager.GameState.Profile)
        {
            ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
        }
    }

    public static void UpdateSettings(Settings settings)
    {
        // HighGraphics always comes from PlayerPrefs, not from the incoming settings. With no
        // saved value, it defaults to 0 (low) on a low-end device and 1 (high) otherwise.
        settings.HighGraphics = PlayerPrefs.GetInt(GraphicsSettingsKey, GameManager.LowEndDevice ? 0 : 1) == 1;
        PlayerSettings = settings;

        if (GameManager.ActualGameState == GameManager.GameState.Profile)
        {
            ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabStats();
        }
    }

    #endregion

    #region Classes

    /// <summary>
    /// Plain counters, filled in by whoever builds the object and passes it to a callback.
    /// </summary>
    public class Stats
    {
        public int StructureAmount;
        public int QuestAmount;
        public int TaskAmount;
        public int AchievementAmount;
        public int AnimalAmount;
        public int ExtensionAmount;
        public int DecorationAmount;
        public int FriendAmount;
    }

    public class Settings
    {
        public bool BlockFriendRequests;
        public bool BlockMessages;
        public bool HighGraphics;
    }

    #endregion
}
