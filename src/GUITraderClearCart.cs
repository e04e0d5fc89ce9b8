/*
 * A confirmation window that clears the trader menu's shopping cart, passing true, before it
 * closes itself.
 */
using UnityEngine;

public class GUITraderClearCart : GUIBase
{
    public void Initialize()
    {
        Open();
    }

    public void OnClickClearCart()
    {
        GUITraderMenu guiTraderMenu = GameManager.GetGUIElement(typeof(GUITraderMenu)) as GUITraderMenu;
        guiTraderMenu.ClearShoppingCart(true);
        Close();
    }
}
