/*
 * Fills the profile stats tab from GameManager.Player and StatsManager.ProfileStats, and handles
 * name and avatar changes by sending requests to StatsManager rather than changing the player
 * directly. The name input doubles as display and editor: it stays disabled and transparent until
 * the edit button is pressed, and the same button then submits. Open sets CurrentlyOpening for
 * half a second, which GUIProfileMenu checks before logging sound and music stats. Other buttons
 * open separate windows fetched through GameManager.GetGUIElement.
 */
using CircusCharacterManager = Characters.CircusCharacterManager;
using UnityEngine;

public class GUIProfileStats : GUIBase
{
    [SerializeField]
    private UILabel labelPlayerName;
    [SerializeField]
    private UILabel buttonLabelEditName;
    [SerializeField]
    private UIInput inputPlayerName;
    [SerializeField]
    private UISprite spritePlayerIcon;
    [SerializeField]
    private UILabel labelStatsStructure;
    [SerializeField]
    private UILabel labelStatsQuests;
    [SerializeField]
    private UILabel labelStatsTasks;
    [SerializeField]
    private UILabel labelStatsAchievements;
    [SerializeField]
    private UILabel labelStatsCharacters;
    [SerializeField]
    private UILabel labelStatsExtensions;
    [SerializeField]
    private UILabel labelStatsDecorations;
    [SerializeField]
    private UILabel labelStatsFriends;
    [SerializeField]
    private UILabel labelVersion;
    [SerializeField]
    private GameObject buttonChangeAccount;
    [SerializeField]
    private GameObject buttonMigrateAccount;
    [SerializeField]
    private GameObject buttonPortalDeleteAccount;

    /// <summary>
    /// Avatar index being browsed; OnClickChangeAvatar copies it from the player, and the arrows
    /// keep it in the range 0 to 9.
    /// </summary>
    private int newAvatarIndex { get; set; }
    public static bool CurrentlyOpening { get; set; }

    private void Awake()
    {
        // Validate is called for each character typed into the name field.
        inputPlayerName.onValidate += Validate;
        labelVersion.text = "v" + Application.version;
    }

    public override void Open()
    {
        base.Open();
        CurrentlyOpening = true;
        UpdateInfo();
        Invoke("Initialize", 0.5f);
    }

    private void Initialize()
    {
        CurrentlyOpening = false;
    }

    /// <summary>
    /// Returns the character to accept it, or char.MinValue to reject it. Letters, digits,
    /// underscore, hyphen and space pass, so "A_b-1 2" is kept whole while the dot in "a.b" is
    /// dropped.
    /// </summary>
    private char Validate(string text, int pos, char ch)
    {
        if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' || ch == ' ')
        {
            return ch;
        }

        return char.MinValue;
    }

    public void UpdateInfo()
    {
        labelPlayerName.text = GameManager.Player.Name;
        inputPlayerName.value = GameManager.Player.Name;
        EnableDisableNameInputField(false);
        // Avatar is padded to two digits, e.g. 3 gives avatar_03.
        spritePlayerIcon.spriteName = "avatar_" + GameManager.Player.Avatar.ToString("00");
        buttonLabelEditName.text = TranslationManager.GetTranslation("profile_changeName");
        labelStatsStructure.text = StatsManager.ProfileStats.StructureAmount.ToString();
        labelStatsQuests.text = StatsManager.ProfileStats.QuestAmount.ToString();
        labelStatsTasks.text = StatsManager.ProfileStats.TaskAmount.ToString();
        labelStatsAchievements.text = StatsManager.ProfileStats.AchievementAmount.ToString();
        labelStatsCharacters.text = CircusCharacterManager.GetNumberOfCharacters().ToString();
        labelStatsExtensions.text = StatsManager.ProfileStats.ExtensionAmount.ToString();
        labelStatsDecorations.text = StatsManager.ProfileStats.DecorationAmount.ToString();
        labelStatsFriends.text = StatsManager.ProfileStats.FriendAmount.ToString();
        // Account buttons are reset on every update, leaving only the change-account button shown.
        buttonPortalDeleteAccount.SetActive(false);
        buttonMigrateAccount.SetActive(false);
        buttonChangeAccount.SetActive(true);
    }

    public void OnClickChangeName()
    {
        // The input's enabled state is the button's mode: disabled means the next click starts
        // editing, enabled means it submits.
        if (!inputPlayerName.enabled)
        {
            EnableDisableNameInputField(true);
            buttonLabelEditName.text = TranslationManager.GetTranslation("profile_saveName");
        }
        else
        {
            SubmitPlayerName();
        }
    }

    public void SubmitPlayerName()
    {
        EnableDisableNameInputField(false);
        // The field is locked before the request is sent, and labelPlayerName is not changed here;
        // UpdateInfo reads the name from GameManager.Player.
        StatsManager.ChangeUserNameRequest(inputPlayerName.value);
        buttonLabelEditName.text = TranslationManager.GetTranslation("profile_changeName");
    }

    public void OnClickChangeAvatar()
    {
        newAvatarIndex = GameManager.Player.Avatar;
    }

    public void OnClickChangeAvatarForward()
    {
        // Wraps forward from 9 to 0 and sends a request on every step, not only on a final choice.
        newAvatarIndex = newAvatarIndex < 9 ? newAvatarIndex + 1 : 0;
        StatsManager.ChangeUserAvatarRequest(newAvatarIndex);
    }

    public void OnClickChangeAvatarBack()
    {
        // Wraps back from 0 to 9, again sending a request on each click.
        newAvatarIndex = newAvatarIndex > 0 ? newAvatarIndex - 1 : 9;
        StatsManager.ChangeUserAvatarRequest(newAvatarIndex);
    }

    public void OnClickAudioSettings()
    {
        var guiAdvancedSettings = GameManager.GetGUIElement(typeof(GUIAdvancedSettings));
        guiAdvancedSettings.Open();
    }

    public void OnClickChangePassword()
    {
        var guiChangePassword = GameManager.GetGUIElement(typeof(GUIChangePassword));
        guiChangePassword.Open();
    }

    public void OnClickChangeAccount()
    {
        var guiChangeAccount = GameManager.GetGUIElement(typeof(GUIChangeAccount));
        guiChangeAccount.Open();
    }

    public void OnClickPortalDeleteAccount()
    {
    }

    private void EnableDisableNameInputField(bool fieldIsEnabled)
    {
        if (fieldIsEnabled)
        {
            inputPlayerName.enabled = true;
            // Only alpha changes: the label keeps its colour, fully opaque while editing and fully
            // transparent otherwise.
            inputPlayerName.label.color = new Color(inputPlayerName.label.color.r, inputPlayerName.label.color.g, inputPlayerName.label.color.b, 1);
            inputPlayerName.isSelected = true;
        }
        else
        {
            inputPlayerName.enabled = false;
            inputPlayerName.label.color = new Color(inputPlayerName.label.color.r, inputPlayerName.label.color.g, inputPlayerName.label.color.b, 0);
            inputPlayerName.isSelected = false;
        }
    }
}
