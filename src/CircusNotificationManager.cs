/*
 * Schedules local notifications when the app pauses, loses focus or quits, and cancels them all
 * when the app comes back. Building completions, play reminders and a friend-visit reminder are
 * scheduled through a notification module registered in Awake. Per-player on/off settings are
 * stored as JSON in PlayerPrefs. They load through OnFinishedLoading, or lazily on the first
 * update, and default to all on. The _scheduling flag makes pause, focus loss and quit schedule
 * only once between resumes.
 */
using System;
using System.Collections.Generic;
using Circus.Tutorials;
using JsonWorkaround;
using UnityEngine;

using Alvario.Modules.Core;
using Alvario.Modules.Notifications;

public class CircusNotificationManager : MonoBehaviour
{
    /// <summary>
    /// Request codes 100 to 109 are building slots, matching i + 100 in
    /// UpdateBuildingNotifications. The last three identify the reminders.
    /// </summary>
    private enum NotificationCodes
    {
        BuildingComplete1 = 100,
        BuildingComplete2 =101,
        BuildingComplete3 = 102,
        BuildingComplete4 = 103,
        BuildingComplete5 = 104,
        BuildingComplete6 = 105,
        BuildingComplete7 = 106,
        BuildingComplete8 = 107,
        BuildingComplete9 = 108,
        BuildingComplete10 = 109,
        Reminder = 110,
        FriendReminder = 111,
        Reminder2Weeks = 112
    }

    private static CircusNotificationManager _instance;

    private INotificationModule _notificationModule;

    private JsonObject _notificationSettings;

    /// <summary>
    /// Set after a schedule and cleared on resume. When pause and focus loss arrive together, only
    /// the first one schedules.
    /// </summary>
    private bool _scheduling;

    const int PlayReminderTime = 24;

    /// <summary>
    /// Fourteen days, that is 336 hours.
    /// </summary>
    const int PlayReminder2WeeksTime = 24 * 14;
    
    /// <summary>
    /// Gets the main instance
    /// </summary>
    public static CircusNotificationManager Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            
            // Uses an instance already in the scene if there is one. Otherwise it creates a
            // GameObject named after the class, and in both cases the object is kept across scene
            // loads.
            _instance = FindObjectOfType(typeof(CircusNotificationManager)) as CircusNotificationManager
                        ?? new GameObject(typeof(CircusNotificationManager).Name).AddComponent<CircusNotificationManager>();
            DontDestroyOnLoad(_instance.gameObject);
            return _instance;
        }
    }

    /// <summary>
    /// Callers add "_" and the player ID again. Example: for player ID 42 the stored key is
    /// "NotificationSettings_42_42".
    /// </summary>
    private string NotificationSettingsKey
    {
        get
        {
            if (GameManager.Player == null)
            {
                return string.Empty;
            }
            return "NotificationSettings_" + GameManager.Player.ID;
        }
    }

    public virtual void Awake()
    {
        _instance = this;

        // Reuses a NotificationModule on the same object or adds one, then registers it for other
        // modules to look up.
        _notificationModule = GetComponent<NotificationModule>() != null ? GetComponent<NotificationModule>() : gameObject.AddComponent<NotificationModule>();
        ModuleManager.RegisterModule<INotificationModule>(_notificationModule);
    }

    void Start()
    {
        // At launch, clears both pending and already delivered notifications.
        _notificationModule.CancelAllLocalNotifications();
        _notificationModule.ClearAllNotifications();
    }

    /// <summary>
    /// Cancels all local notification.
    /// </summary>
    public void CancelAllNotifications()
    {
        _notificationModule.CancelAllLocalNotifications();
    }

    void OnApplicationQuit()
    {
        if(!GameManager.GameInitialized || _scheduling)
            return;

        UpdateNotifications();
        _scheduling = true;
    }

    public void OnApplicationFocus(bool focus)
    {
        // Regaining focus resets the flag and cancels pending notifications. Losing focus
        // schedules them unless already done.
        if (focus)
        {
            _scheduling = false;
            CancelAllNotifications();
        }
        else
        {
            if (!GameManager.GameInitialized || _scheduling)
            {
                return;
            }

            UpdateNotifications();
            _scheduling = true;
        }
    }

    public void OnApplicationPause(bool pause)
    {
        // Mirrors OnApplicationFocus: a pause schedules and a resume cancels.
        if (pause)
        {
            if (!GameManager.GameInitialized || _scheduling)
            {
                return;
            }

            UpdateNotifications();
            _scheduling = true;
        }
        else
        {
            _scheduling = false;
            CancelAllNotifications();
        }
    }

    private void UpdateNotifications()
    {
        // Nothing is scheduled during the tutorial or before the game has finished initializing.
        if(Circus.Tutorials.TutorialManager.InTutorial || !GameManager.GameInitialized)
            return;

        UpdateBuildingNotifications();
        UpdatePlayReminderNotification();
        UpdateVisitFriendsNotifications();
    }

    public void OnFinishedLoading()
    {
        GetNotificationSettings();
    }

    /// <summary>
    /// Updates the notifications for all under constructions buildings with the remaining time left.
    /// </summary>
    public void UpdateBuildingNotifications()
    {
        if (_notificationSettings == null)
        {
            GetNotificationSettings();
        }

        // GetBool returns a nullable value, and .Value reads it.
        if (_notificationSettings.GetBool("buildings").Value == false)
        {
            return;
        }
        // Caps the count at nine buildings, so they use request codes 100 to 108.
        const int max = 9;
        // Keeps buildings still under construction with more than 5 seconds left. Example:
        // ConstructionTime 600 with start time 100 at realtime 400 leaves 300 seconds, so the
        // building is kept and its notification fires 300 seconds from now.
        List<Building> unluckBuildings = BuildingManager.Buildings.FindAll(b => b.Data.UnderConstruction && (int)(b.Data.ConstructionTime - (Time.realtimeSinceStartup - b.Data.ConstructionStartTime)) > 5 && !b.ConstructionTimerExpired);

        for(var i = 0; i < unluckBuildings.Count && i < max; i++)
        {
            var timeLeft = (int)(unluckBuildings[i].Data.ConstructionTime - (Time.realtimeSinceStartup - unluckBuildings[i].Data.ConstructionStartTime));

            var notification = new UniqueNotification()
            {
                ActionButtonText = TranslationManager.GetTranslation("notify_buildingCompletedHead"),
                NotificationText = TranslationManager.GetTranslation("notify_buildingCompletedBody").Replace("{0}", TranslationManager.GetTranslation(unluckBuildings[i].Data.Name)),
                FireDateTime = DateTime.Now + TimeSpan.FromSeconds(timeLeft),
                RequestCode = (uint)(i + 100),
            };
            
            _notificationModule.ScheduleLocalNotification(notification);
        }
    }

    public void UpdatePlayReminderNotification()
    {
        if (_notificationSettings == null)
        {
            GetNotificationSettings();
        }

        if (_notificationSettings.GetBool("playReminder").Value == false)
        {
            return;
        }

        // Schedules two reminders at once, one for 24 hours and one for 14 days from now.
        var notification = new UniqueNotification()
        {
            ActionButtonText = TranslationManager.GetTranslation("notify_playReminderHead"),
            NotificationText = TranslationManager.GetTranslation("notify_playReminderBody"),
            FireDateTime = DateTime.Now + TimeSpan.FromHours(PlayReminderTime),
            RequestCode = (uint)NotificationCodes.Reminder,
        };

        _notificationModule.ScheduleLocalNotification(notification);

        notification = new UniqueNotification()
        {
            ActionButtonText = TranslationManager.GetTranslation("notify_playReminder2WeeksHead"),
            NotificationText = TranslationManager.GetTranslation("notify_playReminder2WeeksBody"),
            FireDateTime = DateTime.Now + TimeSpan.FromHours(PlayReminder2WeeksTime),
            RequestCode = (uint)NotificationCodes.Reminder2Weeks
        };

        _notificationModule.ScheduleLocalNotification(notification);
    }

    /// <summary>
    /// Updates the notification settings for in-game notifications.
    /// </summary>
    /// <param name="buildingNotifies"></param>
    /// <param name="playReminder"></param>
    /// <param name="visitFriends"></param>
    public void SetNotificationSettings(bool buildingNotifies = false, bool playReminder = false, bool visitFriends = false)
    {
        // Replaces the whole settings object and writes it to PlayerPrefs straight away. A
        // parameter left out is stored as off.
        _notificationSettings = new JsonObject
                                {
                                    { "buildings", buildingNotifies },
                                    { "playReminder", playReminder },
                                    { "visitFriend", visitFriends }
                                };
        
        PlayerPrefs.SetString(NotificationSettingsKey + "_" + GameManager.Player.ID, Json.Encode(_notificationSettings));
    }

    /// <summary>
    /// Reads _notificationSettings directly, so the settings must already be loaded.
    /// </summary>
    public void GetSettings(out bool buildingNotifies, out bool playReminder, out bool visitFriends)
    {
        buildingNotifies = _notificationSettings.GetBool("buildings").Value;
        playReminder = _notificationSettings.GetBool("playReminder").Value;
        visitFriends = _notificationSettings.GetBool("visitFriend").Value;
    }

    private void GetNotificationSettings()
    {
        // With nothing stored for this player, all three settings default to on and are saved.
        if (!PlayerPrefs.HasKey(NotificationSettingsKey + "_" + GameManager.Player.ID))
        {
            SetNotificationSettings(true, true, true);
        }
        else
        {
            try
            {
                // If decoding fails, the warning is logged and _notificationSettings keeps its
                // previous value.
                _notificationSettings = Json.Decode(PlayerPrefs.GetString(NotificationSettingsKey + "_" + GameManager.Player.ID)).ToObject();
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }
    }

    public void UpdateVisitFriendsNotifications()
    {
        if(TutorialManager.TutorialActive)
        {
            return;
        }

        if(_notificationSettings == null)
        {
            GetNotificationSettings();
        }

        if(!_notificationSettings.GetBool("visitFriend").Value)
        {
            return;
        }

        try
        {
            // A missing or unparsable last-visit timestamp makes Parse throw, and the catch below
            // then schedules nothing.
            var time = DateTime.Parse(PlayerPrefs.GetString(RelationsManager.LastVisitTimeStampKey));
            // If a friend was visited within the last 24 hours, no reminder is scheduled.
            if((DateTime.Now - time).TotalHours <= PlayReminderTime)
            {
                return;
            }
        }
        catch (Exception)
        {
            return;
        }

        var today = DateTime.Today;

        DateTime? notificationTime = null;

        // Picks the next of today's 18:00 or 21:00. Example: at 19:30 the reminder fires at 21:00,
        // and after 21:00 none is scheduled.
        var dateTime1 = new DateTime(today.Year, today.Month, today.Day, 18, 00, 00, DateTimeKind.Local);
        var dateTime2 = new DateTime(today.Year, today.Month, today.Day, 21, 00, 00, DateTimeKind.Local);

        if (DateTime.Now < dateTime1)
        {
            notificationTime = dateTime1;
        }
        else if (DateTime.Now < dateTime2)
        {
            notificationTime = dateTime2;
        }

        if(!notificationTime.HasValue)
        {
            return;
        }

        var notification = new UniqueNotification()
                                   {
                                       ActionButtonText = TranslationManager.GetTranslation("notify_visitFriendHead"),
                                       NotificationText = TranslationManager.GetTranslation("notify_visitFriendBody"),
                                       FireDateTime = notificationTime.Value,
                                       RequestCode = (uint)NotificationCodes.FriendReminder,
                                   };

        _notificationModule.ScheduleLocalNotification(notification);
    }

    /// <summary>
    /// Reschedules after a friend visit unless a schedule has already run since the last resume.
    /// </summary>
    public void OnFriendVisit()
    {
        if(!GameManager.GameInitialized || _scheduling)
        {
            return;
        }

        UpdateNotifications();
    }
}
