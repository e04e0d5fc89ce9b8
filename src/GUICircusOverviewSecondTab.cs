/*
 * Summary tab that opens itself, closes the action bar, hides the HUDs and shows character count,
 * visitor count and overall happiness.
 */
using Characters;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GUICircusOverviewSecondTab : GUIBase
{
	[SerializeField] private UILabel labelArtists;
	[SerializeField] private UILabel labelHappiness;
	[SerializeField] private UILabel labelHappinessValue;
	[SerializeField] private UILabel labelVisitors;
	[SerializeField] private UIProgressBar progressHapiness;

	public void Initialize()
	{
		Open();
		GameManager.GetGUIElement(typeof(GUIActionBar)).Close();
		GameManager.HideHUDs(true, true, true);
		labelArtists.text = CircusCharacterManager.GetNumberOfCharacters() + " " + TranslationManager.GetTranslation("circusOverviewSecondTab_artists");
		labelVisitors.text = GameManager.Player.CircusVisitorCount + " " + TranslationManager.GetTranslation("circusOverviewSecondTab_visitors");
		var happiness = CircusCharacterManager.GetOverallHappiness();
		// One decimal place: a happiness of 82.34 shows 82.3% and sets the bar to 0.8234.
		labelHappinessValue.text = $"{happiness:0.0}%";
		progressHapiness.value = happiness / 100f;
		
	}

	public void OnClickClose()
	{
		Close();
	}
}
