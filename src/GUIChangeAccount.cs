using UnityEngine;

/// <summary>
/// Log in with a user name and password, or go back to the account of this device. Both reload
/// the game with the chosen login.
/// </summary>
public class GUIChangeAccount : GUIBase
{
	[SerializeField]
	private UIInput inputName;

	[SerializeField]
	private UIInput inputPassword;

	[SerializeField]
	private UILabel labelWarning;

	private void Awake()
	{
		this.inputName.onValidate += this.ValidateName;
		this.inputPassword.onValidate += this.ValidatePassword;
	}

	/// <summary>
	/// The stored user name is filled in; the password always has to be typed again.
	/// </summary>
	public override void Open()
	{
		base.Open();
		this.inputName.value = PlayerPrefs.GetString("username", string.Empty);
		this.inputPassword.value = string.Empty;
		this.labelWarning.text = string.Empty;
	}

	char ValidateName(string text, int pos, char ch)
	{
		if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' || ch == ' ')
		{
			return ch;
		}

		return '\0';
	}

	char ValidatePassword(string text, int pos, char ch)
	{
		if (char.IsLetterOrDigit(ch) || char.IsSymbol(ch) || char.IsPunctuation(ch))
		{
			return ch;
		}

		return '\0';
	}

	/// <summary>
	/// Stores name and password and reloads; a wrong login comes back to this window through
	/// GameManager.LoginCallback.
	/// </summary>
	public void OnClickLogin()
	{
		if (this.inputName.value.Length == 0 || this.inputPassword.value.Length == 0)
		{
			this.labelWarning.text = TranslationManager.GetTranslation("popup_changeAccount_empty");
			return;
		}

		GameManager.ChangeAccount(this.inputName.value, this.inputPassword.value);
	}

	/// <summary>
	/// Drops the stored name login, so the next login uses the device's SSID.
	/// </summary>
	public void OnClickDeviceAccount()
	{
		PlayerPrefs.DeleteKey("username");
		PlayerPrefs.DeleteKey("userpassword");
		GameManager.ChangeAccount();
	}

	public void OnClickClose()
	{
		this.Close();
	}
}
