using UnityEngine;

/// <summary>
/// Order bubble above a park visitor: the item it wants with the amount, and the topping if it
/// wants one. Items the player cannot hand over yet are drawn dimmed.
/// </summary>
public class UIVisitorInfoDisplay : UIObjectInfoDisplay
{
    public UISprite ItemIcon;
    public UISprite ToppingIcon;
    public UILabel LabelAmount;

    [SerializeField]
    private Color colorAvailable = Color.white;

    [SerializeField]
    private Color colorNotAvailable = new Color(0.5f, 0.5f, 0.5f, 0.6f);

    /// <summary>
    /// Dims the item and its amount while the item is missing, and the topping while no booth
    /// holds it. The topping icon is only shown for a visitor that wants a topping.
    /// </summary>
    public void SwitchItemAvailability(BuildingCharacter character, bool itemAvailable, bool toppingAvailable)
    {
        ItemIcon.color = itemAvailable ? colorAvailable : colorNotAvailable;
        LabelAmount.color = itemAvailable ? colorAvailable : colorNotAvailable;

        bool wantsTopping = character.ToppingItemNeeded != null;
        ToppingIcon.gameObject.SetActive(wantsTopping);
        if (wantsTopping)
        {
            ToppingIcon.color = toppingAvailable ? colorAvailable : colorNotAvailable;
        }
    }
}
