/*
 * Lets the player move an account by entering a name and password. Input validators limit the
 * allowed characters. On click, when both fields are filled, the values go into GameManager's
 * temporary fields and the name and the MD5 hash of the password are sent to
 * NetworkRequests.CheckLoginData.
 */
using UnityEngine;
using Alvario.Crypto;

public class GUIMigrateAccount : GUIBase
{	
	[SerializeField]
	private UILabel labelDevicePlayerName;
	
	[SerializeField]
	private UIInput inputName;
	[SerializeField]
	private UIInput inputPassword;
	
	private void Awake()
	{
		this.inputName.onValidate += this.ValidateName;
		this.inputPassword.onValidate += this.ValidatePassword;
	}
	
	public override void Open()
	{
		base.Open();
		
	}

	/// <summary>
	/// Names allow letters, digits, '_', '-' and space; returning '\0' rejects any other character.
	/// </summary>
	char ValidateName(string text, int pos, char ch)
	{
		if (char.IsLetterOrDigit(ch) || ch == '_' || ch == '-' || ch == ' ')
		{
			return ch;
		}

		return '\0';
	}
	
	/// <summary>
	/// Passwords allow letters, digits, symbols and punctuation, but not whitespace.
	/// </summary>
	char ValidatePassword(string text, int pos, char ch)
	{
		if (char.IsLetterOrDigit(ch) || char.IsSymbol(ch) || char.IsPunctuation(ch))
		{
			return ch;
		}

		return '\0';
	}

	/// <summary>
	/// Wird aufgerufen, um den Account zu migrieren.
	/// </summary>
	public void OnClickMigrateAccount()
	{
		/// Liegen beide Daten vor?
		if (this.inputName.value.Length > 0 &&
		    this.inputPassword.value.Length > 0)
		{
			GameManager.TemporaryName = this.inputName.value;
			GameManager.TemporaryPassword = this.inputPassword.value;
			
			NetworkRequests.CheckLoginData(
				GameManager.TemporaryName,
				CryptoHelper.CreateMD5(GameManager.TemporaryPassword));
		}
	}	
}
