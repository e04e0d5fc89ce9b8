/*
 * Decides which single in-game tip the shared notice window shows, and what happens when the
 * player confirms or dismisses it. Each Notice has an enabled flag and a cooldown in seconds. The
 * flag comes from the server through GetNoticesCallback or from SetState. FixedUpdate counts
 * cooldowns down and, about once a second, UpdateNotices opens the window for an enabled notice
 * whose cooldown has run out and whose game condition holds, or hides it when that no longer
 * applies. DoNoticeAction and DissmissNotice log a stat, act and set a fresh cooldown. Cooldowns
 * persist per player in PlayerPrefs via Save and Load, and every static member works through
 * Instance, which Awake assigns.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoticeManager : MonoBehaviour
{
    /// <summary>
    /// Seconds left before each notice may be shown again. A missing key counts as 0, so that
    /// notice is eligible at once. Only positive values are counted down, and this is the only
    /// dictionary Save writes.
    /// </summary>
    private Dictionary<Notice, float> noticeCooldown;

    /// <summary>
    /// Enabled flag per notice. A missing key reads as enabled, except AllDisabled, which reads as
    /// false. The flags are filled from the server and by SetState, and are not part of the
    /// PlayerPrefs save.
    /// </summary>
    private Dictionary<Notice, bool> noticeState;

    /// <summary>
    /// Part of the PlayerPrefs key for cooldowns; 1f prints as 1, so changing this value makes Load
    /// ignore cooldowns saved under the old key.
    /// </summary>
    private static float version;

    /// <summary>
    /// Runtime-only switch set by TotallyDisableNotifications; while it is true, FixedUpdate hides
    /// the window and UpdateNotices shows nothing.
    /// </summary>
    private bool totallyDisabled;

    /// <summary>
    /// Assigned in Awake; every static method dereferences it, so none of them may run before this
    /// component has woken.
    /// </summary>
    public static NoticeManager Instance
    {
        get;
        set;
    }

    /// <summary>
    /// Seconds until the next UpdateNotices pass. Awake starts it at 3, each pass resets it to 1,
    /// and a confirm or dismiss sets it to 2.
    /// </summary>
    public float UpdateTimer
    {
        get;
        set;
    }

    static NoticeManager()
    {
        NoticeManager.version = 1f;
    }

    public NoticeManager()
    {
    }

    /// <summary>
    /// Handles the player closing a notice without acting. Apart from AllDisabled, which only
    /// resets the timer, each notice gets a stat ending in _CANCELED and a cooldown longer than the
    /// one DoNoticeAction sets; for example, Customer waits 10800 s (3 hours) here against 600 s
    /// there. The cases that also call SetState(false, true, true) switch the notice off, save and
    /// report it to the server, so UpdateNotices skips it until its flag is set back to true.
    /// </summary>
    public static void DissmissNotice(NoticeManager.Notice notice)
    {
        if (notice != NoticeManager.Notice.AllDisabled)
        {
            NetworkRequests.SaveStat(string.Concat(notice.ToString(), "_CANCELED"), 1);
        }
        switch (notice)
        {
        case NoticeManager.Notice.Showtime:
            {
                // 1200 s is 20 minutes.
                NoticeManager.SetCooldown(notice, 1200f);
                break;
            }
        case NoticeManager.Notice.Field_Ready:
            {
                NoticeManager.SetCooldown(notice, 10800f);
                NoticeManager.SetState(notice, false, true, true);
                break;
            }
        case NoticeManager.Notice.Production_Ready:
            {
                NoticeManager.SetCooldown(notice, 10800f);
                NoticeManager.SetState(notice, false, true, true);
                break;
            }
        case NoticeManager.Notice.Field_Empty:
            {
                NoticeManager.SetCooldown(notice, 10800f);
                NoticeManager.SetState(notice, false, true, true);
                break;
            }
        case NoticeManager.Notice.No_Production:
            {
                NoticeManager.SetCooldown(notice, 10800f);
                NoticeManager.SetState(notice, false, true, true);
                break;
            }
        case NoticeManager.Notice.Customer:
            {
                NoticeManager.SetCooldown(notice, 10800f);
                break;
            }
        case NoticeManager.Notice.Wholesale_Customer:
            {
                // 21600 s is 6 hours.
                NoticeManager.SetCooldown(notice, 21600f);
                break;
            }
        case NoticeManager.Notice.Decorations:
            {
                NoticeManager.SetCooldown(notice, 10800f);
                NoticeManager.SetState(notice, false, true, true);
                break;
            }
        case NoticeManager.Notice.Dolphin_Show:
            {
                // 172800 s is 48 hours, the same as the setup hint below.
                NoticeManager.SetCooldown(notice, 172800f);
                break;
            }
        case NoticeManager.Notice.NoticesSetupHint:
            {
                NoticeManager.SetCooldown(notice, 172800f);
                NoticeManager.SetState(notice, false, true, true);
                break;
            }
        }
        // Postpones the next UpdateNotices pass to about 2 seconds from now, instead of waiting
        // out the current 1-second timer.
        NoticeManager.Instance.UpdateTimer = 2f;
    }

    /// <summary>
    /// Runs the action behind a notice the player confirmed. It records a _CONFIRMED stat (not for
    /// AllDisabled), then looks up a target building or menu and, only when one exists, moves the
    /// camera there or opens it. The cooldown is set whether or not a target was found, so a stale
    /// notice still waits; Field_Ready, for example, waits 900 s (15 minutes).
    /// </summary>
    public static void DoNoticeAction(NoticeManager.Notice notice)
    {
        Building field = null;
        Building building = null;
        if (notice != NoticeManager.Notice.AllDisabled)
        {
            NetworkRequests.SaveStat(string.Concat(notice.ToString(), "_CONFIRMED"), 1);
        }
        switch (notice)
        {
        case NoticeManager.Notice.Showtime:
            {
                // Stores a flag in PlayerPrefs under activateCircusShowPopup before the camera
                // call; the 30 s cooldown is the shortest any case sets.
                PlayerPrefs.SetInt("activateCircusShowPopup", 1);
                Characters.CircusCharacterManager.CheckForCameraMovementBackToCircus(0f);
                NoticeManager.SetCooldown(notice, 30f);
                break;
            }
        case NoticeManager.Notice.Field_Ready:
            {
                field = ProductionManager.GetAnyFieldReadyToCollect();
                if (field != null)
                {
                    GameManager.MoveCameraToBuilding(field, 5.25f, false);
                }
                NoticeManager.SetCooldown(notice, 900f);
                break;
            }
        case NoticeManager.Notice.Production_Ready:
            {
                building = ProductionManager.GetAnyProductionBuildingReadyToCollect();
                if (building != null)
                {
                    GameManager.MoveCameraToBuilding(building, 5.25f, false);
                }
                NoticeManager.SetCooldown(notice, 900f);
                break;
            }
        case NoticeManager.Notice.Field_Empty:
            {
                // The empty-field and idle-production cases open the building through
                // BuildingClick rather than only moving the camera, and use a 600 s (10 minute)
                // cooldown.
                field = ProductionManager.GetAnyFieldReadyToProduce();
                if (field != null)
                {
                    GameManager.BuildingClick(field, false);
                }
                NoticeManager.SetCooldown(notice, 600f);
                break;
            }
        case NoticeManager.Notice.No_Production:
            {
                building = ProductionManager.GetAnyProductionBuildingReadyToProduce(-1, null);
                if (building != null)
                {
                    GameManager.BuildingClick(building, false);
                }
                NoticeManager.SetCooldown(notice, 600f);
                break;
            }
        case NoticeManager.Notice.Customer:
            {
                if (TradingManager.CountTrucksWaiting > 0)
                {
                    TradingManager.InitializeMenu(false);
                }
                NoticeManager.SetCooldown(notice, 600f);
                break;
            }
        case NoticeManager.Notice.Wholesale_Customer:
            {
                if (WholesaleCustomerManager.IstWholesaleCustomerAvailable())
                {
                    WholesaleCustomerManager.MoveCamToWholesaleCustomer();
                }
                // 9000 s is 2.5 hours.
                NoticeManager.SetCooldown(notice, 9000f);
                break;
            }
        case NoticeManager.Notice.Decorations:
            {
                building = DecorationManager.IsAnyDecorationReadyToCollect();
                if (building != null)
                {
                    GameManager.MoveCameraToBuilding(building, 5.25f, false);
                }
                NoticeManager.SetCooldown(notice, 1200f);
                break;
            }
        case NoticeManager.Notice.Dolphin_Show:
            {
                if (DolphinShowManager.IsShowUnlockedAndCollectingItems)
                {
                    // Passes 9 here where the other camera moves pass 5.25.
                    GameManager.MoveCameraToBuilding(BuildingDolphinShow.Instance, 9f, false);
                    // Unity's Invoke calls the building's Action method by name after a delay of
                    // CameraMoveToBuildingSpeed seconds, not in the same frame as the camera call.
                    BuildingDolphinShow.Instance.Invoke("Action", GameManager.instance.CameraMoveToBuildingSpeed);
                }
                // 43200 s is 12 hours.
                NoticeManager.SetCooldown(notice, 43200f);
                break;
            }
        case NoticeManager.Notice.NoticesSetupHint:
            {
                // Opens the profile menu, then initializes it on the Notices tab; the hint then
                // rests for 86400 s (24 hours).
                GameManager.OpenProfileMenu();
                ProfileManager.Initialize(ProfileManager.ProfileTab.Notices);
                NoticeManager.SetCooldown(notice, 86400f);
                break;
            }
        }
        NoticeManager.Instance.UpdateTimer = 2f;
    }

    /// <summary>
    /// Returns the remaining seconds, or 0 for a notice that was never given a cooldown, which
    /// makes it eligible. The value can be slightly negative, because FixedUpdate subtracts a full
    /// step from the last positive value.
    /// </summary>
    public static float GetCooldown(NoticeManager.Notice notice)
    {
        if (NoticeManager.Instance.noticeCooldown.ContainsKey(notice))
        {
            return NoticeManager.Instance.noticeCooldown[notice];
        }
        return 0f;
    }

    /// <summary>
    /// A notice with no stored flag counts as enabled. AllDisabled counts as false, so with no
    /// stored data all notices may show.
    /// </summary>
    public static bool GetState(NoticeManager.Notice notice)
    {
        if (NoticeManager.Instance.noticeState.ContainsKey(notice))
        {
            return NoticeManager.Instance.noticeState[notice];
        }
        if (notice == NoticeManager.Notice.AllDisabled)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True hides the window through Hide(false); false shows it again. Neither call changes any
    /// notice state or cooldown.
    /// </summary>
    public static void HideNoticeWindow(bool hidden)
    {
        if (hidden)
        {
            GUINoticeWindow.Hide(false);
            return;
        }
        GUINoticeWindow.Show();
    }

    /// <summary>
    /// Applies notice flags from a server response. Each entry of the tipSettings array has a type
    /// string matching a Notice name and a setting int. Entries with an unknown or null type are
    /// skipped, and a response without tipSettings changes nothing. SetState is called with
    /// saveSettings and sendSaveStatRequest both false, so applying the server's values neither
    /// writes PlayerPrefs nor sends stats or settings back.
    /// </summary>
    public static void GetNoticesCallback(JsonWorkaround.JsonObject data)
    {
        if (data.ContainsKey("tipSettings"))
        {
            foreach (JsonWorkaround.JsonObject tipSetting in data.GetArray("tipSettings"))
            {
                string type = tipSetting.GetString("type");
                // Only 1 means enabled: setting 1 gives true, while 0 or 2 give false.
                bool value = tipSetting.GetInt("setting").Value != 1 ? false : true;
                if (type != null)
                {
                    if (type == "Showtime")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Showtime, value, false, false);
                        continue;
                    }
                    else if (type == "Field_Ready")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Field_Ready, value, false, false);
                        continue;
                    }
                    else if (type == "Production_Ready")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Production_Ready, value, false, false);
                        continue;
                    }
                    else if (type == "Field_Empty")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Field_Empty, value, false, false);
                        continue;
                    }
                    else if (type == "No_Production")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.No_Production, value, false, false);
                        continue;
                    }
                    else if (type == "NoticesSetupHint")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.NoticesSetupHint, value, false, false);
                        continue;
                    }
                    else if (type == "Dolphin_Show")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Dolphin_Show, value, false, false);
                        continue;
                    }
                    else if (type == "Wholesale_Customer")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Wholesale_Customer, value, false, false);
                        continue;
                    }
                    else if (type == "Decorations")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Decorations, value, false, false);
                        continue;
                    }
                    else if (type == "Customer")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.Customer, value, false, false);
                        continue;
                    }
                    else if (type == "AllDisabled")
                    {
                        NoticeManager.SetState(NoticeManager.Notice.AllDisabled, value, false, false);
                        continue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores only cooldowns, from the key noticesCooldown_&lt;version&gt;_&lt;player ID&gt;; for
    /// player 42 that is noticesCooldown_1_42. With statesOnly true, or when the key is absent,
    /// nothing changes, and the flags come from the server instead. The stored dictionary replaces
    /// the current one wholesale.
    /// </summary>
    public static void Load(bool statesOnly = false)
    {
        if (!statesOnly && PlayerPrefs.HasKey(string.Concat(new object[] { "noticesCooldown_", NoticeManager.version, "_", GameManager.Player.ID })))
        {
            // Json.NET reads the dictionary keys back from the Notice names that Save wrote.
            NoticeManager.Instance.noticeCooldown = JsonConvert.DeserializeObject<Dictionary<NoticeManager.Notice, float>>(PlayerPrefs.GetString(string.Concat(new object[] { "noticesCooldown_", NoticeManager.version, "_", GameManager.Player.ID })));
        }
    }

    /// <summary>
    /// Opens the Notices tab of the profile menu GUI element.
    /// </summary>
    public static void OpenSettings()
    {
        (GameManager.GetGUIElement(typeof(GUIProfileMenu)) as GUIProfileMenu).OpenTabNotices();
    }

    /// <summary>
    /// Writes the cooldown dictionary as JSON under the same per-player key Load reads. Before the
    /// game is initialized it returns without writing, and enabled flags are not saved here. It is
    /// called from OnDestroy and from SetState when saveSettings is true.
    /// </summary>
    public static void Save()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }
        // Json.NET writes the enum keys as their names, such as Showtime, which Load parses back.
        string json = JsonConvert.SerializeObject(NoticeManager.Instance.noticeCooldown);
        PlayerPrefs.SetString(string.Concat(new object[] { "noticesCooldown_", NoticeManager.version, "_", GameManager.Player.ID }), json);
        // Flushes PlayerPrefs to disk now rather than leaving it to Unity's own save.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Inserts or overwrites the cooldown; 0 seconds makes the notice eligible on the next pass.
    /// </summary>
    public static void SetCooldown(NoticeManager.Notice notice, float seconds)
    {
        if (NoticeManager.Instance.noticeCooldown.ContainsKey(notice))
        {
            NoticeManager.Instance.noticeCooldown[notice] = seconds;
            return;
        }
        NoticeManager.Instance.noticeCooldown.Add(notice, seconds);
    }

    /// <summary>
    /// Sets a notice's enabled flag. While GUIProfileNotices reports it is opening, the call
    /// returns with nothing changed. When an existing flag changes, the cooldown drops to 0, so a
    /// re-enabled notice can appear on the next pass. The _Setup_ON or _Setup_OFF stat goes out on
    /// a change or on the first value for that notice, while SetTipSetting goes out on every call
    /// with sendSaveStatRequest true, changed or not. saveSettings only triggers Save, which stores
    /// cooldowns.
    /// </summary>
    public static void SetState(NoticeManager.Notice notice, bool enabled, bool saveSettings = false, bool sendSaveStatRequest = true)
    {
        if (GUIProfileNotices.CurrentlyOpening)
        {
            return;
        }
        if (NoticeManager.Instance.noticeState.ContainsKey(notice))
        {
            if (NoticeManager.Instance.noticeState[notice] != enabled)
            {
                NoticeManager.SetCooldown(notice, 0f);
                if (sendSaveStatRequest)
                {
                    NetworkRequests.SaveStat(string.Concat(notice.ToString(), "_Setup_", (enabled ? "ON" : "OFF")), 1);
                }
            }
            NoticeManager.Instance.noticeState[notice] = enabled;
        }
        else
        {
            NoticeManager.Instance.noticeState.Add(notice, enabled);
            if (sendSaveStatRequest)
            {
                NetworkRequests.SaveStat(string.Concat(notice.ToString(), "_Setup_", (enabled ? "ON" : "OFF")), 1);
            }
        }
        if (sendSaveStatRequest)
        {
            // The server receives the Notice name with 1 for enabled and 0 for disabled, the same
            // encoding GetNoticesCallback reads back.
            NetworkRequests.SetTipSetting(notice.ToString(), (enabled ? 1 : 0));
        }
        if (saveSettings)
        {
            NoticeManager.Save();
        }
    }

    /// <summary>
    /// Sets the runtime-only off switch; it is neither saved nor sent to the server.
    /// </summary>
    public void TotallyDisableNotifications(bool disabled)
    {
        this.totallyDisabled = disabled;
    }

    /// <summary>
    /// Creates empty dictionaries, so until Load or GetNoticesCallback fills them every notice is
    /// enabled with no cooldown. The first pass waits 3 s of counted fixed steps.
    /// </summary>
    private void Awake()
    {
        NoticeManager.Instance = this;
        this.UpdateTimer = 3f;
        this.noticeState = new Dictionary<NoticeManager.Notice, bool>();
        this.noticeCooldown = new Dictionary<NoticeManager.Notice, float>();
    }

    /// <summary>
    /// Runs every physics step. Nothing happens before the game is initialized or while a friend's
    /// place is being visited, so cooldowns pause then. They keep running while the left HUD is
    /// hidden, which only stops notices from being shown.
    /// </summary>
    private void FixedUpdate()
    {
        if (!GameManager.GameInitialized)
        {
            return;
        }
        if (GameManager.ActualVisitedFriendID.HasValue)
        {
            return;
        }
        // Iterates a copy, because assigning values in noticeCooldown while enumerating it would
        // invalidate the enumerator.
        Dictionary<NoticeManager.Notice, float> notices = new Dictionary<NoticeManager.Notice, float>(this.noticeCooldown);
        foreach (KeyValuePair<NoticeManager.Notice, float> notice in notices)
        {
            // A cooldown stops at the first step that takes it to 0 or below; for example, 0.01
            // minus a 0.02 s step leaves -0.01, which then stays.
            if (notice.Value <= 0f)
            {
                continue;
            }
            this.noticeCooldown[notice.Key] = notice.Value - Time.fixedDeltaTime;
        }
        if (GameManager.LeftHUDHidden)
        {
            return;
        }
        // The AllDisabled flag, the runtime switch or a playing dolphin show each hide whatever
        // notice is open, not only one tied to the show.
        if (NoticeManager.GetState(NoticeManager.Notice.AllDisabled) || this.totallyDisabled || DolphinShowManager.Instance.ShowIsPlaying)
        {
            if (GUINoticeWindow.IsActive)
            {
                GUINoticeWindow.Hide(true);
            }
            return;
        }
        // A timer already at or below 0 runs a pass at once. Otherwise it counts down; with a 0.02
        // s step, a 1 s timer runs a pass every 50 steps.
        if (this.UpdateTimer <= 0f)
        {
            this.UpdateTimer = 1f;
            this.UpdateNotices();
            return;
        }
        this.UpdateTimer -= Time.fixedDeltaTime;
        if (this.UpdateTimer <= 0f)
        {
            this.UpdateTimer = 1f;
            this.UpdateNotices();
        }
    }

    /// <summary>
    /// Saves cooldowns when the component is destroyed; Save does nothing if the game was never
    /// initialized.
    /// </summary>
    private void OnDestroy()
    {
        NoticeManager.Save();
    }

    /// <summary>
    /// Checks every notice once, in the order Showtime, Field_Ready, Production_Ready, Field_Empty,
    /// No_Production, Customer, Wholesale_Customer, Decorations, Dolphin_Show, NoticesSetupHint. A
    /// notice that is enabled and off cooldown opens the window only when the window is inactive
    /// and the notice's game condition holds. If the window shows this notice, it is hidden once
    /// the condition fails or the notice is disabled. Because each Initialize needs an inactive
    /// window, a notice already on screen keeps its place until it is hidden.
    /// </summary>
    private void UpdateNotices()
    {
        if (this.totallyDisabled)
        {
            return;
        }
        Notice notice = Notice.Showtime;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && CircusShowManager.ReadyToStart())
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            // Equivalent to activeNotice == notice. HasValue is needed because a null value
            // defaults to Showtime, the first enum member, and would otherwise match.
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && !CircusShowManager.ReadyToStart())
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Field_Ready;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && ProductionManager.GetAnyFieldReadyToCollect() != null)
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && ProductionManager.GetAnyFieldReadyToCollect() == null)
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Production_Ready;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && ProductionManager.GetAnyProductionBuildingReadyToCollect() != null)
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && ProductionManager.GetAnyProductionBuildingReadyToCollect() == null)
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Field_Empty;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && ProductionManager.GetAnyFieldReadyToProduce() != null)
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && ProductionManager.GetAnyFieldReadyToProduce() == null)
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.No_Production;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && ProductionManager.GetAnyProductionBuildingReadyToProduce(-1, null) != null)
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && ProductionManager.GetAnyProductionBuildingReadyToProduce(-1, null) == null)
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Customer;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && TradingManager.CountTrucksWaiting > 0)
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && TradingManager.CountTrucksWaiting == 0)
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Wholesale_Customer;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && WholesaleCustomerManager.IstWholesaleCustomerAvailable())
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && !WholesaleCustomerManager.IstWholesaleCustomerAvailable())
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Decorations;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && DecorationManager.IsAnyDecorationReadyToCollect())
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && !DecorationManager.IsAnyDecorationReadyToCollect())
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.Dolphin_Show;
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && DolphinShowManager.IsShowUnlockedAndCollectingItems)
        {
            GUINoticeWindow.Initialize(notice);
        }
        else if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && !DolphinShowManager.IsShowUnlockedAndCollectingItems)
            {
                GUINoticeWindow.Hide(true);
            }
        }
        else if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
        notice = Notice.NoticesSetupHint;
        // The setup hint appears only at player level 4 or higher and is hidden again below 4; the
        // returns only end the method, since this is the last check.
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && !GUINoticeWindow.IsActive && GameManager.Player.Level >= 4)
        {
            GUINoticeWindow.Initialize(notice);
            return;
        }
        if (NoticeManager.GetState(notice) && NoticeManager.GetCooldown(notice) <= 0f && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false) && GameManager.Player.Level < 4)
            {
                GUINoticeWindow.Hide(true);
                return;
            }
        }
        if (!NoticeManager.GetState(notice) && GUINoticeWindow.IsActive)
        {
            Notice? activeNotice = GUINoticeWindow.Notice;
            if ((activeNotice.GetValueOrDefault() == notice ? activeNotice.HasValue : false))
            {
                GUINoticeWindow.Hide(true);
            }
        }
    }

    /// <summary>
    /// The names double as stat prefixes, as the server's tipSettings type strings and as JSON keys
    /// of saved cooldowns, so renaming a member breaks all three. Showtime is 0, the value a null
    /// GUINoticeWindow.Notice turns into through GetValueOrDefault.
    /// </summary>
    public enum Notice
    {
        Showtime,
        Field_Ready,
        Production_Ready,
        Field_Empty,
        No_Production,
        NoticesSetupHint,
        Dolphin_Show,
        Wholesale_Customer,
        Decorations,
        Customer,
        /// <summary>
        /// Switch for all notices, stored like the others but read with default false, and given no
        /// action or cooldown in either switch statement.
        /// </summary>
        AllDisabled
    }
}
