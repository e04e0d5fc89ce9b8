/*
 * Popup showing the icon of the selected building's type; it closes on click or when the
 * application resumes from pause.
 */
using UnityEngine;

public class GUINoFreeProductionSlots : GUIBase
{
    [SerializeField]
    private UISprite spriteBuilding;

    public void Initialize()
    {
        Open();
        spriteBuilding.spriteName = "Icon_b_" + GameManager.SelectedBuilding.Data.Type;
    }

    public void OnClickClose()
    {
        Close();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // pauseStatus false means the application resumed, so the popup is dismissed then.
        if (!pauseStatus)
        {
            Close();
        }
    }
}
