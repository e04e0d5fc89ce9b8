/*
 * Fills and shows the money shop. Initialize maps the given packages onto a fixed set of package
 * slots and the current payment options onto payment slots, then opens the window. Open resets the
 * scroll view after a short wait and hides the action bar and HUDs, and Close also closes the open
 * window in GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIMoneyShop : GUIBase
{
	[SerializeField]
	private UIScrollView scrollView;
	[SerializeField]
	private List<GUIMoneyPackageItem> packageItemList = new List<GUIMoneyPackageItem>();
	[SerializeField]
	private List<GUIMoneyPaymentItem> paymentItemList = new List<GUIMoneyPaymentItem>();
	
	public override void Close()
	{
		base.Close();
		
		GameManager.CloseOpenWindow();
	}
	
	public void Initialize(List<CoinConvertManager.CoinPackage> packages)
	{
		int actualIndex=0;
		
		// With a null list the package slots are left as they were. Otherwise every slot is
		// hidden, and one is shown for each package up to the slot count. With 5 slots and 3
		// packages, slots 0–2 are shown and slots 3–4 stay hidden; packages beyond the slot count
		// are dropped.
		if(packages != null)
		{
			foreach (var item in packageItemList)
			{
				item.gameObject.SetActive(false);
			}
			
			foreach (var package in packages)
			{
				if(actualIndex < packageItemList.Count)
				{
					packageItemList[actualIndex].gameObject.SetActive(true);
					packageItemList[actualIndex].Initialize(package);
					
					actualIndex++;
				}
				else
				{
					break;
				}
			}
		}
		
		//payments
		actualIndex=0;
		
		// Payment slots are filled in order up to their count but are never hidden, so slots
		// without a new payment keep their earlier content.
		if(CoinConvertManager.CurrentMoneyPayments != null)
		{
			foreach (var payment in CoinConvertManager.CurrentMoneyPayments)
			{
				if(actualIndex < paymentItemList.Count)
				{
					paymentItemList[actualIndex].Initialize(payment);
					
					actualIndex++;
				}
				else
				{
					break;
				}
			}
		}
		
		Open();
	}
	
	public override void Open()
	{
		base.Open();
		
		StartCoroutine(ResetToBeginning());
		
		GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
		GameManager.HideHUDs(false, true, true);
	}
	
	IEnumerator ResetToBeginning()
	{
		// The reset waits 0.1 s after opening rather than running in Open itself.
		yield return new WaitForSeconds(0.1f);
		
		scrollView.ResetPosition();
	}
}
