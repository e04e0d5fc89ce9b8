/*
 * Popup offering to skip a trading customer's cooldown for the diamond cost shown; Initialize
 * keeps the customer for the confirm click.
 */
using UnityEngine;

public class GUISkipCustomerCooldown : GUIBase
{
	[SerializeField]
    private UILabel labelDiamondAmount;

    public void Initialize(TradingManager.Customer quest)
    {
        this.data = quest;
        Open();

		this.labelDiamondAmount.text = quest.SkipCost.Value.ToString ();
    }

    public void OnClickAddQuestSlot()
    {
        TradingManager.SkipCooldownRequest(this.data);
        Close();
    }

    TradingManager.Customer data { get; set; }

    /// <summary>
    /// Closes when the app resumes from pause.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            Close();
        }
    }
}
