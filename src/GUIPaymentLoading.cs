using UnityEngine;

/// <summary>
/// Full-screen wait overlay while the store starts up or a purchase is being confirmed. Its
/// collider keeps the player from tapping the game until it is closed again.
/// </summary>
public class GUIPaymentLoading : GUIBase
{
	[SerializeField]
	private UILabel labelLoading;

	[SerializeField]
	private TweenRotation tweenSpinner;

	public override void Open()
	{
		labelLoading.text = TranslationManager.GetTranslation("payment_loading");
		base.Open();
		if (tweenSpinner != null)
		{
			tweenSpinner.ResetToBeginning();
			tweenSpinner.PlayForward();
		}
	}
}
