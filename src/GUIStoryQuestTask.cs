/*
 * Builds one quest task line. It fills an icon, a jump-to target and a translated, color-tagged
 * description with a progress count, choosing the lookup by element type: structure, animal or
 * item.
 */
using UnityEngine;

public class GUIStoryQuestTask : MonoBehaviour
{
	[SerializeField]
	UISprite spriteIcon;

	[SerializeField]
	UILabel labelDescription;

	[SerializeField]
    GUIJumpToBuilding jumpToBuildingScript;

	public void Initialize(StoryQuestManager.StoryQuestElement storyQuestElement)
	{
		string result = string.Empty;
		// Once AmountHave reaches AmountNeeded, the shown count is capped at the need; have 7 of 5
		// displays " (5 / 5)".
		bool finished = storyQuestElement.AmountHave >= storyQuestElement.AmountNeeded;
		string amount = " (" + (finished ? storyQuestElement.AmountNeeded : storyQuestElement.AmountHave) + " / " + storyQuestElement.AmountNeeded + ")";
		string name = string.Empty;
		string description = string.Empty;
		switch (storyQuestElement.Type)
		{
			case StoryQuestManager.StoryQuestElementType.Structure:
				// Only shop entries whose ID starts with "b_" count as structures. If none
				// matches, name and description stay empty and the line shows only the count.
				ShopManager.ShopEntry structureEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == storyQuestElement.ID && obj.ID.StartsWith("b_"));
				if (structureEntry == null)
				{
					break;
				}
				name = TranslationManager.GetTranslation(structureEntry.Name);
				description = TranslationManager.GetTranslation("storyQuest_questInfo_structure");
				spriteIcon.spriteName = "Icon_b_" + storyQuestElement.ID;
				jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.ShopBuilding, storyQuestElement.ID);
                break;
			case StoryQuestManager.StoryQuestElementType.Animal:
				// Animals match any shop entry with that BuildingID, and the description is just
				// the placeholder, so the text becomes the translated name alone.
				structureEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == storyQuestElement.ID );
				if (structureEntry == null)
				{
					break;
				}
				name = TranslationManager.GetTranslation(structureEntry.Name);
				description = "%%VARIABLE%%";
				spriteIcon.spriteName = "Icon_a_" + storyQuestElement.ID;
                jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.ShopCategory, 5);
                break;
			case StoryQuestManager.StoryQuestElementType.Item:
				ProductionManager.Item item = ProductionManager.Items.Find(obj => obj.ID == storyQuestElement.ID);
				name = TranslationManager.GetTranslation(item.Name);
				description = TranslationManager.GetTranslation("storyQuest_questInfo_action_" + item.QuestType);
				spriteIcon.spriteName = "Icon_" + storyQuestElement.ID;
                jumpToBuildingScript.Initialize(GUIJumpToBuilding.JumpType.Item, storyQuestElement.ID);
                break;
		}
		// NGUI markup: [RRGGBB] sets a color, [-] ends it and [b]...[/b] bolds; finished tasks get
		// bold and a different color.
		result += finished ? "[b][67B839]" : "[643232]";
		result += description.Replace("%%VARIABLE%%", name) + amount + "[-]";
		if (finished)
		{
			result += "[/b]";
		}
		labelDescription.text = result;
	}
}
