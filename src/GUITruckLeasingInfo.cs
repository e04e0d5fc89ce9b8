/*
 * Shows the remaining leasing time of one truck as hours, minutes and seconds, refreshed every
 * frame in Update. The popup closes itself once the stored index is no longer below the truck
 * count.
 */
using System;
using System.Linq;
using UnityEngine;

public class GUITruckLeasingInfo : GUIBase
{
    [SerializeField]
    private UILabel labelTime;

    private int truckIndex;

    public void Initialize(int truckIndex)
    {
        this.truckIndex = truckIndex;
        // LeasingDuration is cut down to whole seconds before formatting.
        labelTime.text = TimeAddon.ConvertSecondsToTimeString((int)TradingManager.Trucks[truckIndex].LeasingDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        this.Open();
    }

    void Update()
    {
        if (truckIndex < TradingManager.Trucks.Count)
        {
            labelTime.text = TimeAddon.ConvertSecondsToTimeString((int)TradingManager.Trucks[truckIndex].LeasingDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds);
        }
        else
        {
            Close();
        }
    }
}
