/*
 * Each Open clears both password fields and the warning; typing is filtered by one validator, and
 * the request is sent only for a non-empty password typed the same way twice.
 */
using UnityEngine;

/// <summary>
/// New password for the name login, typed twice. The server's answer shows in a popup from
/// GameManager.ChangePasswordCallback.
/// </summary>
public class GUIChangePassword : GUIBase
{
	[SerializeField]
	private UIInput inputPassword;

	[SerializeField]
	private UIInput inputPasswordRepeat;

	[SerializeField]
	private UILabel labelWarning;

	private void Awake()
	{
		this.inputPassword.onValidate += this.ValidatePassword;
		this.inputPasswordRepeat.onValidate += this.ValidatePassword;
	}

	public override void Open()
	{
		base.Open();
		this.inputPassword.value = string.Empty;
		this.inputPasswordRepeat.value = string.Empty;
		this.labelWarning.text = string.Empty;
	}

	/// <summary>
	/// Returning '\0' drops the typed character, so spaces and control characters never reach
	/// either field.
	/// </summary>
	char ValidatePassword(string text, int pos, char ch)
	{
		if (char.IsLetterOrDigit(ch) || char.IsSymbol(ch) || char.IsPunctuation(ch))
		{
			return ch;
		}

		return '\0';
	}

	public void OnClickChangePassword()
	{
		if (this.inputPassword.value.Length == 0)
		{
			this.labelWarning.text = TranslationManager.GetTranslation("popup_changePW_empty");
			return;
		}

		// An empty repeat cannot match a non-empty password, so it shows the mismatch warning.
		if (this.inputPassword.value != this.inputPasswordRepeat.value)
		{
			this.labelWarning.text = TranslationManager.GetTranslation("popup_changePW_noMatch");
			return;
		}

		// The window closes only after a valid request; failed checks leave it open with the
		// warning.
		GameManager.ChangePasswordRequest(this.inputPassword.value);
		this.Close();
	}

	public void OnClickClose()
	{
		this.Close();
	}
}
