/*
 * A confirmation window whose button closes it and then calls BuyNow on the trader menu that
 * GameManager returns.
 */
using UnityEngine;

public class GUITraderBuyNow : GUIBase
{
    public void Initialize()
    {
        Open();
    }

    public void OnClickBuyNow()
    {
        Close();
        GUITraderMenu guiTraderMenu = GameManager.GetGUIElement(typeof(GUITraderMenu)) as GUITraderMenu;
        guiTraderMenu.BuyNow();
    }
}
