/*
 * Info menu with links to terms, privacy, imprint, support and credits. Awake sets the fixed
 * addresses on the Javascript buttons. Each Open requests the support link through
 * NetworkRequests, and the link arrives later through UpdateSupportLink.
 */
using UnityEngine;

public class GUIInfo : GUIBase
{
    [SerializeField]
    private GUIOpenJavascriptWindowButton termsJavascriptButton;
    [SerializeField]
    private GUIOpenJavascriptWindowButton dataPrivacyJavascriptButton;
    [SerializeField]
    private GUIOpenJavascriptWindowButton imprintJavascriptButton;
    [SerializeField]
    private GUIOpenJavascriptWindowButton supportJavascriptButton;

    /// <summary>
    /// Empty until UpdateSupportLink runs; OnClickSupport does nothing while it is null or empty.
    /// </summary>
    private string supportLink;

    public void OnClickTermsOfUse()
    {
        UnityEngine.Application.OpenURL("https://publisher.example/terms");
    }

    public void OnClickDataPrivacy()
    {
        UnityEngine.Application.OpenURL("https://publisher.example/mprivacy");
    }

    public void OnClickImprint()
    {
        UnityEngine.Application.OpenURL("https://publisher.example/imprint");
    }

    public void OnClickSupport()
    {
        if (string.IsNullOrEmpty(this.supportLink))
            return;

        UnityEngine.Application.OpenURL(this.supportLink);
    }

    public void OnClickCredits()
    {
        this.Close();
        // Closes first, so the credits window replaces this one.
        GameManager.GetGUIElement<GUICredits>().Open();
    }

    public void UpdateSupportLink(string linkURL)
    {
        this.supportLink = linkURL;
        // Also passes the link to the support button, which has no address before this call.
        this.supportJavascriptButton.Initialize(supportLink);
    }

    public override void Open()
    {
        base.Open();
        // Requested on every open, so the support link is fetched again each time.
        NetworkRequests.GetSupportlink();
    }

    void Awake()
    {
        dataPrivacyJavascriptButton.Initialize("https://publisher.example/mprivacy");
        imprintJavascriptButton.Initialize("https://publisher.example/imprint");
        termsJavascriptButton.Initialize("https://publisher.example/terms");
    }
}
