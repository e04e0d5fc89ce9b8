/*
 * A drag-and-drop button that holds one character action and a building id. A click and a drop
 * both run that action through CircusCharacterManager.
 */
using Characters;
using Circus.Dialogs;
using UnityEngine;

public class GUICharacterActionDragDropButton : GUIDragDropButton
{
    [SerializeField, HideInInspector]
    public CharacterAction Action;

    public UISprite SprBackground;
    public GameObject Glow;
    public UILabel LblTime;
    public UISprite SprTimer;

    [HideInInspector]
    public int BuildingUid;

    protected override void OnDragDropStart()
    {
        // The drop handler is bound by method name, so renaming DoAction breaks the drop. Starting
        // a drag hides the background, glow, time label and timer.
        DropEvent = new EventDelegate(this, "DoAction");
        base.OnDragDropStart();
        SprBackground.enabled = false;
        Glow.SetActive(false);
        LblTime.gameObject.SetActive(false);
        SprTimer.gameObject.SetActive(false);
    }

    protected virtual void OnClick()
    {
        CircusCharacterManager.DoAction(Action, BuildingUid);
    }

    protected virtual void DoAction()
    {
        CircusCharacterManager.DoAction(Action, BuildingUid);
    }
}
