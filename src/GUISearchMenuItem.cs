using UnityEngine;

public class GUISearchMenuItem : MonoBehaviour
{
	public UILabel LabelName;

	public UISprite SpriteBackground;

	public UISprite SpriteBlocked;

	public UISprite SpriteFriendInvite;

	public UILabel LabelLevel;

	public Color NormalColor;

	public Color OddColor;

	private RelationsManager.RelatedPlayer data;

	public void Initialize(RelationsManager.RelatedPlayer player, bool isOdd)
	{
		data = player;
		LabelName.text = data.Name;
		// Rows alternate between NormalColor and OddColor using the flag passed in by the list.
		SpriteBackground.color = ((!isOdd) ? NormalColor : OddColor);
		// Blocked and invite icons appear only in Friends mode and never together.
		SpriteBlocked.gameObject.SetActive(SearchManager.ActualSearchMode == SearchManager.SearchMode.Friends && data.Blocked);
		SpriteFriendInvite.gameObject.SetActive(SearchManager.ActualSearchMode == SearchManager.SearchMode.Friends && !data.Blocked);
		// Level is hidden when either level or points is zero or below, e.g. level 5 with 0 points
		// shows nothing.
		if (data.Level <= 0 || data.Points <= 0)
		{
			LabelLevel.gameObject.SetActive(false);
		}
		else
		{
			LabelLevel.gameObject.SetActive(true);
			LabelLevel.text = data.Level + " (" + data.Points + ")";
		}
	}

	public void OnClick()
	{
		// Clicks on blocked players are ignored only in Friends mode; in other modes every row
		// is clickable.
		if (SearchManager.ActualSearchMode != SearchManager.SearchMode.Friends || !data.Blocked)
		{
			SearchManager.ClickPlayer(data);
		}
	}
}
