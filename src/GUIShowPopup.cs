/*
 * Fills and answers one circus show popup in one of five states. Initialize sets the headline,
 * description, OK or premium button and price text for the given state. OnClickPremium sends the
 * CircusShowManager request for the stored state. OnClickOK reinitializes the manager only in the
 * NewShowsGenerated state. With directOpen false, the popup is registered with the GameStart popup
 * stack instead of opened, and Close always unregisters from that stack.
 */
using System;
using Circus.Dialogs;
using UnityEngine;

public class GUIShowPopup : GUIBase
{
	public enum ShowPremiumPopupState
	{
		CollectedShowRewards,
		RequestNewShows,
		ExtendTime,
		SwitchShow,
		NewShowsGenerated
	}

	[SerializeField]
	private UIWidget containerNewShowsLabel;

	[SerializeField]
	private UILabel labelNewShowsTimer;

	[SerializeField]
	private GameObject buttonHelp;

	[SerializeField]
	private GameObject buttonOK;

	[SerializeField]
	private GameObject buttonPremium;

	[SerializeField]
	private UILabel labelHeadline;

	[SerializeField]
	private UILabel labelDescription;

	[SerializeField]
	private UILabel labelOK;

	[SerializeField]
	private UILabel labelPremium;

	private ShowPremiumPopupState currentState;

	/// <summary>
	/// Show ID for SwitchShow; -1 means none, and the switch request is then skipped.
	/// </summary>
	private int circusShowID;

	/// <summary>
	/// Set only in the CollectedShowRewards and RequestNewShows states; other states keep whatever
	/// text was set last.
	/// </summary>
	private string helpTooltipText;

	public void OnClickPremium()
	{
		// The popup and the open window close before the request is sent. CollectedShowRewards and
		// RequestNewShows send the same request, and NewShowsGenerated sends none.
		Close();
		GameManager.CloseOpenWindow();
		switch (currentState)
		{
		case ShowPremiumPopupState.CollectedShowRewards:
			CircusShowManager.RequestNewShowsForPremium();
			break;
		case ShowPremiumPopupState.RequestNewShows:
			CircusShowManager.RequestNewShowsForPremium();
			break;
		case ShowPremiumPopupState.ExtendTime:
			CircusShowManager.ExtendTimeRequest();
			break;
		case ShowPremiumPopupState.SwitchShow:
			if (circusShowID > -1)
			{
				CircusShowManager.SwitchShowRequest(circusShowID);
			}
			break;
		}
	}

	public override void Close()
	{
		// Unregisters from the GameStart popup stack before the base close.
		GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).UnRegister();
		base.Close();
	}

	public void OnClickHelp()
	{
		DialogManager.ShowTooltipp(helpTooltipText, new Vector2(145f, -10f), buttonHelp.transform, GUITooltip.Direction.Left);
	}

	public void OnClickOK()
	{
		Close();
		GameManager.CloseOpenWindow();
		// Only NewShowsGenerated reinitializes the manager when OK is clicked.
		if (currentState == ShowPremiumPopupState.NewShowsGenerated)
		{
			CircusShowManager.Initialize();
		}
	}

	public void Initialize(ShowPremiumPopupState premiumState, int showID = -1, bool directOpen = true)
	{
		// With directOpen false, the popup is not opened here; it is registered with the popup
		// stack at the end instead.
		if (directOpen)
		{
			Open();
		}
		currentState = premiumState;
		circusShowID = showID;
		// Collapses and hides the new-shows countdown container by default; the states that show
		// it move the anchors to -149/-49 and set alpha to 1.
		containerNewShowsLabel.bottomAnchor.absolute = -12;
		containerNewShowsLabel.topAnchor.absolute = 0;
		containerNewShowsLabel.alpha = 0f;
		switch (currentState)
		{
		case ShowPremiumPopupState.CollectedShowRewards:
			labelHeadline.text = TranslationManager.GetTranslation("circusShow_wellDonePremiumHeadline");
			helpTooltipText = TranslationManager.GetTranslation("circusShow_newShowsTooltip");
			// The premium offer appears only while round time remains; otherwise only a close
			// button is shown.
			if (CircusShowManager.TimeLeft > 0.0)
			{
				containerNewShowsLabel.bottomAnchor.absolute = -149;
				containerNewShowsLabel.topAnchor.absolute = -49;
				containerNewShowsLabel.alpha = 1f;
				labelDescription.text = TranslationManager.GetTranslation("circusShow_wellDonePremium");
				buttonOK.SetActive(value: false);
				buttonPremium.SetActive(value: true);
			}
			else
			{
				labelDescription.text = TranslationManager.GetTranslation("circusShow_wellDone");
				buttonOK.SetActive(value: true);
				labelOK.text = TranslationManager.GetTranslation("popup_achievement_btnClose");
				buttonPremium.SetActive(value: false);
			}
			labelPremium.text = TranslationManager.GetTranslation("circusShow_requestNewShows").Replace("%%VARIABLE%%", CircusShowManager.RequestNewShowsPrice.ToString());
			break;
		case ShowPremiumPopupState.RequestNewShows:
			helpTooltipText = TranslationManager.GetTranslation("circusShow_newShowsTooltip");
			labelHeadline.text = TranslationManager.GetTranslation("circusShow_requestNewShowsHeadline");
			containerNewShowsLabel.bottomAnchor.absolute = -149;
			containerNewShowsLabel.topAnchor.absolute = -49;
			containerNewShowsLabel.alpha = 1f;
			labelDescription.text = TranslationManager.GetTranslation("circusShow_wellDonePremium");
			buttonOK.SetActive(value: false);
			buttonPremium.SetActive(value: true);
			labelPremium.text = TranslationManager.GetTranslation("circusShow_requestNewShows").Replace("%%VARIABLE%%", CircusShowManager.RequestNewShowsPrice.ToString());
			break;
		case ShowPremiumPopupState.ExtendTime:
			labelHeadline.text = TranslationManager.GetTranslation("circusShow_extendTimePopupHeadline");
			labelDescription.text = TranslationManager.GetTranslation("circusShow_extendTimePopup");
			buttonOK.SetActive(value: false);
			buttonPremium.SetActive(value: true);
			labelPremium.text = TranslationManager.GetTranslation("circusShow_extendTime").Replace("%%VARIABLE%%", CircusShowManager.ShowExtraTimePrice.ToString());
			break;
		case ShowPremiumPopupState.SwitchShow:
			labelHeadline.text = TranslationManager.GetTranslation("circusShow_newShowPopupHeadline");
			labelDescription.text = TranslationManager.GetTranslation("circusShow_newShowPopup");
			buttonOK.SetActive(value: false);
			buttonPremium.SetActive(value: true);
			labelPremium.text = TranslationManager.GetTranslation("circusShow_newShow").Replace("%%VARIABLE%%", CircusShowManager.ShowSwitchPrice.ToString());
			break;
		case ShowPremiumPopupState.NewShowsGenerated:
			labelHeadline.text = TranslationManager.GetTranslation("circusShow_showsWereGeneratedHeadline");
			// Picks the description by time left: 7200 seconds or more inserts HoursLeft (for
			// example 9000 s), 3600 to 7199 uses the one-hour text, and anything less uses the
			// minutes text.
			if (CircusShowManager.TimeLeft >= 7200.0)
			{
				labelDescription.text = TranslationManager.GetTranslation("circusShow_showsWereGenerated").Replace("%%VARIABLE%%", CircusShowManager.HoursLeft.ToString());
			}
			else if (CircusShowManager.TimeLeft >= 3600.0)
			{
				labelDescription.text = TranslationManager.GetTranslation("circusShow_showsWereGeneratedOneHour");
			}
			else
			{
				labelDescription.text = TranslationManager.GetTranslation("circusShow_showsWereGeneratedMinutesLeft");
			}
			buttonOK.SetActive(value: true);
			buttonPremium.SetActive(value: false);
			labelOK.text = TranslationManager.GetTranslation("popup_showpopup_gotoshows");
			break;
		}
		if (!directOpen)
		{
			// Registration comes after every field is set, so the stack receives a fully prepared
			// popup.
			GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).Register(this);
		}
	}

	private void FixedUpdate()
	{
		// Runs every physics step without throttling; negative time is shown as zero.
		labelNewShowsTimer.text = TimeAddon.ConvertSecondsToTimeString((int)Math.Floor((CircusShowManager.TimeLeft <= 0.0) ? 0.0 : CircusShowManager.TimeLeft));
	}
}
