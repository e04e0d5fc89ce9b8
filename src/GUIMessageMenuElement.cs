/*
 * Each element is one row of the message list. Initialize stores the message and shows sender,
 * one-line subject, a two-line timestamp, the unread marker and the alternating background.
 * Clicking the row asks MessageManager to show that message by ID, and toggling its checkbox tells
 * GUIMessageMenu to recheck the delete button.
 */
using I2.Loc;
using UnityEngine;

public class GUIMessageMenuElement : MonoBehaviour
{
    public UIToggle ToggleSelect;
    public UILabel LabelPlayer;
    public UILabel LabelSubject;
    public UILabel LabelTimestamp;
    public UISprite SpriteBackground;
	public UISprite SpriteUnreadMessage;

    public Color NormalColor;
    public Color OddColor;
    
    public bool IsSelected {
        get {
            return ToggleSelect.value;
        }
    }

    private MessageManager.Message data;
	
    public MessageManager.Message Data {
        get {
            return data;
        }
    }

    public void Initialize(MessageManager.Message message, bool isOdd)
    {
        data = message;

        LabelPlayer.text = message.PlayerName;
        // A PlayerID of 0 marks a message whose subject is a translation key; subjects from
        // players are shown as written.
        LabelSubject.text = (message.PlayerID != 0) ? message.Subject : TranslationManager.GetTranslation(message.Subject);

		// Line breaks and tabs become spaces, so the subject stays on one line in the row.
		LabelSubject.text = LabelSubject.text.Replace('\n', ' ');
		LabelSubject.text = LabelSubject.text.Replace('\r', ' ');
		LabelSubject.text = LabelSubject.text.Replace('\t', ' ');
		
		UpdateUnreadMessage();
		
		// German systems format as "dd.MM.yyyy HH:mm:ss"; others use DateTime's default ToString.
		// The text is split at its first space into a date line and a time line.
		string dateToFormat = (Application.systemLanguage == SystemLanguage.German) ? TimeAddon.ConvertUnixToDateString(message.Timestamp, "dd.MM.yyyy HH:mm:ss") : TimeAddon.ConvertUnixToDateTime(message.Timestamp).ToString();
		string date = dateToFormat.Substring(0,dateToFormat.IndexOf(" "));
        string time = dateToFormat.Substring(dateToFormat.IndexOf(" ")+1,dateToFormat.Length-date.Length-1);
        LabelTimestamp.text = date+"\n"+time;

        SpriteBackground.color = isOdd ? OddColor : NormalColor;
    }

	public void OnClick()
	{
		MessageManager.ShowMessageRequest(data.ID);
	}
	
	public void UpdateUnreadMessage()
	{
		// The marker shows only for inbox messages that are still new.
		SpriteUnreadMessage.gameObject.SetActive(Data.IsInbox && Data.IsNew);
	}

    public void OnClickSelect()
    {
		GameManager.GetGUIElement<GUIMessageMenu>().OnClickSelectItem();
    }
}
