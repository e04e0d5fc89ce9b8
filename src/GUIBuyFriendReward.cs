using UnityEngine;

/// <summary>
/// Asks whether to turn one more reward card for diamonds, for the friend rewards or for the
/// friend rewards of an event, which show the event's character.
/// </summary>
public class GUIBuyFriendReward : GUIBase
{
	[SerializeField]
	private UILabel labelCost;

	[SerializeField]
	private UISprite spriteCharacter;

	private UIAtlas defaultAtlas;

	private UIAtlas eventAtlas;

	private void Awake()
	{
		defaultAtlas = spriteCharacter.atlas;
	}

	/// <summary>
	/// Keeps the atlas of the event whose friend rewards are open, for its character sprite.
	/// </summary>
	public void SetEventAtlas(UIAtlas atlas)
	{
		eventAtlas = atlas;
	}

	/// <summary>
	/// Shows the cost that FriendRewardManager.ShowOpenForDiamondsPopup stored.
	/// </summary>
	public void Initialize()
	{
		spriteCharacter.atlas = IsForEvent && eventAtlas != null ? eventAtlas : defaultAtlas;
		labelCost.text = FriendRewardManager.TurnCardDiamondCost.ToString();
		Open();
	}

	/// <summary>
	/// The card is turned for the event when its friend rewards window is open. The cost is
	/// compared against the player's Coins, as FriendRewardManager does.
	/// </summary>
	public void OnClickBuy()
	{
		Close();
		if (IsForEvent)
		{
			if (GameManager.Player.Coins >= FriendRewardManager.TurnCardDiamondCost)
			{
				GameManager.GetGUIElement<GUIEventFriendRewards>().TurnCard(true);
			}
			else
			{
				GameManager.GetGUIElement(typeof(GUIEventFriendRewards)).Close();
				GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
			}
		}
		else
		{
			FriendRewardManager.TurnCardForCoinsRequest();
		}
	}

	public void OnClickClose()
	{
		Close();
	}

	private bool IsForEvent
	{
		get
		{
			GUIEventFriendRewards eventFriendRewards = GameManager.GetGUIElement<GUIEventFriendRewards>();
			return eventFriendRewards != null && eventFriendRewards.IsOpen;
		}
	}
}
