/*
 * Shows the trading screen for customer orders. Opening moves the camera in and fills one slot
 * element per customer, and leftover elements become empty slots. Each element calls back into
 * SelectActiveCustomerElement when clicked, and the chosen element's Data then feeds the deliver
 * and dismiss actions. Update polls the first truck every frame to drive the truck timer label and
 * the deliver button. Closing moves the camera back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUICustomer : GUIBase
{
    [SerializeField]
    private List<GUICustomerElement> customerElements;

    [SerializeField]
    private UIButton buttonDeliverCustomer;

    [SerializeField]
    private UIButton buttonDismissCustomer;

    [SerializeField]
    private UILabel labelTruckTime;

    private GUICustomerElement selectedCustomerElement;

    [SerializeField]
    private UITweener leasingButtonTween;

    public void Initialize()
    {
        CameraController.MoveToPoint(new Vector3(1.812f, 4.3516f, -5.6581f), new Quaternion(0.0f, 0.008f, 0.0f, -0.9999f), 1f, true);
        // i only advances when a customer is assigned. With 3 elements and 2 customers, elements 0
        // and 1 show customers and element 2 keeps its empty-slot state.
        int i = 0;
        foreach (GUICustomerElement customerElement in this.customerElements)
        {
            // Resetting to null first means an element with no matching customer ends up as an
            // empty slot rather than keeping stale data.
            customerElement.Initialize(null);
            if (i < TradingManager.Customers.Count)
            {
                customerElement.Initialize(TradingManager.Customers[i++]);
            }
        }
        this.SelectActiveCustomerElement(null);
    }

    public void SelectActiveCustomerElement(GUICustomerElement customerElement)
    {
        // The previous selection is cleared before the new one is marked, so at most one element
        // shows the selected look.
        if (this.selectedCustomerElement != null)
        {
            this.selectedCustomerElement.SetAsSelected(false);
        }
        if (customerElement != null)
        {
            customerElement.SetAsSelected(true);
        }
        this.selectedCustomerElement = customerElement;
        // Dismiss is only clickable while an element is selected, because OnClickDismiss reads the
        // selected element's Data.
        this.buttonDismissCustomer.isEnabled = this.selectedCustomerElement != null;
    }

    public void OnClickDismiss()
    {
        ((GUIDeleteQuest)GameManager.GetGUIElement(typeof(GUIDeleteQuest))).Initialize(this.selectedCustomerElement.Data);
    }

    public void OnClickDeliver()
    {
        TradingManager.ServeCustomerRequest((this.selectedCustomerElement != null) ? this.selectedCustomerElement.Data : null);
        this.OnClickClose();
    }

    public void OnClickLeaseTruck()
    {
        GameManager.GetGUIElement(typeof(GUILeaseTruck)).Open();
    }

    public void OnClickClose()
    {
        this.SelectActiveCustomerElement(null);
        GameManager.CloseOpenWindow();
    }

    public void OnClickWholesale()
    {
        GameManager.CloseOpenWindow();
        WholesaleCustomerManager.OpenOverviewWindow();
    }

    public override void Close()
    {
        // The camera is only moved back when the window was actually open, so closing an already
        // closed window leaves the view alone.
        if (this.IsOpen)
        {
            CameraController.MoveToPoint(new Vector3(-5f, 9f, -5.8f), Quaternion.Euler(0.0f, 45f, 0.0f), 1f, true);
        }
        base.Close();
    }

    private void Update()
    {
        // While the truck is in transit, the remaining time is cast to whole seconds. For example,
        // 65.7 is shown as 65 in minutes:seconds form.
        if (TradingManager.Trucks[0].TransitDuration > 0f)
        {
            if (!this.buttonDeliverCustomer.isEnabled)
            {
                this.buttonDeliverCustomer.isEnabled = true;
            }
            if (!this.labelTruckTime.gameObject.activeSelf)
            {
                this.labelTruckTime.gameObject.SetActive(true);
            }
            this.labelTruckTime.text = TimeAddon.ConvertSecondsToTimeString((int)TradingManager.Trucks[0].TransitDuration, TimeAddon.TimeFormatOptions.MinutesSeconds, false);
        }
        else
        {
            this.labelTruckTime.text = TranslationManager.GetTranslation("trading_ready");
            bool canDeliver = this.selectedCustomerElement != null && this.selectedCustomerElement.HasEnoughItems;
            // The button is compared before it is assigned, so its state is only written when it
            // changes rather than every frame.
            if (canDeliver != this.buttonDeliverCustomer.isEnabled)
            {
                this.buttonDeliverCustomer.isEnabled = canDeliver;
            }
        }
    }

	public void UpdateLeasingButton(bool truckAvailable) {
		// When a truck is available, the tween is rewound and stopped. Otherwise it plays forward.
		if (truckAvailable) {
			leasingButtonTween.ResetToBeginning();
			leasingButtonTween.enabled = false;
		}
		else {
			leasingButtonTween.PlayForward();
		}
	}
}
