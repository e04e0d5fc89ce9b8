using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every screen and popup: a window is open while its game object is active.
/// GameManager finds each one in its GUIElements list by type. A window may have a click blocker
/// behind it, shown while it is open, and tweens that play forward when it opens and backward when
/// it closes. Listeners hear every window that opens or closes.
/// </summary>
public class GUIBase : MonoBehaviour
{
	public static event Action<GUIBase> OnGuiBaseOpen;
	public static event Action<GUIBase> OnGuiBaseClose;

	public UISprite clickBlocker;
	public List<UITweener> windowOpenTweens = new List<UITweener>();
	public List<UITweener> windowCloseTweens = new List<UITweener>();

	public bool IsOpen
	{
		get { return gameObject.activeSelf; }
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
		if (clickBlocker != null)
		{
			clickBlocker.gameObject.SetActive(true);
		}
		foreach (UITweener tween in windowOpenTweens)
		{
			if (tween != null)
			{
				tween.PlayForward();
			}
		}
		if (OnGuiBaseOpen != null)
		{
			OnGuiBaseOpen(this);
		}
	}

	public virtual void Close()
	{
		foreach (UITweener tween in windowCloseTweens)
		{
			if (tween != null)
			{
				tween.PlayReverse();
			}
		}
		if (clickBlocker != null)
		{
			clickBlocker.gameObject.SetActive(false);
		}
		gameObject.SetActive(false);
		if (OnGuiBaseClose != null)
		{
			OnGuiBaseClose(this);
		}
	}
}
