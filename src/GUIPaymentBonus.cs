using System.Collections;
using UnityEngine;

/// <summary>
/// Payment bonus popup: buying a diamond package of at least PackageMinimum gives the extra
/// IngameCurrency while the bonus runs. Shows the time left and closes when it has run out.
/// </summary>
public class GUIPaymentBonus : GUIBase
{
	[SerializeField]
	private UILabel labelDescription;

	[SerializeField]
	private UILabel labelBonus;

	[SerializeField]
	private UILabel labelTimer;

	[SerializeField]
	private UITexture textureImage;

	private SpecialOfferManager.PaymentBonus bonus;

	public void Initialze(SpecialOfferManager.PaymentBonus bonus)
	{
		this.bonus = bonus;
		Open();

		// %%VARIABLE%% in the translation is replaced by the smallest package that gets the bonus.
		labelDescription.text = TranslationManager.GetTranslation("popup_paymentBonus_desc").Replace("%%VARIABLE%%", bonus.PackageMinimum.ToString());
		labelBonus.text = "+" + bonus.IngameCurrency;
		UpdateTimer();

		textureImage.gameObject.SetActive(false);
		if (!string.IsNullOrEmpty(bonus.ImageUrl))
		{
			StartCoroutine(SetTextureCoroutine(ImageUrl(bonus.ImageUrl)));
		}
	}

	public void OnClickBuy()
	{
		Close();
		GameManager.OpenPaymentWindow();
	}

	public void OnClickClose()
	{
		Close();
	}

	/// <summary>
	/// SpecialOfferManager counts TimeRemaining down; the popup only shows it.
	/// </summary>
	private void Update()
	{
		if (bonus == null)
		{
			return;
		}

		if (bonus.TimeRemaining <= 0.0)
		{
			Close();
			return;
		}

		UpdateTimer();
	}

	private void UpdateTimer()
	{
		labelTimer.text = TimeAddon.ConvertSecondsToTimeString((int)bonus.TimeRemaining, TimeAddon.TimeFormatOptions.Automatic, true);
	}

	/// <summary>
	/// A path without a scheme is loaded from the game server on dev builds and from the CDN
	/// otherwise, as for the news images.
	/// </summary>
	private static string ImageUrl(string path)
	{
		if (path.StartsWith("http://") || path.StartsWith("https://"))
		{
			return path;
		}
		return (NetworkManager.IsDevServer ? NetworkManager.BaseGameURL : NetworkManager.CDN_URL) + path;
	}

	private IEnumerator SetTextureCoroutine(string url)
	{
		WWW www = new WWW(url);
		yield return www;
		// The window may have been closed during the download.
		Texture2D texture = www.texture;
		if (string.IsNullOrEmpty(www.error) && texture != null && gameObject.activeInHierarchy)
		{
			textureImage.gameObject.SetActive(true);
			textureImage.mainTexture = texture;
		}
	}
}
