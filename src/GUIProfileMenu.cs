/*
 * Drives the profile window: it mirrors the sound and music volumes in two toggles, turns toggle
 * changes into volume changes and logged stats, and switches between four tabs. Tab clicks go
 * through ProfileManager.Initialize with a tab value, while the OpenTab methods set the header,
 * close the other three GUIBase tabs and open one, and the ChangeTab methods only switch the
 * matching overlay objects. OnClickClose closes every tab before the window itself and then zeroes
 * NoticeManager's update timer.
 */
using UnityEngine;

public class GUIProfileMenu : GUIBase
{
    [SerializeField]
    private GameObject buttonChangeAccount;
    [SerializeField]
    private GameObject buttonChangeName;
    [SerializeField]
    private GameObject buttonChangePassword;
    [SerializeField]
    private GameObject tabOverlayStats;
    [SerializeField]
    private GameObject tabOverlayAchievements;
    [SerializeField]
    private GameObject tabOverlayHighscore;
    [SerializeField]
    private GameObject tabOverlayNotices;
    [SerializeField]
    private GUIBase tabStats;
    [SerializeField]
    private GUIBase tabAchievements;
    [SerializeField]
    private GUIBase tabHighscore;
    [SerializeField]
    private GUIBase tabNotices;
    [SerializeField]
    private UILabel labelHeader;
    [SerializeField]
    private GameObject buttonCouponRedeem;
    [SerializeField]
    private UIToggle toggleSound;
    [SerializeField]
    private UIToggle toggleMusic;

	public override void Open()
    {
        base.Open();
        // A volume counts as on when it is above Mathf.Epsilon, so 0 shows as off and any positive
        // volume as on.
        toggleSound.value = AudioManager.GetSoundVolume() > Mathf.Epsilon;
        toggleMusic.value = AudioManager.GetMusicVolume() > Mathf.Epsilon;
    }

    /// <summary>
    /// forcedValue lets a caller set the toggle first; with null the toggle's current value is
    /// used. The stat is skipped before the game is initialized and while
    /// GUIProfileStats.CurrentlyOpening is set. Volume is only ever set to 0 or 1, and only when
    /// the stored value differs: a stored 0.5 with the toggle on gives |0.5 - 1| &gt; 0, so it
    /// becomes 1.
    /// </summary>
    public void OnClickChangeSound(bool? forcedValue = null)
    {
        if (forcedValue.HasValue)
        {
            toggleSound.value = forcedValue.Value;
        }

        if (GameManager.GameInitialized && !GUIProfileStats.CurrentlyOpening)
        {
            // The stat name carries the player level, e.g. level 12 with sound on logs
            // Sound_ON_Level_12 with value 1.
            NetworkRequests.SaveStat((toggleSound.value) ? "Sound_ON_Level_" + GameManager.Player.Level : "Sound_OFF_Level_" + GameManager.Player.Level, 1);
        }

        float newVolume = (toggleSound.value) ? 1f : 0f;

        if (Mathf.Abs(AudioManager.GetSoundVolume() - newVolume) > 0f)
        {
            AudioManager.ChangeSoundVolume(newVolume);
        }
    }

    /// <summary>
    /// Same flow as OnClickChangeSound, but after a volume change with music on, PlayClip is called
    /// when the playlist manager reports a clip playing.
    /// </summary>
    public void OnClickChangeMusic(bool? forcedValue = null)
    {
        if (forcedValue.HasValue)
        {
            toggleMusic.value = forcedValue.Value;
        }

        if (GameManager.GameInitialized && !GUIProfileStats.CurrentlyOpening)
        {
            NetworkRequests.SaveStat((toggleMusic.value) ? "Music_ON_Level_" + GameManager.Player.Level : "Music_OFF_Level_" + GameManager.Player.Level, 1);
        }

        float newVolume = (toggleMusic.value) ? 1f : 0f;

        if (Mathf.Abs(AudioManager.GetMusicVolume() - newVolume) > 0f)
        {
            AudioManager.ChangeMusicVolume(newVolume);
            if (toggleMusic.value && AudioPlaylistManager.IsPlayingClip)
            {
                AudioPlaylistManager.PlayClip();
            }
        }
    }

    public void OnClickRedeem()
    {
        var redeemCodePopup = GameManager.GetGUIElement<GuiRedeemCodePopup>();
        redeemCodePopup.Initialize();
    }

    public void OnClickClose()
    {
        CloseAllTabs();
        GameManager.CloseOpenWindow();
        NoticeManager.Instance.UpdateTimer = 0.0f;
    }

    /// <summary>
    /// The tab handlers do not open tabs themselves; they pass the chosen tab to
    /// ProfileManager.Initialize.
    /// </summary>
    public void OnClickHighscore()
    {
        ProfileManager.Initialize(ProfileManager.ProfileTab.Highscore);
    }

    public void OnClickAchievements()
    {
        ProfileManager.Initialize(ProfileManager.ProfileTab.Achievement);
    }

    public void OnClickStats()
    {
        ProfileManager.Initialize(ProfileManager.ProfileTab.Stats);
    }

    public void OnClickNotices()
    {
        ProfileManager.Initialize(ProfileManager.ProfileTab.Notices);
    }


    // Tabs for editor availability, because the Parent-Panel hasn't got a script
    public void ChangeTabToHighscore()
    {
        tabOverlayNotices.SetActive(false);
        tabOverlayStats.SetActive(false);
        tabOverlayAchievements.SetActive(false);
        tabOverlayHighscore.SetActive(true);
    }

    public void ChangeTabToAchievements()
    {
        tabOverlayNotices.SetActive(false);
        tabOverlayStats.SetActive(false);
        tabOverlayAchievements.SetActive(true);
        tabOverlayHighscore.SetActive(false);
    }

    public void ChangeTabToStats()
    {
        tabOverlayNotices.SetActive(false);
        tabOverlayStats.SetActive(true);
        tabOverlayAchievements.SetActive(false);
        tabOverlayHighscore.SetActive(false);
    }

    public void ChangeTabToNotices()
    {
        tabOverlayNotices.SetActive(true);
        tabOverlayStats.SetActive(false);
        tabOverlayAchievements.SetActive(false);
        tabOverlayHighscore.SetActive(false);
    }

    // Open specific tab
    public void OpenTabStats()
    {
        // Each OpenTab method closes the other three tabs and opens its own; the order of calls
        // differs between them, but each opens exactly one tab.
        labelHeader.text = TranslationManager.GetTranslation("profile_statsHead");
        tabAchievements.Close();
        tabNotices.Close();
        tabHighscore.Close();
        tabStats.Open();
    }

    public void OpenTabAchievements()
    {
        labelHeader.text = TranslationManager.GetTranslation("profile_achievementsHead");
        tabAchievements.Open();
        tabNotices.Close();
        tabHighscore.Close();
        tabStats.Close();
    }

    public void OpenTabHighscore()
    {
        labelHeader.text = TranslationManager.GetTranslation("profile_highscoreHead");
        tabAchievements.Close();
        tabNotices.Close();
        tabHighscore.Open();
        tabStats.Close();
    }

    public void OpenTabNotices()
    {
        labelHeader.text = TranslationManager.GetTranslation("profile_notices");
        tabNotices.Open();
        tabAchievements.Close();
        tabHighscore.Close();
        tabStats.Close();
    }

    // Close all tabs
    public void CloseAllTabs()
    {
        // An empty header goes with no tab being open.
        labelHeader.text = string.Empty;
        tabAchievements.Close();
        tabNotices.Close();
        tabHighscore.Close();
        tabStats.Close();
    }

    public void SetCouponButton()
    {
        // The redeem button is visible only while SpecialOfferManager's promo flag is true.
        if (SpecialOfferManager.ComputerBildPromoActive)
        {
            buttonCouponRedeem.SetActive(true);
        }
        else
        {
            buttonCouponRedeem.SetActive(false);
        }
    }

    private void Awake()
    {
    }
}
