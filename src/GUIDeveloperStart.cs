/*
 * Developer start screen for choosing the language, the server and a device SSID. Awake applies
 * the current popup values and loads the saved SSID. If a username and password are saved, it
 * hides the SSID field and shows a warning.
 */
using System;
using UnityEngine;

public class GUIDeveloperStart : GUIBase
{
    [SerializeField]
    private UILabel labelLanguage;

    [SerializeField]
    private UIPopupList popupListLanguage;

    [SerializeField]
    private UILabel labelServer;

    [SerializeField]
    private UIPopupList popupListServer;

    [SerializeField]
    private UIInput inputSSID;

    [SerializeField]
    private GameObject transformSSID;

    [SerializeField]
    private UILabel labelWarning;

    /// <summary>
    /// Initial values, used until the popups' handlers replace them.
    /// </summary>
    private string currentLanguage = "German";

    private string currentServer = "DevServer";

    private void Awake()
    {
        // OnLanguageChange runs before OnServerChange, so here IsDevServer is set from
        // currentServer's initial "DevServer" value, not from the popup.
        this.OnLanguageChange();
        this.OnServerChange();
        // The saved "SSID" preference is used, falling back to the device's unique identifier.
        this.inputSSID.value = PlayerPrefs.GetString("SSID", SystemInfo.deviceUniqueIdentifier);
        if (PlayerPrefs.HasKey("username") && PlayerPrefs.HasKey("userpassword"))
        {
            this.labelWarning.text = "You are currently logged in with User " + PlayerPrefs.GetString("username") + ". To log in via SSID, change to Device Account!";
            this.transformSSID.SetActive(false);
            return;
        }
        this.transformSSID.SetActive(true);
        this.labelWarning.text = string.Empty;
    }

    public void OnClickChangeAccount()
    {
        NetworkManager.IsDevServer = (this.currentServer == "DevServer");
        GameManager.TestuserID = string.Empty;
        GameManager.GetGUIElement(typeof(GUIChangeAccount)).Open();
    }

    public void OnLanguageChange()
    {
        NetworkManager.IsDevServer = (this.currentServer == "DevServer");
        this.currentLanguage = this.popupListLanguage.value;
        this.labelLanguage.text = this.currentLanguage;
        NetworkRequests.GetTranslation(this.currentLanguage);
    }

    public void OnServerChange()
    {
        this.currentServer = this.popupListServer.value;
        this.labelServer.text = this.currentServer;
    }

    public void OnSSIDReset()
    {
        // Falls back to a new GUID in 32-digit "N" format when the device identifier is null or
        // shorter than 5 characters.
        this.inputSSID.value = ((SystemInfo.deviceUniqueIdentifier != null && SystemInfo.deviceUniqueIdentifier.Length >= 5) ? SystemInfo.deviceUniqueIdentifier : Guid.NewGuid().ToString("N"));
    }

    public void OnStart()
    {
    }
}
