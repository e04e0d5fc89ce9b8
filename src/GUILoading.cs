/*
 * Drives the loading screen. Start slides the logo container in after a 1 s delay, turns off
 * object info displays and gives the logo a sideways impulse. FinishLoading plays the out tweens,
 * slides the logo back, zooms the camera and calls UnlockGame, which turns info displays back on
 * when the player is in their own game and outside the tutorial, and then deactivates the screen.
 * Restart shows the screen again for a later load.
 */
using Circus;
using Circus.Tutorials;
using SRF.UI;
using UnityEngine;


public class GUILoading: GUIBase
{
		[SerializeField]
		private GameObject          LogoContainer;
		[SerializeField]
		private Rigidbody2D         Logo;
		[SerializeField]
		private BoxCollider         boxCollider;
		[SerializeField]
		private UITweener[]			_tweensOut;
		[SerializeField]
		private UILabel				_lblLoadingPleaseWait;
		
		public void Restart()
		{
			gameObject.SetActive(true);
			LogoContainer.SetActive(true);
			ObjectInfoDisplayManager.DeactivateAllDisplays();
		}
		
		public void FinishLoading()
		{
			foreach (var tw in _tweensOut)
				if (tw != null)
					tw.PlayForward();

			_lblLoadingPleaseWait.gameObject.SetActive(false);
			
			// The delay is cleared so the reverse slide starts at once, unlike the 1 s delay set
			// in Start.
			LogoContainer.GetComponent<TweenPosition>().delay = 0f;
			LogoContainer.GetComponent<TweenPosition>().PlayReverse();
			
			CameraController.MoveToTotal(2.5f);
			
			// When no friend is being visited, displays are turned off here and then turned back
			// on in UnlockGame unless a tutorial is running. While visiting, their state is left
			// as it is.
			if(GameManager.ActualVisitedFriendID == null)
			{
				ObjectInfoDisplayManager.DeactivateAllDisplays();
			}
			
			UnlockGame();
		}

		void UnlockGame()
		{
			if (GameManager.ActualVisitedFriendID == null && !TutorialManager.InTutorial)
			{
				ObjectInfoDisplayManager.ActivateAllDisplays();
			}
			
			boxCollider.enabled = false;
			gameObject.SetActive (false);
		}
		
		void Start()
		{
			LogoContainer.GetComponent<TweenPosition>().delay = 1f;
			LogoContainer.GetComponent<TweenPosition>().PlayForward();
			
			ObjectInfoDisplayManager.DeactivateAllDisplays();

			Logo.AddRelativeForce(new Vector2(1f, 0f), ForceMode2D.Impulse);
		}

		public override void Open()
		{
			base.Open();

			// The "please wait" label is shown only while a friend's game is being loaded, that
			// is, when ActualVisitedFriendID is set.
			_lblLoadingPleaseWait.gameObject.SetActive(GameManager.ActualVisitedFriendID != null);
		}
}
