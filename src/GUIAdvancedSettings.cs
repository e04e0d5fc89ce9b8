/*
 * Settings dialog that loads the player's privacy, graphics and notification choices into toggles
 * on Open and sends changes back. Privacy and graphics toggles send a StatsManager request on each
 * change through onChange delegates, while the notification toggles are read and saved together
 * only in Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIAdvancedSettings : GUIBase
{
    [SerializeField]
    private List<UIMusicTracklist> musicTrackList;
    [SerializeField]
    private UILabel labelPlayerID;
    [SerializeField]
    private UILabel labelGraphicsSettings;

    [SerializeField]
    private GameObject containerNotifications;

    [SerializeField]
    private UIToggle _toggleNotifyPlayReminder;

    [SerializeField]
    private UIToggle _toggleNotifyVisitFriends;

    [SerializeField]
    private UIToggle _toggleNotifyBuildingFinished;

    [SerializeField]
    private UIToggle toggleAllowFriendInvites;
	[SerializeField]
	private UIToggle toggleAllowMessages;
    [SerializeField]
    private UIToggle toggleGraphicsSettings;

	[SerializeField]
	private UISprite spriteSettingsBackground;

    public override void Open()
    {
        labelPlayerID.text = GameManager.Player.ID.ToString();
        // The toggles show permission while the stored settings hold block flags, so the value is
        // inverted here and again in the handlers.
        toggleAllowFriendInvites.value = !StatsManager.PlayerSettings.BlockFriendRequests;
        toggleAllowMessages.value = !StatsManager.PlayerSettings.BlockMessages;
        // On low-end devices the graphics toggle is dimmed to half alpha and disabled, and a
        // request for low graphics is sent before the stored value is shown.
        if (GameManager.LowEndDevice)
        {
            toggleGraphicsSettings.gameObject.GetComponent<UIWidget>().alpha = 0.5f;
            labelGraphicsSettings.gameObject.GetComponent<UIWidget>().alpha = 0.5f;
            toggleGraphicsSettings.enabled = false;
            StatsManager.ChangeGraphicsSettingsRequest(false);
        }
        else
        {
            toggleGraphicsSettings.gameObject.GetComponent<UIWidget>().alpha = 1f;
            labelGraphicsSettings.gameObject.GetComponent<UIWidget>().alpha = 1f;
        }
        toggleGraphicsSettings.value = StatsManager.PlayerSettings.HighGraphics;
        // EventDelegate finds the handler by method name, so these strings must match the methods
        // below, including the ToogleHighGraphicsQuality spelling.
        toggleAllowFriendInvites.onChange.Add(new EventDelegate(this, "ToggleAllowFriendInvite"));
		toggleAllowMessages.onChange.Add(new EventDelegate(this, "ToggleAllowMessages"));
        toggleGraphicsSettings.onChange.Add(new EventDelegate(this, "ToogleHighGraphicsQuality"));

        bool notifyBuildingFinished;
        bool notifyPlayReminder;
        bool notifyVisitFriends;
        CircusNotificationManager.Instance.GetSettings(out notifyBuildingFinished, out notifyPlayReminder, out notifyVisitFriends);
        _toggleNotifyBuildingFinished.value = notifyBuildingFinished;
        _toggleNotifyPlayReminder.value = notifyPlayReminder;
        _toggleNotifyVisitFriends.value = notifyVisitFriends;

        base.Open();
    }

    public void ToogleHighGraphicsQuality()
    {
        StatsManager.ChangeGraphicsSettingsRequest(toggleGraphicsSettings.value);
    }

    public void ToggleAllowFriendInvite()
    {
        StatsManager.ChangeBlockFriendRequestsRequest(!toggleAllowFriendInvites.value);
    }
	public void ToggleAllowMessages()
    {
		StatsManager.ChangeBlockMessagesRequest(!toggleAllowMessages.value);
	}

    public override void Close()
    {
        base.Close();

        // Notification settings are saved only when GameManager reports the game initialized.
        if (!GameManager.GameInitialized) return;

        CircusNotificationManager.Instance.SetNotificationSettings(_toggleNotifyBuildingFinished.value, _toggleNotifyPlayReminder.value, _toggleNotifyVisitFriends.value);
    }

    /// <summary>
    /// Groups the widgets for one music track row so they can be set in the inspector.
    /// </summary>
    [Serializable]
    public class UIMusicTracklist
    {
        public UILabel LabelName;
        public UIToggle Toggle;
        public UIButton ButtonPlay;
        public UIButton ButtonPause;
    }
}
