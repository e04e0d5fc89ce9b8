using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUISnapShotCamera : GUIBase {

	public static Texture2D TheSnapshot;

	//border
	[SerializeField]
	private Texture2D borderBottomTexture;
	[SerializeField]
	private Texture2D borderSideTexture;
	[SerializeField]
	private Texture2D borderTopTexture;
	//corners
	[SerializeField]
	private Texture2D brandingTexture;
	[SerializeField]
	private Texture2D cornerBottomLeftTexture;
	[SerializeField]
	private Texture2D cornerBottomRightTexture;
	[SerializeField]
	private Texture2D cornerTopLeftTexture;
	[SerializeField]
	private Texture2D cornerTopRightTexture;

	[SerializeField]
	private GameObject flashLight;

	[SerializeField]
	private GameObject imprintButton;

	[SerializeField]
	private AudioClip soundPhoto;

	public void Initialize()
	{
		// Snapshots are not taken while visiting a friend's farm.
		if(GameManager.ActualVisitedFriendID != null)
			return;
		
		Open();

		GameManager.GetGUIElement<GUIActionBar>().Close();
		GameManager.HideHUDs(true,true,true);

		// Click layer 0 together with the hidden HUDs leaves the farm free for the picture.
		// OnClickClose undoes each of these steps.
		GameManager.SetClickLayer(0);

		ObjectInfoDisplayManager.DeactivateAllDisplays();

		this.flashLight.GetComponent<UISprite> ().alpha = 0;
	}

	/// <summary>
	/// Raises the click close event.
	/// </summary>
	public void OnClickClose()
	{
		Close();
		GameManager.ShowHUDs();
		GameManager.GetGUIElement<GUIActionBar>().Open();
		ObjectInfoDisplayManager.ActivateAllDisplays();
		GameManager.ResetClickLayers();
	}

	/// <summary>
	/// Raises the click snap shot event.
	/// </summary>
	public void OnClickSnapShot()
	{
		// The coroutine runs on GameManager, because this object is turned off during capture, and
		// Unity stops coroutines on inactive objects.
		GameManager.instance.StartCoroutine(MakeScreenshot());
	}

	/// <summary>
	/// Makes the screenshot.
	/// </summary>
	/// <returns>The screenshot.</returns>
	private IEnumerator MakeScreenshot()
	{
		this.imprintButton.SetActive (false);

		// Hides this window so it is not in the picture. ReadPixels is only valid after
		// WaitForEndOfFrame, once the frame is drawn.
		this.gameObject.SetActive(false);

		yield return new WaitForEndOfFrame();

		//new image to combine stuff
		Texture2D finalSnapshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		finalSnapshot.filterMode = FilterMode.Point;

		//read screen contents into the texture
		finalSnapshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);

		//position of top border
		Vector2 posTopBorder = new Vector2(0, finalSnapshot.height - borderTopTexture.height);
		//scale border to snapshot width
		borderTopTexture = TextureActions.TextureScale.ScalePoint(borderTopTexture, finalSnapshot.width, borderTopTexture.height);
		//adding border top to PNG
		TextureActions.TextureCombine.Combine(finalSnapshot, borderTopTexture, posTopBorder, false, false);

		//position of bottom border
		Vector2 posBottomBorder = new Vector2(0, 0);
		//scale border to snapshot width
		borderBottomTexture = TextureActions.TextureScale.ScalePoint(borderBottomTexture, finalSnapshot.width, borderBottomTexture.height);
		//adding border bottom to PNG
		TextureActions.TextureCombine.Combine(finalSnapshot, borderBottomTexture, posBottomBorder, false, false);



		//scale border to snapshot height
		borderSideTexture = TextureActions.TextureScale.ScalePoint(borderSideTexture, borderSideTexture.width, finalSnapshot.height);
		//left border position
		Vector2 posLeftBorder = new Vector2(0, finalSnapshot.height - borderSideTexture.height);
		//adding left border to PNG
		TextureActions.TextureCombine.Combine(finalSnapshot, borderSideTexture, posLeftBorder, false, false);
		//right border position
		Vector2 posRightBorder = new Vector2(finalSnapshot.width - borderSideTexture.width, finalSnapshot.height - borderSideTexture.height);
		//adding right border to PNG
		TextureActions.TextureCombine.Combine(finalSnapshot, borderSideTexture, posRightBorder, false, false);



		//set corner position
		Vector2 posTopLeftCorner = new Vector2(0, finalSnapshot.height - cornerTopLeftTexture.height); 

		//adding corner left top to snapshot
		TextureActions.TextureCombine.Combine(finalSnapshot, cornerTopLeftTexture, posTopLeftCorner, false, false);

		//set corner position
		Vector2 posTopRightPosition = new Vector2(finalSnapshot.width - cornerTopRightTexture.width, finalSnapshot.height - cornerTopRightTexture.height); 
		//adding corner to snapshot
		TextureActions.TextureCombine.Combine(finalSnapshot, cornerTopRightTexture, posTopRightPosition, false, false);

		//set corner position
		Vector2 posBottomLeftCorner = new Vector2(0, 0);
		//adding corner to snapshot
		TextureActions.TextureCombine.Combine(finalSnapshot, cornerBottomLeftTexture, posBottomLeftCorner, false, false);

		//set corner position
		Vector2 posBottomRightCorner = new Vector2(finalSnapshot.width - cornerBottomRightTexture.width, 0);
		//adding corner to snapshot
		TextureActions.TextureCombine.Combine(finalSnapshot, cornerBottomRightTexture, posBottomRightCorner, false, false);


		//set position of branding
		Vector2 posBranding = new Vector2(finalSnapshot.width - brandingTexture.width - 20, 20);
		//adding branding to snapshot
		TextureActions.TextureCombine.Combine(finalSnapshot, brandingTexture, posBranding, true, true);

		// The snapshot is kept in a static field so the share window can read it after this window
		// closes.
		TheSnapshot = finalSnapshot;

		// The window is turned back on so the flash tween is visible. The 0.9 second wait lets it
		// play before the share window opens.
		this.gameObject.SetActive(true);

		AudioManager.PlaySound(soundPhoto);
		this.flashLight.GetComponent<TweenAlpha> ().enabled = true;
		this.flashLight.GetComponent<TweenAlpha> ().ResetToBeginning();
		this.flashLight.GetComponent<TweenAlpha> ().PlayForward();

		yield return new WaitForSeconds(0.9f);

		this.imprintButton.SetActive (true);

		Close ();
		GameManager.GetGUIElement<GUISnapShotShare>().Initialize();
	}
}
