/*
 * Shows the premium cost and time gain for extending the dolphin show; buying closes the panel and
 * asks DolphinShowManager to extend, and resuming the application closes the panel.
 */
using UnityEngine;

public class GUIDolphinShowExtendTime : GUIBase
{
	[SerializeField]
	private UILabel labelPremium;
	
	[SerializeField]
	private UILabel _lblTimeIncrease;

	public void Initialize(int premium, int time)
	{
		base.Open();
		this.labelPremium.text = premium.ToString();
        this._lblTimeIncrease.text = "+" + TimeAddon.ConvertSecondsToTimeString(time, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
	}

	public void OnClickPremium()
	{
		base.Close();
		DolphinShowManager.Instance.ExtendTime();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus)
		{
			this.Close();
		}
	}
}
