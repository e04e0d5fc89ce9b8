/*
 * Info panel for a friend reward event: Initialize sets the event atlas on the character and
 * disables the shop button while a friend's park is being visited, and the shop button closes this
 * panel and the friend rewards panel and opens the shop on its event tab.
 */
using UnityEngine;

public class GUIEventFriendRewardsInfo : GUIBase
{
    [SerializeField]
    private UISprite spriteCharacter;

    [SerializeField]
    private UIButton buttonShop;

    public void Initialize(UIAtlas atlas)
    {
        spriteCharacter.atlas = atlas;
        buttonShop.isEnabled = !GameManager.ActualVisitedFriendID.HasValue;
    }

    public void OnClickShop()
    {
        Close();
        ShopManager.Initialize(ShopManager.ShopTab.Event);
        GameManager.GetGUIElement(typeof(GUIEventFriendRewards)).Close();
    }
}
