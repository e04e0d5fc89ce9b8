/*
 * Shows the premium cost of opening a calendar door and keeps that door's data; buying requests
 * the premium reward for the door and closes the window.
 */
using UnityEngine;

public class GUIAdventCalendarPremiumOpen : GUIBase
{
    CalendarManager.CalendarDoorData data;
    [SerializeField]
    UILabel labelCost;

    public void Initialize(CalendarManager.CalendarDoorData data)
    {
        this.data = data;
        labelCost.text = CalendarManager.ActualCalendar.PremiumOpenCost.ToString();
        Open();
    }

    public void OnClickPurchase()
    {
        CalendarManager.GetRewardForPremium(data);
        Close();
    }
}
