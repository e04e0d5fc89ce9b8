/*
 * Runs a player search popup. The input field accepts only letters, digits and underscore. A query
 * of three or more characters goes to SearchManager, and ShowPlayers turns a result list into at
 * most 50 row items placed under the scroll grid. The rows are kept in searchMenuItems so
 * DestroyElements can remove them before each new result, on a too-short query and on Close. Open
 * shows the friend-suggestion button and description only in Friends mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUISearchMenu : GUIBase
{
	public GUISearchMenuItem SearchMenuItemPrefab;

	public UIInput InputField;

	public UIButton ButtonSearchSubmit;

	public UIGrid ScrollViewGrid;

	public UILabel LabelError;

	public UIButton ButtonSuggestFriends;

	public UILabel LabelSuggestFriendsDescription;

	private List<GUISearchMenuItem> searchMenuItems = new List<GUISearchMenuItem>();

	private void Awake()
	{
		InputField.onValidate += Validate;
	}

	private char Validate(string text, int pos, char ch)
	{
		// Returning '\0' rejects the typed character, so typing "a-b" leaves "ab" in the field.
		return (!char.IsLetterOrDigit(ch) && ch != '_') ? '\0' : ch;
	}

	public void SearchPlayer()
	{
		// A query under three characters never reaches SearchManager. Instead the old rows are
		// cleared and a translated error replaces them.
		if (!string.IsNullOrEmpty(InputField.value) && InputField.value.Length >= 3)
		{
			SearchManager.SearchPlayersRequest(InputField.value);
		}
		else
		{
			DestroyElements();
			LabelError.gameObject.SetActive(true);
            LabelError.text = TranslationManager.GetTranslation("popup_search_minimumStringLength");
		}
	}

	public void ShowPlayers(List<RelationsManager.RelatedPlayer> players)
	{
		DestroyElements();
		LabelSuggestFriendsDescription.gameObject.SetActive(false);
		if (players != null && players.Count > 0)
		{
			bool isOdd = false;
			// The loop stops at 50 rows, so a list of 120 players shows only its first 50.
			for (int i = 0; i < players.Count && i < 50; i++)
			{
				GUISearchMenuItem component = UnityEngine.Object.Instantiate(SearchMenuItemPrefab.gameObject).GetComponent<GUISearchMenuItem>();
				component.transform.parent = ScrollViewGrid.transform;
				component.transform.localScale = Vector3.one;
				component.Initialize(players[i], isOdd);
				// isOdd flips on each row (false, true, false, …), so rows get alternating
				// background colours.
				isOdd = !isOdd;
				searchMenuItems.Add(component);
			}
			LabelError.gameObject.SetActive(false);
			// This asks the grid to lay out the newly parented rows.
			ScrollViewGrid.repositionNow = true;
		}
		else
		{
			LabelError.gameObject.SetActive(true);
            LabelError.text = TranslationManager.GetTranslation("popup_search_noEntriesFound");
		}
	}

	public void OnClickFriendSuggestions()
	{
		SearchManager.GetRandomSearchSuggestionRequest();
	}

	public void OnClickClose()
	{
		SearchManager.ClickClose();
	}

	private void DestroyElements()
	{
		searchMenuItems.ForEach(delegate(GUISearchMenuItem searchMenuItem)
		{
			UnityEngine.Object.Destroy(searchMenuItem.gameObject);
		});
		searchMenuItems.Clear();
	}

	public override void Close()
	{
		DestroyElements();
		base.Close();
	}

	public override void Open()
	{
		bool active = SearchManager.ActualSearchMode == SearchManager.SearchMode.Friends;
		ButtonSuggestFriends.gameObject.SetActive(active);
		LabelSuggestFriendsDescription.gameObject.SetActive(active);
		LabelError.gameObject.SetActive(false);
		base.Open();
	}
}
