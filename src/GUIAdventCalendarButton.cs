using UnityEngine;

/// <summary>
/// HUD button that opens the advent calendar. It is made from CalendarManager's button prefab
/// the first time a calendar arrives and sits in the offer grid of the player HUD.
/// </summary>
public class GUIAdventCalendarButton : MonoBehaviour
{
    private static GUIAdventCalendarButton instance;

    /// <summary>
    /// Shows the button, creating it once; later calls only switch it on again.
    /// </summary>
    public static void EnableButton()
    {
        if (instance != null)
        {
            instance.gameObject.SetActive(true);
            return;
        }

        GameObject button = Instantiate(CalendarManager.Instance.CalendarButtonPrefab);
        button.SetActive(true);
        GUIPlayerData.Instance.AddButtonToOfferGrid(button.transform);
    }

    public void OnClickButton()
    {
        // Taps are ignored while a collected present is still on screen.
        if (!CalendarManager.ClicksBlocked)
        {
            CalendarManager.OpenCalendar();
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
