/*
 * One cart row showing the item's translated name and amount. Its remove action passes the cart
 * entry to GUITraderMenu.RemoveFromCart.
 */
using UnityEngine;

public class GUITraderShoppingCartItem : MonoBehaviour
{
    public UILabel LabelCount;
    public UILabel LabelName;
    public ProductionManager.Item Data;

    public void Initialize(ProductionManager.Item item)
    {
        Data = item;
        LabelName.text = TranslationManager.GetTranslation(Data.Name);
        LabelCount.text = item.Amount.ToString();
    }

    public void RemoveFromCart()
    {
        ((GUITraderMenu)GameManager.GetGUIElement(typeof(GUITraderMenu))).RemoveFromCart(Data);
    }
}
