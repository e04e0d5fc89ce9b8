/*
 * Payment window that fills its preset item slots from the given payment items and hides the
 * action bar and HUDs while open.
 */
using System.Collections.Generic;
using UnityEngine;
using Alvario.Modules.Payment;

public class GUIPayment : GUIBase
{
    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private List<GUIPaymentItem> paymentItemList = new List<GUIPaymentItem>();

    public override void Open()
    {
        base.Open();
        GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
        GameManager.HideHUDs(false, true, true);
    }

    public void Initialize(IEnumerable<PaymentItem> items)
    {
        int i = 0;
        foreach (PaymentItem item in items) {
            // The starter pack is skipped and does not use up a slot.
            if (item.PackageId == "starterpack")
                continue;

            // Items beyond the number of slots are not shown, and leftover slots keep their
            // current active state.
            if (i < paymentItemList.Count) {
                paymentItemList[i].gameObject.SetActive(true);
                paymentItemList[i].Initialize(item);
            }

            i++;
        }
    }

    public override void Close()
    {
        base.Close();
        // Closing also closes the currently open window.
        GameManager.CloseOpenWindow();
    }

}
