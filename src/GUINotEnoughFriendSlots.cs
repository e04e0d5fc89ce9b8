using UnityEngine;

/// <summary>
/// Shown when a friend request cannot be accepted because every friend slot is taken; offers a
/// new slot for its diamond price.
/// </summary>
public class GUINotEnoughFriendSlots : GUIBase
{
    [SerializeField]
    private UILabel labelDiamondAmount;

    public void Initialize(int slotPrice)
    {
        labelDiamondAmount.text = slotPrice.ToString();
        Open();
    }

    public void OnClickAddFriendSlot()
    {
        RelationsManager.AddFriendSlotConfirmation();
        Close();
    }

    public void OnClickClose()
    {
        Close();
    }
}
