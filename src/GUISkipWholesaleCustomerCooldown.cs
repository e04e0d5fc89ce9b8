/*
 * Popup offering to skip the wholesale customer cooldown for the diamond price
 * WholesaleCustomerManager reports; it sends the request and closes, and it also closes when the
 * app resumes.
 */
using UnityEngine;

public class GUISkipWholesaleCustomerCooldown : GUIBase
{
	[SerializeField]
    private UILabel labelDiamondAmount;

    public void Initialize()
    {
        Open();
		this.labelDiamondAmount.text = WholesaleCustomerManager.SkipCooldownDiamondPrice.ToString ();
    }

    public void OnClickSkipCooldown()
    {
        WholesaleCustomerManager.SkipCustomerCooldownRequest();
        Close();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            Close();
        }
    }
}
