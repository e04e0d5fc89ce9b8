/*
 * Holds one purchasable package's values and derives a percentage from BonusValue against Value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;


namespace Alvario.Modules.Payment
{
	public class PaymentItem
	{
		public int Value;
		public int BonusValue;
		public string Tier;
		public bool IsBonusOffer;
		public string PackageId;
		public ProductType Type;
		public List<int> BonusItems;
		public int IngameCurrency;

		public int Discount
		{
			get
			{
				// BonusValue 10 and Value 20 give (0.5 - 1) * 100, which is -50.
				return Mathf.RoundToInt( ( (float)this.BonusValue / (float)this.Value - 1f ) * 100f );
			}
		}
	}
}
