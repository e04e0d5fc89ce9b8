/*
 * Shows a premium popup for four circus show actions. Initialize always opens it, stores the state
 * and optional show ID, and sets the description, which of OK and premium is visible, and the
 * price label. OnClickPremium then closes it and the open window and sends the CircusShowManager
 * request that matches the stored state.
 */
using System;
using UnityEngine;

public class GUIShowPremiumPopup : GUIBase
{
	public enum ShowPremiumPopupState
	{
		CollectShowRewards,
		RequestNewShows,
		ExtendTime,
		SwitchShow
	}

	[SerializeField]
	private GameObject buttonOK;

	[SerializeField]
	private GameObject buttonPremium;

	[SerializeField]
	private UILabel labelDescription;

	[SerializeField]
	private UILabel labelPremium;

	[SerializeField]
	private UILabel labelWellDone;

	private ShowPremiumPopupState currentState;

	/// <summary>
	/// -1 means no show, and the switch request is then skipped.
	/// </summary>
	private int circusShowID;

	public void OnClickPremium()
	{
		Close();
		GameManager.CloseOpenWindow();
		switch (currentState)
		{
		// Collecting and requesting send the same new-shows request.
		case ShowPremiumPopupState.CollectShowRewards:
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

	public void Initialize(ShowPremiumPopupState premiumState, int showID = -1)
	{
		Open();
		currentState = premiumState;
		circusShowID = showID;
		switch (currentState)
		{
		case ShowPremiumPopupState.CollectShowRewards:
			// The premium offer appears only while round time remains; otherwise only OK is shown.
			if (CircusShowManager.TimeLeft > 0.0)
			{
				labelDescription.text = TranslationManager.GetTranslation("circusShow_wellDonePremium");
				buttonOK.SetActive(value: false);
				buttonPremium.SetActive(value: true);
			}
			else
			{
				labelDescription.text = TranslationManager.GetTranslation("circusShow_wellDone");
				buttonOK.SetActive(value: true);
				buttonPremium.SetActive(value: false);
			}
			// The new-shows price label is set even when the premium button is hidden.
			labelPremium.text = TranslationManager.GetTranslation("circusShow_requestNewShows").Replace("%%VARIABLE%%", CircusShowManager.RequestNewShowsPrice.ToString());
			break;
		case ShowPremiumPopupState.RequestNewShows:
			labelDescription.text = TranslationManager.GetTranslation("circusShow_wellDonePremium");
			buttonOK.SetActive(value: false);
			buttonPremium.SetActive(value: true);
			labelPremium.text = TranslationManager.GetTranslation("circusShow_requestNewShows").Replace("%%VARIABLE%%", CircusShowManager.RequestNewShowsPrice.ToString());
			break;
		case ShowPremiumPopupState.ExtendTime:
			labelDescription.text = TranslationManager.GetTranslation("circusShow_extendTimePopup");
			buttonOK.SetActive(value: false);
			buttonPremium.SetActive(value: true);
			labelPremium.text = TranslationManager.GetTranslation("circusShow_extendTime").Replace("%%VARIABLE%%", CircusShowManager.ShowExtraTimePrice.ToString());
			break;
		case ShowPremiumPopupState.SwitchShow:
			labelDescription.text = TranslationManager.GetTranslation("circusShow_newShowPopup");
			buttonOK.SetActive(value: false);
			buttonPremium.SetActive(value: true);
			labelPremium.text = TranslationManager.GetTranslation("circusShow_newShow").Replace("%%VARIABLE%%", CircusShowManager.ShowSwitchPrice.ToString());
			break;
		}
	}
}
