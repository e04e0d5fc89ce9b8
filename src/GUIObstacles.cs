/*
 * Popup listing what removing an obstacle costs in tool items and money, and removing it on click.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIObstacles : GUIBase
{
    [SerializeField]
    private GUIItemCost itemCostMoney;
    [SerializeField]
    private List<GUIItemCost> itemCostTools;
    [SerializeField]
    private UIButton buttonRemove;

    public void Initialize(ObstacleManager.ObstacleType obstacleType)
    {
        Open();
        bool canBuild = true;

        // Each tool slot shows one of the obstacle's required items, with the owned amount looked
        // up by item ID; slots beyond the item count are hidden.
        for (int i = 0; i < itemCostTools.Count; i++)
        {
            if (i < obstacleType.Items.Count)
            {
                itemCostTools[i].gameObject.SetActive(true);
                canBuild &= itemCostTools[i].Initialize("Icon_" + obstacleType.Items[i].ID,
                    ProductionManager.Items.Find(delegate(ProductionManager.Item obj)
                    {
                        return obj.ID == obstacleType.Items[i].ID;
                    }).Amount,
                    obstacleType.Items[i].Amount, string.Empty);
            }
            else
                itemCostTools[i].gameObject.SetActive(false);
        }

        canBuild &= itemCostMoney.Initialize("upcoin", GameManager.Player.Money, obstacleType.MoneyCost, string.Empty);
        buttonRemove.isEnabled = true;
    }

    public void OnClickRemove()
    {
        // Removal goes through ObstacleManager before the popup closes.
        ObstacleManager.DestroyObstacle();
        Close();
    }
}
