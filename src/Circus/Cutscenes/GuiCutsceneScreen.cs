/*
 * Shows the cutscene GUI by activating its object and playing the entry tweens forward, and hides
 * it again by deactivating the object.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Circus.Cutscenes
{
	/// <summary>
	/// Script attached to cutscene GUI 
	/// </summary>
	internal class GUICutsceneScreen : MonoBehaviour
	{
		[SerializeField]
		UILabel _lblTabToContinue;
		
		[SerializeField]
		List<UITweener> _showTweeners;
		
		
			
		//
		// ─── FUNCITONS ──────────────────────────────────────────────────────────────────
		//
		
		internal void Show()
		{
			gameObject.SetActive(true);
			foreach(UITweener tweener in _showTweeners)
			{
				// Hide only deactivates the object and never reverses or resets these tweens.
				tweener.PlayForward();
			}
		}
		
		internal void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
