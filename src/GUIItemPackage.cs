/*
 * A package tile that shows a closed-box icon and can be flipped to show what the package holds.
 * Initialize resets the tile to the icon side, enables any BoxCollider and fills a 4-slot grid and
 * a 9-slot grid from the non-null items. OnClickSwitchBox starts SwitchBox, which plays the
 * TweenScale and at its midpoint toggles between the icon and the grid that fits the item count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUIItemPackage : MonoBehaviour
{
	[SerializeField]
	private UISprite spriteIcon;
	[SerializeField]
	private List<GUIItemCount> layout9Items;
	[SerializeField]
	private List<GUIItemCount> layout4Items;
	[SerializeField]
	private GameObject layout9ItemsContainer;
	[SerializeField]
	private GameObject layout4ItemsContainer;
	private List<ProductionManager.Item> currentItems;

	public void Initialize(List<ProductionManager.Item> items)
	{
		// Kept so that SwitchBox can later pick the grid by item count.
		this.currentItems = items;
		this.layout4ItemsContainer.SetActive(false);
		this.layout9ItemsContainer.SetActive(false);
		this.spriteIcon.gameObject.SetActive(true);
		if (base.GetComponent<BoxCollider>() != null)
		{
			base.GetComponent<BoxCollider>().enabled = true;
		}
		// Every slot is hidden first, so slots filled by an earlier, longer list do not stay
		// visible.
		foreach (var item in this.layout4Items)
		{
			item.gameObject.SetActive(false);
		}
		foreach (var item2 in this.layout9Items)
		{
			item2.gameObject.SetActive(false);
		}
		// num counts only the non-null items, so nulls leave no gaps: the first four items fill
		// both grids, and items five to nine fill only the large one.
		int num = 0;
		using (var enumerator = items.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				var item3 = enumerator.Current;
				if (item3 != null)
				{
					if (num < 4)
					{
						this.layout4Items[num].gameObject.SetActive(true);
						this.layout4Items[num].Initialize("Icon_" + item3.ID, "x " + item3.Amount, ProductionManager.GetItemName(item3.ID), string.Empty);
					}
					if (num < 9)
					{
						this.layout9Items[num].gameObject.SetActive(true);
						this.layout9Items[num].Initialize("Icon_" + item3.ID, "x " + item3.Amount, ProductionManager.GetItemName(item3.ID), string.Empty);
					}
					num++;
				}
			}
		}
	}

	public void OnClickSwitchBox()
	{
		base.StartCoroutine(this.SwitchBox());
	}

	private IEnumerator SwitchBox()
	{
		base.GetComponent<TweenScale>().ResetToBeginning();
		base.GetComponent<TweenScale>().PlayForward();
		// The content swaps at half the tween duration, while the tile is mid-scale.
		yield return new WaitForSeconds(base.GetComponent<TweenScale>().duration * 0.5f);
		if (this.layout4ItemsContainer.activeSelf || this.layout9ItemsContainer.activeSelf)
		{
			this.layout4ItemsContainer.SetActive(false);
			this.layout9ItemsContainer.SetActive(false);
			this.spriteIcon.gameObject.SetActive(true);
		}
		else
		{
			this.spriteIcon.gameObject.SetActive(false);
			// This count includes null entries, unlike num above. Three items open the 4-slot grid
			// and seven open the 9-slot grid. With more than nine items, neither grid appears and
			// only the icon is hidden.
			if (this.currentItems != null && this.currentItems.Count <= 4)
			{
				this.layout4ItemsContainer.SetActive(true);
			}
			if (this.currentItems != null && this.currentItems.Count > 4 && this.currentItems.Count <= 9)
			{
				this.layout9ItemsContainer.SetActive(true);
			}
		}
	}
}
