/*
 * Opens with the quest slot cost from TradingManager and, on confirm, sends the slot request and
 * closes.
 */
using UnityEngine;

public class GUIAddQuestSlot : GUIBase
{
    [SerializeField]
    private UILabel labelDiamondAmount;

	public void Initialize()
    {
        Open();
        labelDiamondAmount.text = TradingManager.SlotCost.ToString();
    }

    public void OnClickAddQuestSlot()
    {
        TradingManager.AddQuestSlotRequest();
        Close();
    }
}
