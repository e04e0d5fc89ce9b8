/*
 * Confirmation popup for deleting a customer order. Its icon is taken from the order's first item.
 */
using UnityEngine;

public class GUIDeleteQuest : GUIBase
{
    [SerializeField]
    private UISprite spriteIcon;

    private TradingManager.Customer quest { get; set; }

    public void Initialize(TradingManager.Customer quest)
    {
        Open();
        this.quest = quest;
        spriteIcon.spriteName = "Icon_" + quest.Items[0].ID;
    }

    public void OnClickDelete()
    {
        TradingManager.DeleteQuestRequest(quest);
        Close();
    }
}
