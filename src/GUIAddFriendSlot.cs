/*
 * Shows the friend slot price and, on confirm, passes the purchase to RelationsManager and closes.
 */
using UnityEngine;

public class GUIAddFriendSlot : GUIBase
{
    [SerializeField]
    private UILabel labelDiamondAmount;

	public override void Open()
	{
		base.Open();
		labelDiamondAmount.text = RelationsManager.SlotPrice.ToString();
	}

	public void OnClickAddQuestSlot()
    {
        RelationsManager.AddFriendSlotConfirmation();
        Close();
    }
}
