/*
 * Configures one entry of a relations list for a given mode and forwards its button clicks to
 * RelationsManager, MessageManager or GameManager. Initialize must run first: it stores the player
 * in data and picks the avatar, then a switch on the mode shows or hides each child widget and
 * sets the labels. Most click handlers then read data, so they depend on Initialize having been
 * given a player; the search and add-slot handlers do not.
 */
using UnityEngine;

public class GUIRelationsElement : MonoBehaviour
{
	/// <summary>
	/// Chooses what Initialize shows: Friend, Ignore, Invite and OwnInvite display a player, while
	/// AddFriend, AddIgnore and AddSlot display a placeholder entry with its own translated label.
	/// </summary>
	public enum RelationsElementMode
	{
		Friend = 0,
		Ignore = 1,
		AddFriend = 2,
		AddIgnore = 3,
		Invite = 4,
		OwnInvite = 5,
		AddSlot = 6
	}

	[SerializeField]
	public UILabel LabelName;

	[SerializeField]
	public UILabel LabelLevel;

	[SerializeField]
	public UILabel LabelAddSlotPrice;

	[SerializeField]
	public UISprite SpriteIcon;

	[SerializeField]
	public UISprite SpriteIgnore;

	[SerializeField]
	public UISprite SpriteRequest;

	[SerializeField]
	public UISprite SpriteQuestionMark;

	[SerializeField]
	public UIButton ButtonShowPlayerInfo;

	[SerializeField]
	public UIButton ButtonCancelRequest;

	[SerializeField]
	public UIButton ButtonCancelIgnore;

	[SerializeField]
	public UIButton ButtonSearchFriend;

	[SerializeField]
	public UIButton ButtonSearchIgnore;

	[SerializeField]
	public UIButton ButtonAddSlot;

	[SerializeField]
	public UIButton ButtonVisitFriend;

	[SerializeField]
	public UIWidget DisplayRequest;

	[SerializeField]
	public UIWidget DisplayPlayer;

	[SerializeField]
	public UISprite SpriteHeart;

	[SerializeField]
	public UISprite InfoSymbol;

	/// <summary>
	/// Player last passed to Initialize; it stays null for entries initialized without one.
	/// </summary>
	private RelationsManager.RelatedPlayer data;

	public void Initialize(RelationsElementMode mode, RelationsManager.RelatedPlayer player = null)
	{
		data = player;
		if (data != null)
		{
			// An ID of 0 gets the wizard avatar and no info symbol; OnClickShowInfo skips the same
			// ID, so that entry opens no info window.
			if (data.ID == 0)
			{
				SpriteIcon.spriteName = "avatar_wizard";
				if (InfoSymbol != null)
				{
					InfoSymbol.gameObject.SetActive(false);
				}
			}
			else
			{
				// The avatar number is padded to two digits, so Avatar 7 gives the sprite name
				// avatar_07.
				SpriteIcon.spriteName = "avatar_" + player.Avatar.ToString("00");
				if (InfoSymbol != null)
				{
					InfoSymbol.gameObject.SetActive(true);
				}
			}
		}
		// Reset on every call because Ignore and OwnInvite move the icon to x = 0; without this, a
		// reused element would keep the shifted position in the other modes.
		SpriteIcon.gameObject.transform.localPosition = new Vector3(30f, -5f);
		switch (mode)
		{
		case RelationsElementMode.Friend:
			DisplayPlayer.gameObject.SetActive(true);
			ButtonShowPlayerInfo.gameObject.SetActive(true);
			ButtonCancelRequest.gameObject.SetActive(false);
			ButtonCancelIgnore.gameObject.SetActive(false);
			ButtonSearchFriend.gameObject.SetActive(false);
			ButtonSearchIgnore.gameObject.SetActive(false);
			ButtonAddSlot.gameObject.SetActive(false);
			DisplayRequest.gameObject.SetActive(false);
			SpriteIgnore.gameObject.SetActive(false);
			SpriteRequest.gameObject.SetActive(false);
			SpriteQuestionMark.gameObject.SetActive(false);
			// The player modes read player here rather than data; both refer to the same object
			// after the assignment above.
			LabelName.text = player.Name;
			LabelLevel.gameObject.SetActive(true);
			LabelLevel.text = player.Level.ToString();
			SpriteHeart.gameObject.SetActive(true);
			// The Visit value is cast to int and appended, so a Visit whose integer value is 2
			// selects the sprite heart2.
			SpriteHeart.spriteName = "heart" + (int)data.Visit;
			ButtonVisitFriend.isEnabled = true;
			break;
		case RelationsElementMode.AddFriend:
			// The placeholder modes toggle fewer objects than the player modes; buttons and
			// sprites not named in these cases keep whatever state an earlier call left them in,
			// with DisplayPlayer hidden.
			DisplayPlayer.gameObject.SetActive(false);
			ButtonSearchFriend.gameObject.SetActive(true);
			ButtonSearchIgnore.gameObject.SetActive(false);
			ButtonAddSlot.gameObject.SetActive(false);
			SpriteQuestionMark.gameObject.SetActive(true);
			LabelName.text = TranslationManager.GetTranslation("relations_addNewFriend");
			ButtonVisitFriend.isEnabled = false;
			break;
		case RelationsElementMode.AddIgnore:
			DisplayPlayer.gameObject.SetActive(false);
			ButtonSearchFriend.gameObject.SetActive(false);
			ButtonSearchIgnore.gameObject.SetActive(true);
			ButtonAddSlot.gameObject.SetActive(false);
			SpriteQuestionMark.gameObject.SetActive(true);
			LabelName.text = TranslationManager.GetTranslation("relations_addNewIgnore");
			ButtonVisitFriend.isEnabled = false;
			break;
		case RelationsElementMode.Ignore:
			DisplayPlayer.gameObject.SetActive(true);
			ButtonShowPlayerInfo.gameObject.SetActive(false);
			ButtonCancelRequest.gameObject.SetActive(false);
			ButtonCancelIgnore.gameObject.SetActive(true);
			ButtonSearchFriend.gameObject.SetActive(false);
			ButtonSearchIgnore.gameObject.SetActive(false);
			ButtonAddSlot.gameObject.SetActive(false);
			DisplayRequest.gameObject.SetActive(false);
			SpriteIgnore.gameObject.SetActive(true);
			SpriteRequest.gameObject.SetActive(false);
			SpriteQuestionMark.gameObject.SetActive(false);
			LabelName.text = player.Name;
			LabelLevel.gameObject.SetActive(false);
			SpriteHeart.gameObject.SetActive(false);
			ButtonVisitFriend.isEnabled = false;
			SpriteIcon.gameObject.transform.localPosition = new Vector3(0f, -5f);
			break;
		case RelationsElementMode.Invite:
			DisplayPlayer.gameObject.SetActive(true);
			ButtonShowPlayerInfo.gameObject.SetActive(false);
			ButtonCancelRequest.gameObject.SetActive(false);
			ButtonCancelIgnore.gameObject.SetActive(false);
			ButtonSearchFriend.gameObject.SetActive(false);
			ButtonSearchIgnore.gameObject.SetActive(false);
			ButtonAddSlot.gameObject.SetActive(false);
			DisplayRequest.gameObject.SetActive(true);
			SpriteIgnore.gameObject.SetActive(false);
			SpriteRequest.gameObject.SetActive(false);
			SpriteQuestionMark.gameObject.SetActive(false);
			LabelName.text = player.Name;
			LabelLevel.gameObject.SetActive(true);
			LabelLevel.text = player.Level.ToString();
			SpriteHeart.gameObject.SetActive(false);
			ButtonVisitFriend.isEnabled = false;
			break;
		case RelationsElementMode.OwnInvite:
			DisplayPlayer.gameObject.SetActive(true);
			ButtonShowPlayerInfo.gameObject.SetActive(false);
			ButtonCancelRequest.gameObject.SetActive(true);
			ButtonCancelIgnore.gameObject.SetActive(false);
			ButtonSearchFriend.gameObject.SetActive(false);
			ButtonSearchIgnore.gameObject.SetActive(false);
			ButtonAddSlot.gameObject.SetActive(false);
			DisplayRequest.gameObject.SetActive(false);
			SpriteIgnore.gameObject.SetActive(false);
			SpriteRequest.gameObject.SetActive(true);
			SpriteQuestionMark.gameObject.SetActive(false);
			LabelName.text = player.Name;
			LabelLevel.gameObject.SetActive(false);
			SpriteHeart.gameObject.SetActive(false);
			ButtonVisitFriend.isEnabled = false;
			SpriteIcon.gameObject.transform.localPosition = new Vector3(0f, -5f);
			break;
		case RelationsElementMode.AddSlot:
			DisplayPlayer.gameObject.SetActive(false);
			ButtonSearchFriend.gameObject.SetActive(false);
			ButtonSearchIgnore.gameObject.SetActive(false);
			ButtonAddSlot.gameObject.SetActive(true);
			SpriteQuestionMark.gameObject.SetActive(false);
			LabelName.text = TranslationManager.GetTranslation("relations_addSlot");
			// The price is read from RelationsManager.SlotPrice once, when Initialize runs;
			// nothing in this class updates the label afterwards.
			LabelAddSlotPrice.text = RelationsManager.SlotPrice.ToString();
			ButtonVisitFriend.isEnabled = false;
			break;
		}
	}

	public void OnClickSearchFriend()
	{
		// The two search handlers differ only in the SearchManager mode they pass to
		// RelationsManager.
		RelationsManager.ClickSearchPlayer(SearchManager.SearchMode.Friends);
	}

	public void OnClickSearchIgnore()
	{
		RelationsManager.ClickSearchPlayer(SearchManager.SearchMode.Ignores);
	}

	/// <summary>
	/// This and the handlers below read data, so they need an entry that was initialized with a
	/// player.
	/// </summary>
	public void OnClickMessage()
	{
		MessageManager.Initialize(data.Name);
	}

	public void OnClickShowInfo()
	{
		if (data.ID != 0)
		{
			RelationsManager.InitializeFriendInfoWindowRequest(data);
		}
	}

	public void OnClickAcceptFriendship()
	{
		RelationsManager.AcceptFriendRequest(data.ID);
	}

	public void OnClickDeclineFriendship()
	{
		RelationsManager.DeclineFriendRequest(data.ID);
	}

	public void OnClickCancelIgnore()
	{
		RelationsManager.UnblockPlayerRequest(data.ID);
	}

	public void OnClickCancelFriendshipRequest()
	{
		// Unlike the other request calls, this one passes the whole player record instead of only
		// its ID.
		RelationsManager.ShowCancelFriendshipPopup(data);
	}

	public void OnClickCancelFriendRequest()
	{
		RelationsManager.CancelFriendRequestRequest(data.ID);
	}

	public void OnClickAddSlot()
	{
		RelationsManager.AddFriendSlotRequest();
	}

	public void OnClickVisitFriend()
	{
		// The visit goes through GameManager with the player's ID; Initialize enables
		// ButtonVisitFriend only in Friend mode and disables it in every other mode.
		GameManager.VisitFriendFarmRequest(data.ID);
	}
}
