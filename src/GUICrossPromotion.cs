using UnityEngine;

/// <summary>
/// Popup of the current cross promotion: the promo picture on its background colour. Following
/// the link or closing both end the promotion through CrossPromotionManager.
/// </summary>
public class GUICrossPromotion : GUIBase
{
	[SerializeField]
	private UITexture texturePicture;
	[SerializeField]
	private UISprite spriteBackground;

	/// <summary>
	/// The game-start popup stack opens this once the picture has loaded. A promotion that was
	/// closed while the popup waited in the stack is skipped.
	/// </summary>
	public override void Open()
	{
		CrossPromotionManager.CrossPromotionData data = CrossPromotionManager.ActualCrossPromotionData;
		if (data == null || CrossPromotionManager.BackgroundTexture == null)
		{
			GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).Next();
			return;
		}

		texturePicture.mainTexture = CrossPromotionManager.BackgroundTexture;
		spriteBackground.color = data.BackgroundColor;

		base.Open();
	}

	public override void Close()
	{
		// Lets the next queued game-start popup open.
		GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).Next();
		base.Close();
	}

	public void OnClickLink()
	{
		CrossPromotionManager.Link();
	}

	public void OnClickClose()
	{
		CrossPromotionManager.Close();
	}
}
