/*
 * Drives the circus show window: it lists the round's shows across pages of presentation slots,
 * fills a detail panel for one selected show, and routes clicks to CircusShowManager, GUIShowPopup
 * or GUIStartShowWithPremium. Open picks a show to preselect. UpdatePresentations then filters the
 * list and works out the page, ShowPresentations fills the slots and the round-state buttons, and
 * ShowInfo fills the detail panel. shownCircusShowID links these steps: it disables the selected
 * slot's button and is the ID sent with start and switch requests. FixedUpdate refreshes the
 * countdown, and once time is three seconds past zero in an unfinished round, it clears the shows
 * and closes the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUICircusShow : GUIBase
{
	[SerializeField]
	private static GameObject instantiatedCharacterModel;

	[SerializeField]
	private UIButton buttonBackwards;

	[SerializeField]
	private UIImageButton buttonCollectRewards;

	[SerializeField]
	private UIImageButton buttonExtendTime;

	[SerializeField]
	private UIButton buttonForward;

	[SerializeField]
	private UIImageButton buttonRequestNewShow;

	[SerializeField]
	private UIImageButton buttonRequestNewShows;

	[SerializeField]
	private UIImageButton buttonStartShow;

	[SerializeField]
	private UIImageButton buttonStartShowForCoins;

	[SerializeField]
	private UITexture characterRenderTexture;

	[SerializeField]
	private List<GUICircusShowPresentation> circusShowPresentations;

	[SerializeField]
	private GameObject containerPageView;

	[SerializeField]
	private UISprite directorSprite;

	[SerializeField]
	private UILabel labelDisplayDesc;

	[SerializeField]
	private UILabel labelDisplayHead;

	[SerializeField]
	private UILabel labelLevelLimit;

	[SerializeField]
	private UILabel labelMoneyCoinReward;

	[SerializeField]
	private UILabel labelNoShowsFound;

	[SerializeField]
	private UILabel labelOverallVisitors;

	[SerializeField]
	private UILabel labelPage;

	[SerializeField]
	private UILabel labelRequestNewShow;

	[SerializeField]
	private UILabel labelReward;

	[SerializeField]
	private UILabel labelRewards;

	[SerializeField]
	private UILabel labelStartShowForCoins;

	[SerializeField]
	private UILabel labelTimeLeft;

	[SerializeField]
	private UILabel labelVisitorReward;

	[SerializeField]
	private UILabel _lblTimeLeft2;

	[SerializeField]
	private UILabel _lblNewShowsIn;

	/// <summary>
	/// Holds -1 until the first SwitchPresenterPortraitAnimation run after Open. While it is -1,
	/// that run keeps the current portrait and then sets this to 1, so later runs fade between
	/// portraits.
	/// </summary>
	private int lastArtistID;

	/// <summary>
	/// Page count for shownCircusShows, computed in UpdatePresentations; it is 0 when the list is
	/// empty.
	/// </summary>
	private int maxPage;

	/// <summary>
	/// 1-based current page. OnClickForward and OnClickBackwards change it by one and rely on
	/// ShowPresentations disabling those buttons at the ends.
	/// </summary>
	private int page;

	[SerializeField]
	private GameObject rightWindowContent;

	[SerializeField]
	private GUIItemCount roundReward;

	[SerializeField]
	private List<GUICircusShowElement> showElements;

	private CircusShowManager.CircusShow shownCircusShow;

	/// <summary>
	/// ID of the show in the detail panel; slot buttons with this ID are disabled, and start and
	/// switch requests use it.
	/// </summary>
	private int shownCircusShowID;

	/// <summary>
	/// Either ActualCircusShows itself or a FindAll copy holding only locked shows, depending on
	/// showOnlyLocked; paging indexes into this list.
	/// </summary>
	private List<CircusShowManager.CircusShow> shownCircusShows;

	private bool showOnlyLocked;

	[SerializeField]
	private UISprite showRewardsBackground;

	[SerializeField]
	private UISprite spriteMoneyCoinReward;

	/// <summary>
	/// Time.time at which FixedUpdate next rewrites the countdown labels, so the text is rebuilt at
	/// most every 0.25 seconds.
	/// </summary>
	private float timerUpdateTimeLeft;

	[SerializeField]
	private UIToggle toggleUnlockedShows;

	[SerializeField]
	private UISprite[] _sprRewardStars;

	public override void Close()
	{
		// Remove the character model before the base window closes.
		DestroyInstantiatedCharacterModel();
		base.Close();
	}

	public void OnClickBackwards()
	{
		// No range check here; buttonBackwards is disabled on page 1 by ShowPresentations.
		page--;
		ShowPresentations();
	}

	public void OnClickClose()
	{
		DestroyInstantiatedCharacterModel();
		GameManager.CloseOpenWindow();
	}

	public void OnClickCollectRewards()
	{
		// The window closes before the manager is asked to collect the round rewards.
		OnClickClose();
		CircusShowManager.CollectRoundRewards();
	}

	public void OnClickExtendTime()
	{
		GameManager.GetGUIElement<GUIShowPopup>().Initialize(GUIShowPopup.ShowPremiumPopupState.ExtendTime);
	}

	public void OnClickForward()
	{
		page++;
		ShowPresentations();
	}

	public void OnClickRequestNewShow()
	{
		// Opens the paid switch popup for the selected show; the switch request is sent only from
		// that popup's premium button.
		GUIShowPopup guiShowPopup = GameManager.GetGUIElement<GUIShowPopup>();
		guiShowPopup.Initialize(GUIShowPopup.ShowPremiumPopupState.SwitchShow, shownCircusShowID);
	}

	public void OnClickRequestNewShows()
	{
		GUIShowPopup guiShowPopup = GameManager.GetGUIElement<GUIShowPopup>();
		guiShowPopup.Initialize(GUIShowPopup.ShowPremiumPopupState.RequestNewShows);
	}

	public void OnClickStartShow()
	{
		OnClickClose();
		CircusShowManager.StartShow(shownCircusShowID);
	}

	public void OnClickStartShowForCoins()
	{
		// Closes this window, then hands the selected show object to the premium start popup.
		GameManager.CloseOpenWindow();
		GUIStartShowWithPremium startShowPopup = (GUIStartShowWithPremium)GameManager.GetGUIElement(typeof(GUIStartShowWithPremium));
		startShowPopup.Initialize(shownCircusShow);
	}

	public void OnClickToggleLockedShows()
	{
		// Rebuilds the list only when the toggle state actually differs from the stored flag;
		// UpdatePresentations keeps the selected show's page.
		if (toggleUnlockedShows.value != showOnlyLocked)
		{
			showOnlyLocked = toggleUnlockedShows.value;
			UpdatePresentations(shownCircusShowID);
		}
	}

	public override void Open()
	{
		// With no shows nothing happens, and the window stays closed.
		if (CircusShowManager.ActualCircusShows != null && CircusShowManager.ActualCircusShows.Count > 0)
		{
			// Preselection order: the first locked show that is ready to unlock, else the first
			// locked show, else the last show in the list.
			CircusShowManager.CircusShow showToDisplay = CircusShowManager.ActualCircusShows.Find((CircusShowManager.CircusShow obj) => !obj.Unlocked && obj.ReadyToUnlock);
			if (showToDisplay == null)
			{
				showToDisplay = CircusShowManager.ActualCircusShows.Find((CircusShowManager.CircusShow obj) => !obj.Unlocked);
			}
			if (showToDisplay == null)
			{
				showToDisplay = CircusShowManager.ActualCircusShows[CircusShowManager.ActualCircusShows.Count - 1];
			}
			characterRenderTexture.gameObject.SetActive(value: false);
			// Reset so the first ShowInfo after opening keeps the current director portrait with
			// no fade.
			lastArtistID = -1;
			base.Open();
			// Slots are filled before ShowInfo, so ShowInfo's loop sees the new slot IDs when it
			// disables the selected one.
			UpdatePresentations(showToDisplay.ID);
			ShowInfo(showToDisplay);
		}
	}

	public void ShowInfo(int circusShowID)
	{
		// An ID not in ActualCircusShows is ignored and the panel is left unchanged.
		CircusShowManager.CircusShow circusShow = CircusShowManager.ActualCircusShows.Find((CircusShowManager.CircusShow obj) => obj.ID == circusShowID);
		if (circusShow != null)
		{
			ShowInfo(circusShow);
		}
	}

	public void ShowInfo(CircusShowManager.CircusShow circusShow)
	{
		// A null show refreshes only the overall visitor total.
		if (circusShow == null)
		{
			CountAllVisitors();
			return;
		}
		shownCircusShowID = circusShow.ID;
		shownCircusShow = circusShow;
		foreach (GUICircusShowPresentation circusShowPresentation in circusShowPresentations)
		{
			circusShowPresentation.Button.isEnabled = shownCircusShowID != circusShowPresentation.ID;
		}
		// Integer Random.Range excludes the upper bound, so variants 1 to 5 are picked, and
		// headline and description are chosen independently.
		labelDisplayHead.text = TranslationManager.GetTranslation("circusShow_showHead_V" + UnityEngine.Random.Range(1, 6));
		labelDisplayDesc.text = TranslationManager.GetTranslation("circusShow_showDesc_V" + UnityEngine.Random.Range(1, 6));
		labelReward.text = TranslationManager.GetTranslation("circusShow_reward");
		labelVisitorReward.text = "+" + circusShow.RewardVisitors;
		spriteMoneyCoinReward.enabled = true;
		// Only one reward is shown, in the order coins, money, points, then item. For example, a
		// show with 0 coins and 500 money shows 500 with the upcoin sprite. If there is none, the
		// label is emptied and the sprite hidden.
		if (circusShow.RewardCoins > 0)
		{
			labelMoneyCoinReward.text = circusShow.RewardCoins.ToString();
			spriteMoneyCoinReward.spriteName = "Diamant";
		}
		else if (circusShow.RewardMoney > 0)
		{
			labelMoneyCoinReward.text = circusShow.RewardMoney.ToString();
			spriteMoneyCoinReward.spriteName = "upcoin";
		}
		else if (circusShow.RewardPoints > 0)
		{
			labelMoneyCoinReward.text = circusShow.RewardPoints.ToString();
			spriteMoneyCoinReward.spriteName = "Level";
		}
		else if (circusShow.RewardItem != null && circusShow.RewardItem.ID > 0)
		{
			labelMoneyCoinReward.text = circusShow.RewardItem.Amount.ToString();
			spriteMoneyCoinReward.spriteName = "Icon_" + circusShow.RewardItem.ID;
		}
		else
		{
			labelMoneyCoinReward.text = string.Empty;
			spriteMoneyCoinReward.enabled = false;
		}
		// Locked shows that are ready, or any locked show under FakeStart, get the start button.
		// Other locked shows get the switch button if Switchable. Unlocked shows get no action
		// button. The coins start button is hidden in every branch.
		if (!circusShow.Unlocked)
		{
			if (circusShow.ReadyToUnlock || CircusShowManager.Instance.FakeStart)
			{
				buttonStartShow.gameObject.SetActive(value: true);
				buttonStartShowForCoins.gameObject.SetActive(value: false);
				buttonRequestNewShow.gameObject.SetActive(value: false);
			}
			else
			{
				buttonStartShow.gameObject.SetActive(value: false);
				buttonStartShowForCoins.gameObject.SetActive(value: false);
				buttonRequestNewShow.gameObject.SetActive(circusShow.Switchable);
				// Puts the current switch price into the translation's placeholder.
				labelRequestNewShow.text = TranslationManager.GetTranslation("circusShow_newShow").Replace("%%VARIABLE%%", CircusShowManager.ShowSwitchPrice.ToString());
			}
		}
		else
		{
			buttonStartShow.gameObject.SetActive(value: false);
			buttonStartShowForCoins.gameObject.SetActive(value: false);
			buttonRequestNewShow.gameObject.SetActive(value: false);
		}
		// The level check runs after the button setup, so a level too low hides the start buttons
		// again.
		labelLevelLimit.gameObject.SetActive(value: false);
		if (GameManager.Player.Level < circusShow.MinimumLevel)
		{
			labelLevelLimit.text = TranslationManager.GetTranslation("circusShow_levelLimit") + circusShow.MinimumLevel;
			labelLevelLimit.gameObject.SetActive(value: true);
			buttonStartShow.gameObject.SetActive(value: false);
			buttonStartShowForCoins.gameObject.SetActive(value: false);
		}
		else if (circusShow.MinimumLevel > GameManager.Player.Level)
		{
			labelLevelLimit.text = TranslationManager.GetTranslation("circusShow_availableFromLevel") + circusShow.MinimumLevel;
			labelLevelLimit.gameObject.SetActive(value: true);
		}
		else if (circusShow.Elements.Find((CircusShowManager.CircusShowElement obj) => obj.BuildingID > 0 && !obj.ProtagonistExistsInAccount) != null)
		{
			labelLevelLimit.text = TranslationManager.GetTranslation("circusShow_missingActor");
			labelLevelLimit.gameObject.SetActive(value: true);
		}
		// Clears each element's cached building reference before the element views are initialized
		// below.
		foreach (CircusShowManager.CircusShowElement element in circusShow.Elements)
		{
			if (element != null)
			{
				element.BuildingReference = null;
			}
		}
		// Slots match elements by index. A slot is shown only if its element exists and has a
		// BuildingID above 0, so elements past the slot count are never displayed.
		for (int i = 0; i < showElements.Count; i++)
		{
			if (i < circusShow.Elements.Count && circusShow.Elements[i].BuildingID > 0)
			{
				showElements[i].gameObject.SetActive(value: true);
				showElements[i].Initialize(circusShow.Elements[i]);
			}
			else
			{
				showElements[i].gameObject.SetActive(value: false);
			}
		}
		// Starts a new portrait coroutine on every ShowInfo call.
		StartCoroutine(SwitchPresenterPortraitAnimation());
		CountAllVisitors();
	}

	private void CountAllVisitors()
	{
		// Sums RewardVisitors over unlocked shows in the full list, ignoring the locked filter;
		// for example, unlocked shows with 10 and 25 give 35.
		int overallVisitors = 0;
		foreach (CircusShowManager.CircusShow actualCircusShow in CircusShowManager.ActualCircusShows)
		{
			if (actualCircusShow.Unlocked)
			{
				overallVisitors += actualCircusShow.RewardVisitors;
			}
		}
		labelOverallVisitors.text = overallVisitors.ToString();
	}

	private void DestroyInstantiatedCharacterModel()
	{
		// The field is static, so the model is shared across every instance of this window.
		if (instantiatedCharacterModel != null)
		{
			UnityEngine.Object.Destroy(instantiatedCharacterModel);
		}
	}

	private void FixedUpdate()
	{
		if (timerUpdateTimeLeft < Time.time)
		{
			timerUpdateTimeLeft = Time.time + 0.25f;
			// Negative time is clamped to 0, then floored to whole seconds; for example, 90.7
			// becomes 90.
			string text = TimeAddon.ConvertSecondsToTimeString((int)Math.Floor((CircusShowManager.TimeLeft <= 0.0) ? 0.0 : CircusShowManager.TimeLeft));
			labelTimeLeft.text = text;
			_lblTimeLeft2.text = text;
		}
		// Fires once TimeLeft is 3 seconds or more past zero in an unfinished round. Clearing the
		// list makes Count 0, so it does not fire again before a new overview arrives.
		if (CircusShowManager.TimeLeft <= -3.0 && CircusShowManager.ActualCircusShows.Count > 0 && !CircusShowManager.CurrentRoundFinished)
		{
			CircusShowManager.Instance.NewShowsRequested = true;
			CircusShowManager.ActualCircusShows.Clear();
			NetworkRequests.GetCircusShowOverview();
			OnClickClose();
		}
	}

	private void ShowPresentations()
	{
		labelRewards.text = TranslationManager.GetTranslation("circusShow_rewards");
		// The round reward shows a structure item first, then premium, then money; if all are 0,
		// roundReward keeps its previous content.
		if (CircusShowManager.CurrentRoundStructureReward > 0)
		{
			roundReward.Initialize(new ProductionManager.Item
			{
				ID = CircusShowManager.CurrentRoundStructureReward,
				Amount = 1
			});
		}
		else if (CircusShowManager.CurrentRoundPremiumReward > 0)
		{
			roundReward.Initialize("Diamant", CircusShowManager.CurrentRoundPremiumReward);
		}
		else if (CircusShowManager.CurrentRoundMoneyReward > 0)
		{
			roundReward.Initialize("upcoin", CircusShowManager.CurrentRoundMoneyReward);
		}
		// The pager depends on the total show count above 6, not on the filtered list.
		containerPageView.SetActive(CircusShowManager.ActualCircusShows.Count > 6);
		labelPage.text = page + " / " + maxPage;
		buttonForward.isEnabled = page < maxPage;
		buttonBackwards.isEnabled = page > 1;
		int visiblePresentations = 0;
		for (int i = 0; i < circusShowPresentations.Count; i++)
		{
			// Index into the filtered list; with 6 slots, page 2 and slot 0 give index 6.
			int showIndex = (page - 1) * circusShowPresentations.Count + i;
			if (shownCircusShows != null && showIndex < shownCircusShows.Count)
			{
				circusShowPresentations[i].gameObject.SetActive(value: true);
				circusShowPresentations[i].Initialize(shownCircusShows[showIndex], i + 1);
				visiblePresentations++;
			}
			else
			{
				circusShowPresentations[i].gameObject.SetActive(value: false);
			}
		}
		// If every show has started and the round is rewarded, only the request-new-shows button
		// shows. If every show has started but the round is not rewarded, collect rewards shows.
		// Otherwise extend time, the countdown and the stars show.
		if (CircusShowManager.CheckAllShowsStarted())
		{
			if (CircusShowManager.CurrentRoundRewarded)
			{
				buttonExtendTime.gameObject.SetActive(value: false);
				buttonRequestNewShows.gameObject.SetActive(value: true);
				buttonCollectRewards.gameObject.SetActive(value: false);
				showRewardsBackground.gameObject.SetActive(value: false);
				labelTimeLeft.gameObject.SetActive(value: false);
				foreach (UISprite rewardStar in _sprRewardStars)
				{
					rewardStar.gameObject.SetActive(value: false);
				}
			}
			else
			{
				buttonExtendTime.gameObject.SetActive(value: false);
				buttonRequestNewShows.gameObject.SetActive(value: false);
				buttonCollectRewards.gameObject.SetActive(value: true);
				showRewardsBackground.gameObject.SetActive(value: true);
				labelTimeLeft.gameObject.SetActive(value: false);
				foreach (UISprite rewardStar in _sprRewardStars)
				{
					rewardStar.gameObject.SetActive(value: false);
				}
			}
		}
		else
		{
			buttonRequestNewShows.gameObject.SetActive(value: false);
			showRewardsBackground.gameObject.SetActive(value: true);
			buttonExtendTime.gameObject.SetActive(value: true);
			buttonCollectRewards.gameObject.SetActive(value: false);
			labelTimeLeft.gameObject.SetActive(value: true);
			foreach (UISprite rewardStar in _sprRewardStars)
			{
				rewardStar.gameObject.SetActive(value: true);
			}
		}
		// The second countdown and the new-shows label follow the request-new-shows button's
		// visibility.
		_lblTimeLeft2.gameObject.SetActive(buttonRequestNewShows.gameObject.activeSelf);
		_lblNewShowsIn.gameObject.SetActive(buttonRequestNewShows.gameObject.activeSelf);
		foreach (GUICircusShowPresentation circusShowPresentation in circusShowPresentations)
		{
			circusShowPresentation.Button.isEnabled = shownCircusShowID != circusShowPresentation.ID;
		}
		// When no slot is filled, the pager reads 0 / 0 and the detail panel is replaced by the
		// no-shows label.
		if (visiblePresentations == 0)
		{
			labelPage.text = "0 / 0";
			rightWindowContent.SetActive(value: false);
			labelNoShowsFound.gameObject.SetActive(value: true);
		}
		else
		{
			rightWindowContent.SetActive(value: true);
			labelNoShowsFound.gameObject.SetActive(value: false);
		}
	}

	private IEnumerator SwitchPresenterPortraitAnimation()
	{
		// Picks 0, 1 or 2, one per director sprite name.
		int directorRandomize = UnityEngine.Random.Range(0, 3);
		string newSpriteName = string.Empty;
		switch (directorRandomize)
		{
		case 0:
			newSpriteName = "director_pleased";
			break;
		case 1:
			newSpriteName = "director_thumpsup";
			break;
		case 2:
			newSpriteName = "director_veryhappy";
			break;
		}
		// Fades out over the tween's duration, swaps the sprite, then fades back in. This runs
		// only after the first call since Open, and only if the new name differs.
		if (lastArtistID != -1 && directorSprite.spriteName != newSpriteName)
		{
			directorSprite.gameObject.GetComponent<TweenAlpha>().enabled = true;
			directorSprite.gameObject.GetComponent<TweenAlpha>().from = 1f;
			directorSprite.gameObject.GetComponent<TweenAlpha>().to = 0f;
			directorSprite.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
			directorSprite.gameObject.GetComponent<TweenAlpha>().PlayForward();
			yield return new WaitForSeconds(directorSprite.gameObject.GetComponent<TweenAlpha>().duration);
			directorSprite.spriteName = newSpriteName;
			directorSprite.gameObject.GetComponent<TweenAlpha>().enabled = true;
			directorSprite.gameObject.GetComponent<TweenAlpha>().from = 0f;
			directorSprite.gameObject.GetComponent<TweenAlpha>().to = 1f;
			directorSprite.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
			directorSprite.gameObject.GetComponent<TweenAlpha>().PlayForward();
		}
		lastArtistID = 1;
		yield return null;
	}

	private void UpdatePresentations(int currentShowID)
	{
		// Without the filter this is the live manager list, not a copy.
		shownCircusShows = (showOnlyLocked ? CircusShowManager.ActualCircusShows.FindAll((CircusShowManager.CircusShow obj) => !obj.Unlocked) : CircusShowManager.ActualCircusShows);
		int currentPage = 1;
		for (int position = 1; position <= shownCircusShows.Count; position++)
		{
			if (shownCircusShows[position - 1].ID == currentShowID)
			{
				// Page holding the matching show at six per page; position 7 gives page 2. If the
				// ID is not found, page 1 is used.
				currentPage = Mathf.CeilToInt((float)position / 6f);
			}
		}
		page = currentPage;
		// Example: 13 shows with 6 slots gives ceil(2.17) = 3 pages; an empty list gives 0.
		maxPage = Mathf.CeilToInt((float)shownCircusShows.Count / (float)circusShowPresentations.Count);
		ShowPresentations();
	}
}
