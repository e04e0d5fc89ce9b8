/*
 * Shows the diamond cost of skipping the trader's wait. Confirming sends the skip request and
 * closes the window, which also closes whenever the app resumes from pause.
 */
using UnityEngine;

public class GUITraderCallBack : GUIBase {

    [SerializeField]
    private UILabel labelDiamondAmount;

	public void Initialize(int diamondsValue) 
	{
		Open();
        labelDiamondAmount.text = diamondsValue.ToString();
	}

    public void OnClickCallBack()
    {
        TradingManager.SkipWaitingTimeRequest();

        this.Close();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            Close();
        }
    }
}
