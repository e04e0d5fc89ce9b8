/*
 * Popup offering to extend the wholesale time for the coin amount shown by Initialize; extending
 * calls WholesaleCustomerManager and closes, and the popup also closes itself when the app resumes
 * from a pause.
 */
using UnityEngine;

public class GUIExtendWholesaleTime : GUIBase
{
    [SerializeField]
    private UILabel _lblCoins;

    public void Initialize(int coins)
    {
        Open();
        _lblCoins.text = coins.ToString();
    }

    public void ClickExtend()
    {
        WholesaleCustomerManager.ExtendWholesaleTime();
        Close();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            Close();
        }
    }
}
