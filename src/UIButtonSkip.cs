/*
 * Fades a skip button in with a given click handler and fades it out again, deactivating the
 * object once the fade-out finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIButtonSkip : MonoBehaviour
{
	[SerializeField]
	private TweenAlpha tweenAlpha;

	[SerializeField]
	private UIButton button;

	[SerializeField]
	private UILabel buttonLabel;

	public void Show(EventDelegate onClickEvent)
	{
		gameObject.SetActive(true);
		tweenAlpha.enabled = true;
		tweenAlpha.from = 0f;
		tweenAlpha.to = 1f;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
		gameObject.GetComponent<UISprite>().spriteName = gameObject.GetComponent<UIButton>().normalSprite;
		// Drops any HideSelf left by an earlier Hide, so a fade-out still running cannot
		// deactivate the button just shown.
		tweenAlpha.onFinished.Clear();
		buttonLabel.text = TranslationManager.GetTranslation("button_skip");

        button.onClick = new List<EventDelegate> { onClickEvent };
	}

	public void Hide()
	{
		tweenAlpha.enabled = true;
		tweenAlpha.from = 1f;
		tweenAlpha.to = 0f;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
		// Clicks are removed at the start of the fade, so the handler cannot fire while the button
		// fades out.
		button.onClick.Clear();
		tweenAlpha.AddOnFinished(new EventDelegate(HideSelf));
	}

	private void HideSelf()
	{
		tweenAlpha.onFinished.Clear();
		gameObject.SetActive(false);
    }
}
