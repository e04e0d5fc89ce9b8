/*
 * Event variant of a friend reward card: SetSprites puts the event atlas and the given background
 * and foreground sprite names on the card, and a click asks the GUIEventFriendRewards panel to
 * turn a card without diamonds, passing this card as the one clicked.
 */
using UnityEngine;

public class GUIEventFriendRewardCardElement : GUIFriendRewardCardElement
{
    [SerializeField]
    private UISprite spriteCardForeground;

    public void SetSprites(UIAtlas atlas, string backgroundImage, string foregroundImage)
    {
        spriteBackground.atlas = atlas;
        spriteBackground.spriteName = backgroundImage;
        spriteCardForeground.atlas = atlas;
        spriteCardForeground.spriteName = foregroundImage;
    }

    protected override void OnClick()
    {
        ((GUIEventFriendRewards)GameManager.GetGUIElement(typeof(GUIEventFriendRewards))).TurnCard(false, this);
    }
}
