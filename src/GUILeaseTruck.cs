/*
 * A dialog for leasing extra trucks. Open decides which display objects to show from the trucks
 * already held, then fills the lease buttons with the offers for the truck not yet leased. Update
 * rewrites the remaining lease time of trucks 2 and 3 every frame. OnClickLease finds the clicked
 * button through UIButton.current and sends a lease request with the offer ID that ShowLeasingCost
 * stored on it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUILeaseTruck : GUIBase
{
	[Serializable]
	private class LeaseButton
	{
		[SerializeField]
		public UIButton ButtonLease;
		[SerializeField]
		public UILabel LabelTime;
		[SerializeField]
		public UILabel LabelCost;
		[SerializeField]
		public UILabel LabelDiscount;

		public int ID { get; set; }
	}

	[SerializeField]
	private List<LeaseButton> leaseButtons;
	[SerializeField]
	private List<GameObject> displays;
	[SerializeField]
	private List<UILabel> labelsTime;
	[SerializeField]
	private UISprite spriteTruck;

	public override void Open()
	{
		base.Open();
		// All displays are hidden first, so each branch below only switches on what it needs.
		this.displays.ForEach(delegate(GameObject obj)
		{
			obj.SetActive(false);
		});
		// With three or more trucks, both leased trucks' displays stack at y 270 and y 80 with
		// display 5, and no offers are filled in.
		if (TradingManager.Trucks.Count >= 3)
		{
			this.displays[1].SetActive(true);
			this.displays[1].transform.localPosition = new Vector3(0f, 270f, 0f);
			this.displays[2].SetActive(true);
			this.displays[2].transform.localPosition = new Vector3(0f, 80f, 0f);
			this.displays[5].SetActive(true);
			return;
		}
		// If truck 2 is held, its display is centred and the offers shown are for truck 3; the
		// next branch mirrors this.
		if (TradingManager.Trucks.Exists((TradingManager.Truck obj) => obj.ID == 2))
		{
			this.displays[0].SetActive(true);
			this.displays[1].SetActive(true);
			this.displays[1].transform.localPosition = Vector3.zero;
			this.displays[4].SetActive(true);
			this.ShowLeasingCost(TradingManager.LeasingTypes.FindAll((TradingManager.LeasingType obj) => obj.TruckID == 3));
			return;
		}
		if (TradingManager.Trucks.Exists((TradingManager.Truck obj) => obj.ID == 3))
		{
			this.displays[0].SetActive(true);
			this.displays[2].SetActive(true);
			this.displays[2].transform.localPosition = Vector3.zero;
			this.displays[4].SetActive(true);
			this.ShowLeasingCost(TradingManager.LeasingTypes.FindAll((TradingManager.LeasingType obj) => obj.TruckID == 2));
			return;
		}
		// If neither extra truck is held, the offers shown are for truck 2.
		this.displays[3].SetActive(true);
		this.displays[0].SetActive(true);
		this.ShowLeasingCost(TradingManager.LeasingTypes.FindAll((TradingManager.LeasingType obj) => obj.TruckID == 2));
	}

	private void ShowLeasingCost(List<TradingManager.LeasingType> leasingTypes)
	{
		// The loop runs over leaseButtons.Count, so it reads one offer per button in the order
		// FindAll returns them.
		for (int i = 0; i < this.leaseButtons.Count; i++)
		{
			string timeText = string.Empty;
			// The DaysHours string is split on ':' into days and hours, and only the larger
			// non-zero unit is shown. "1:12" becomes "1 day", "0:5" becomes "5 hours", and "0:0"
			// leaves the text empty.
			string daysHours = TimeAddon.ConvertSecondsToTimeString(leasingTypes[i].Duration, TimeAddon.TimeFormatOptions.DaysHours, false);
			int days = int.Parse(daysHours.Split(new char[]
			{
				':'
			})[0]);
			int hours = int.Parse(daysHours.Split(new char[]
			{
				':'
			})[1]);
			if (days > 0)
			{
				timeText = timeText + days + " ";
				timeText += ((days != 1) ? TranslationManager.GetTranslation("days") : TranslationManager.GetTranslation("day"));
			}
			else if (hours > 0)
			{
				timeText = timeText + hours + " ";
				timeText += ((hours != 1) ? TranslationManager.GetTranslation("hours") : TranslationManager.GetTranslation("hour"));
			}
			this.leaseButtons[i].LabelTime.text = timeText;
			this.leaseButtons[i].LabelCost.text = leasingTypes[i].Cost.ToString();
			// The discount label shows only for a positive value, for example 20 as "20%".
			if (leasingTypes[i].Discount > 0)
			{
				this.leaseButtons[i].LabelDiscount.gameObject.SetActive(true);
				this.leaseButtons[i].LabelDiscount.text = leasingTypes[i].Discount + "%";
			}
			else
			{
				this.leaseButtons[i].LabelDiscount.gameObject.SetActive(false);
			}
			this.leaseButtons[i].ID = leasingTypes[i].ID;
		}
	}

	private void Update()
	{
		// Label 0 belongs to truck 2 and label 1 to truck 3. LeasingDuration is cut to whole
		// seconds before formatting.
		foreach (var current in TradingManager.Trucks)
		{
			if (current.ID == 2)
			{
				this.labelsTime[0].text = TimeAddon.ConvertSecondsToTimeString((int)current.LeasingDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
			}
			else if (current.ID == 3)
			{
				this.labelsTime[1].text = TimeAddon.ConvertSecondsToTimeString((int)current.LeasingDuration, TimeAddon.TimeFormatOptions.HoursMinutesSeconds, false);
			}
		}
	}

	private void ShowRemainingLeasingTime(int truckIndex)
	{
	}

	public void OnClickLease()
	{
		// UIButton.current is the button whose click is being handled, which is how one shared
		// handler tells the offers apart.
		LeaseButton leaseButton = this.leaseButtons.Find((LeaseButton obj) => obj.ButtonLease == UIButton.current);
		TradingManager.LeaseTruckRequest(leaseButton.ID);
		base.Close();
	}
}
