using UnityEngine;

/// <summary>
/// Credits page opened from the info window; the back button returns there.
/// </summary>
public class GUICredits : GUIBase
{
    [SerializeField]
    private UILabel labelCredits;

    [SerializeField]
    private UIScrollView scrollView;

    public override void Open()
    {
        base.Open();
        labelCredits.text = TranslationManager.GetTranslation("credits_text");
        // Starts at the top of the list every time.
        scrollView.ResetPosition();
    }

    public void OnClickBack()
    {
        Close();
        GameManager.GetGUIElement<GUIInfo>().Open();
    }

    public void OnClickClose()
    {
        Close();
    }
}
