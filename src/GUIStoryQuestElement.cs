/*
 * A quest button in the story quest list: it stores the quest ID, shows the translated title and a
 * check mark when finished, and on click shows that quest in the GUIStoryQuest window.
 */
using UnityEngine;

public class GUIStoryQuestElement : MonoBehaviour
{
	[SerializeField]
	UILabel labelHead;

	[SerializeField]
	UISprite spriteCheck;

	public int ID { get; private set; }

	public UIButton Button;

	public void Initialize(int storyQuestID, bool finished)
	{
		ID = storyQuestID;
		labelHead.text = TranslationManager.GetTranslation("storyQuest_questHead_" + storyQuestID);
		spriteCheck.gameObject.SetActive(finished);
	}

	public void OnClickOpen()
	{
		((GUIStoryQuest)GameManager.GetGUIElement(typeof(GUIStoryQuest))).ShowInfo(ID);
	}
}
