/*
 * Confirmation popup for speeding up a truck at a diamond cost: Initialize shows the cost, and the
 * button either sends the speed-up request or opens the not-enough-currency window, then closes
 * either way.
 */
using UnityEngine;

public class GUITruckAccelerate : GUIBase
{
    [SerializeField]
    private UILabel labelDiamondAmount;

    int cost
    {
        get;
        set;
    }

    public void Initialize(int costDiamonds)
    {
        Open();
        cost = costDiamonds;
        labelDiamondAmount.text = cost.ToString();
    }

    public void OnClickAccelerate()
    {
        if (GameManager.Player.Coins >= cost)
        {
            TradingManager.AccelerateTruckRequest();
        }
        else
        {
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
        }
        this.Close();
    }

    /// <summary>
    /// Closes the popup whenever the app resumes, which is when pauseStatus is false.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            this.Close();
        }
    }
}
