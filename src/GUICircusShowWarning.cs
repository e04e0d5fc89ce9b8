/*
 * Warning popup keyed by a CircusShowManager warning code. Initialize sets the text and icon for
 * the code and opens the popup, and the confirm click acts on the same stored code.
 */
using UnityEngine;

public class GUICircusShowWarning : GUIBase
{
    [UnityEngine.SerializeField]
    private UISprite warningSprite;

    [UnityEngine.SerializeField]
    private UILabel labelMessage;

    private int warningCode = 0;

    /// <summary>
    /// Initialize window with given warning code.
    /// </summary>
    /// <param name="warningCode">code of warning</param>
    public void Initialize(int warningCode)
    {
        this.warningCode = warningCode;
        switch (warningCode)
        {
            // Only NoDiamonds sets content. Any other code opens the window with whatever text and
            // sprite it already had.
            case (int)CircusShowManager.ShowWarningCodes.NoDiamonds: this.labelMessage.text = TranslationManager.GetTranslation("popup_circusshow_warning_no_diamonds");
                this.warningSprite.spriteName = "Diamant";
                break;
        }

        this.Open();
    }

    public void OnClickConfirm()
    {
        switch (this.warningCode)
        {
            // Closes the open window, the premium start dialog and this popup before opening the
            // payment window.
            case (int)CircusShowManager.ShowWarningCodes.NoDiamonds:
                GameManager.CloseOpenWindow();
                (GameManager.GetGUIElement(typeof(GUIStartShowWithPremium)) as GUIStartShowWithPremium).Close();
                this.Close();
                GameManager.OpenPaymentWindow();
                break;
        }
    }

    /// <summary>
    /// The popup closes when the app resumes.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            this.Close();
        }
    }
}
