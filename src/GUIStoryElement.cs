/*
 * Shows one requirement of a story quest. The count label turns white with an outline when enough
 * is owned and dark red otherwise. The icon and jump target are chosen by requirement type.
 */
using UnityEngine;

public class GUIStoryElement : MonoBehaviour
{
    [SerializeField]
    private GUIJumpToBuilding jumpToBuildingScript = null;
    public UISprite spriteIcon;
    public UILabel labelCount;

    public void Initialize(StoryQuestManager.StoryQuestElement storyQuestElement)
    {
        // There is enough when the amount held is at least the amount needed.
        bool itemEnough = storyQuestElement.AmountHave >= storyQuestElement.AmountNeeded;

        // When enough is owned the count reads needed/needed, so 12 of 10 shows 10/10; otherwise
        // it reads have/needed, e.g. 3/10.
        if (itemEnough)
        {
            labelCount.color = new Color(1f, 1f, 1f);
            labelCount.effectStyle = UILabel.Effect.Outline;
            labelCount.effectColor = new Color(38 /255f, 38 /255f, 38 /255f, 230 / 255f);
        }
        else
        {
            labelCount.color = new Color(138 /255f, 17 / 255f, 30 / 255f);
            labelCount.effectStyle = UILabel.Effect.None;
        }

        // Count
        labelCount.text = ((itemEnough) ? (storyQuestElement.AmountNeeded) : (storyQuestElement.AmountHave)) + "/" + storyQuestElement.AmountNeeded;
        
        switch (storyQuestElement.Type)
        {
            case StoryQuestManager.StoryQuestElementType.Structure:
                // A structure needs a shop entry whose ID starts with "b_"; without one, the icon
                // and jump target are left as they were.
                ShopManager.ShopEntry buildingEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == storyQuestElement.ID && obj.ID.StartsWith("b_"));
                if (buildingEntry != null)
                {
                    // Icon
                    spriteIcon.spriteName = "Icon_b_" + storyQuestElement.ID;
                    jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.ShopBuilding, storyQuestElement.ID);
                }
                break;
            case StoryQuestManager.StoryQuestElementType.Animal:
                // Animals match any shop entry with this building ID and jump to the animal shop
                // tab rather than to a building.
                buildingEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == storyQuestElement.ID);
                if (buildingEntry != null)
                {
                    // Icon
                    spriteIcon.spriteName = "Icon_a_" + storyQuestElement.ID;
                    jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.ShopCategory, (int) ShopManager.ShopTab.Animals);
                }
                break;
            case StoryQuestManager.StoryQuestElementType.Item:
                ProductionManager.Item item = ProductionManager.Items.Find(obj => obj.ID == storyQuestElement.ID);
                // Items always get an icon and jump target, with no shop lookup.
                spriteIcon.spriteName = "Icon_" + storyQuestElement.ID;
                jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.Item, storyQuestElement.ID);
                break;
        }
    }
}
