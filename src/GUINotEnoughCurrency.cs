/// <summary>
/// Popup whose close also closes the currently open window; buying closes it first and then opens
/// the payment window.
/// </summary>
public class GUINotEnoughCurrency : GUIBase
{
    public override void Close()
    {
        base.Close();
        GameManager.CloseOpenWindow();
    }

    public void OnClickBuy()
    {
        Close();
        GameManager.OpenPaymentWindow();
    }
}
