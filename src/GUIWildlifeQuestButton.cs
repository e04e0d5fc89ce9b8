/*
 * Shows the button only while a wildlife quest exists whose StartTime is zero or less; clicking it
 * opens the quest info panel.
 */
using UnityEngine;

public class GUIWildlifeQuestButton : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		// The button starts hidden until UpdateButton is called.
		this.gameObject.SetActive(false) ;
	}

	public void UpdateButton() {
		this.gameObject.SetActive( WildlifeQuestManager.ActualWildlifeQuest != null && WildlifeQuestManager.ActualWildlifeQuest.StartTime <= 0 ) ;
	}

	public void OnClickOpenQuest() {
		GameManager.GetGUIElement( typeof( GUIWildlifeQuestInfo ) ).Open() ;
	}
}
