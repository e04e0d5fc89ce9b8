/*
 * Info display with an icon that can be shown and is kept drawn above the display's widget.
 */
using UnityEngine;

public class UICharacterNeedDisplay : UIObjectInfoDisplay
{
    public UISprite SprIcon;

    public void ShowIcon()
    {
        this.SprIcon.gameObject.SetActive(true);
    }

    public override void Update()
    {
        base.Update();

        // Redone every frame, so the icon stays one depth above the widget.
        this.SprIcon.depth = this.Widget.depth + 1;
    }
}
