using UnityEngine;

/// <summary>
/// Hint on level-up that diamonds can be bought, with a button to the payment window. It runs in
/// the main popup stack.
/// </summary>
public class GUIBuyDiamondsInfo : GUIBase
{
    [SerializeField]
    private UILabel labelDescription;

    public override void Open()
    {
        labelDescription.text = TranslationManager.GetTranslation("popup_buyDiamondsInfo_desc").Replace("%%VARIABLE%%", GameManager.Player.Level.ToString());
        base.Open();
    }

    public override void Close()
    {
        // Advances the main popup stack before closing so the next queued popup can show; a second
        // close of the closed window advances nothing.
        if (IsOpen)
        {
            GameManager.GetPopupStack(GameManager.PopupStacks.Main).Next();
        }
        base.Close();
    }

    public void OnClickBuy()
    {
        Close();
        GameManager.OpenPaymentWindow();
    }

    public void OnClickClose()
    {
        Close();
    }
}
