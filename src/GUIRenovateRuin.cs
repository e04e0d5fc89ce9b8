/*
 * Fills the ruin-renovation popup from an obstacle type and building data, placing item, money and
 * coin costs into the fixed cost slots. Confirming destroys the obstacle through ObstacleManager
 * and closes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIRenovateRuin : GUIBase
{
	[SerializeField]
	private UISprite spriteIcon;

	[SerializeField]
	private UILabel labelDescription;

	[SerializeField]
	private UILabel labelWarning;

	[SerializeField]
	private UIImageButton buttonRenovate;

	[SerializeField]
	private UILabel labelRenovate;

	[SerializeField]
	private List<GUIItemCost> items;

	public void Initialize(ObstacleManager.ObstacleType obstacleType, BuildingManager.BuildingData buildingData, int requiredLevel)
	{
		Open();
		spriteIcon.spriteName = "Icon_b_" + buildingData.Type;
		labelDescription.text = TranslationManager.GetTranslation("popup_renovateRuin_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(buildingData.Name));
		bool moneyShown = false;
		bool coinsShown = false;
		// Slots are filled in order: one per obstacle item, then one money slot and one coin slot
		// if those costs are positive, and any leftover slots are hidden. For example, with 2
		// items, money 0, coins 5 and 4 slots, the slots show item, item, coins, then hidden.
		for (int i = 0; i < items.Count; i++)
		{
			items[i].gameObject.SetActive(true);
			if (i < obstacleType.Items.Count)
			{
				// Passes the Amount of the matching entry in ProductionManager.Items first and the
				// obstacle's required Amount second.
				ProductionManager.Item item = ProductionManager.Items.Find((ProductionManager.Item obj) => obj.ID == obstacleType.Items[i].ID);
				items[i].Initialize("Icon_" + item.ID, item.Amount, obstacleType.Items[i].Amount, string.Empty);
			}
			else if (!moneyShown && obstacleType.MoneyCost > 0)
			{
				moneyShown = true;
				items[i].Initialize("upcoin", GameManager.Player.Money, obstacleType.MoneyCost, string.Empty);
			}
			else if (!coinsShown && obstacleType.CoinCost > 0)
			{
				coinsShown = true;
				items[i].Initialize("Diamant", GameManager.Player.Coins, obstacleType.CoinCost, string.Empty);
			}
			else
			{
				items[i].gameObject.SetActive(false);
			}
		}
		// An ID of 0 replaces the renovate button with a warning; both texts insert requiredLevel
		// at %%VARIABLE%%.
		if (buildingData.ID == 0)
		{
			labelWarning.gameObject.SetActive(true);
			buttonRenovate.gameObject.SetActive(false);
			labelWarning.text = TranslationManager.GetTranslation("popup_renovateRuin_warning").Replace("%%VARIABLE%%", requiredLevel.ToString());
		}
		else
		{
			labelWarning.gameObject.SetActive(false);
			buttonRenovate.gameObject.SetActive(true);
			labelRenovate.text = TranslationManager.GetTranslation("popup_renovateRuin_btnRenovate").Replace("%%VARIABLE%%", requiredLevel.ToString());
		}
	}

	public void OnClickRenovate()
	{
		ObstacleManager.DestroyObstacle();
		Close();
	}
}
