/*
 * Story quest HUD button. It hides itself in Awake until UpdateButton finds quests, shows a
 * particle while a new quest ID is pending, and grows to 1.25 scale with another particle while
 * UpdateState(true) is in effect.
 */
using UnityEngine;

public class GUIStoryQuestButton : MonoBehaviour
{
	[SerializeField]
	ParticleSystem particleNewQuest;

	[SerializeField]
	ParticleSystem particleWindowOpen;

	void Awake()
	{
		gameObject.SetActive(false);
	}

	public void OnClickOpen()
	{
		StoryQuestManager.Initialize();
	}

	public void UpdateButton()
	{
		gameObject.SetActive(StoryQuestManager.ActualStoryQuests != null && StoryQuestManager.ActualStoryQuests.Count > 0);
		particleNewQuest.gameObject.SetActive(StoryQuestManager.NewStoryQuestID.HasValue);
	}

	public void UpdateState(bool enabled)
	{
		if (enabled)
		{
			transform.localScale = Vector3.one * 1.25f;
            particleWindowOpen.gameObject.SetActive(true);
		}
		else
		{
			transform.localScale = Vector3.one;
            particleWindowOpen.gameObject.SetActive(false);
		}
	}
}
