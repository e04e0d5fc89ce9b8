using UnityEngine;

public class GUISnapShotShare : GUIBase {

	/// <summary>
	/// The label share.
	/// </summary>
	[SerializeField]
	private UILabel labelShare;
	[SerializeField]
	private UITexture snapshotTexture;

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Initialize()
	{
		//if snapshot is not null, and the user is not visiting a friend.
		if(GUISnapShotCamera.TheSnapshot == null|| GameManager.ActualVisitedFriendID != null)
			return;

		labelShare.text = TranslationManager.GetTranslation("btn_share");

		snapshotTexture.height = 720;
		// The preview is set to 720 high, with width from the aspect ratio: 1920x1080 gives 1280.
		snapshotTexture.width = (int)(((float)(GUISnapShotCamera.TheSnapshot.width)/(float)(GUISnapShotCamera.TheSnapshot.height))*720);

		// Anything wider than 1280 is scaled down to keep its ratio. For example, 2400 x 720
		// becomes 1280 x 384.
		if (snapshotTexture.width > 1280)
		{
			float scaleWidthToFit = (float)(1280) / (float)(snapshotTexture.width);
			snapshotTexture.width = (int)((float)(snapshotTexture.width) * scaleWidthToFit);
			snapshotTexture.height = (int)((float)(snapshotTexture.height) * scaleWidthToFit);
		}

		snapshotTexture.mainTexture = GUISnapShotCamera.TheSnapshot;

		Open();
	}

	/// <summary>
	/// Raises the click close event.
	/// </summary>
	public void OnClickClose()
	{
		Close();
		GameManager.ShowHUDs();
		GameManager.GetGUIElement<GUIActionBar>().Open();
		GameManager.ResetClickLayers();
		ObjectInfoDisplayManager.ActivateAllDisplays();
	}

	/// <summary>
	/// Raises the click back event.
	/// </summary>
	public void OnClickBack()
	{
		Close();
		// Going back reopens the camera window, which keeps the HUDs hidden for another shot.
		GameManager.GetGUIElement<GUISnapShotCamera>().Initialize();
	}

	/// <summary>
	/// Raises the click share event.
	/// </summary>
	public void OnClickShare()
	{
		// The game UI is restored before the native share sheet opens.
		Close();
		GameManager.ShowHUDs();
		GameManager.GetGUIElement<GUIActionBar>().Open();
		GameManager.ResetClickLayers();
		ObjectInfoDisplayManager.ActivateAllDisplays();
		//share image
		Share();
	}

	/// <summary>
	/// Share this instance.
	/// </summary>
	private void Share()
	{
		if (GUISnapShotCamera.TheSnapshot != null)
		{
			//Show sharing window
			MobileNative.ShareImage(GUISnapShotCamera.TheSnapshot, TranslationManager.GetTranslation("message_share_screenshot_desc"));
		}
	}
}
