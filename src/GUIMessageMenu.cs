/*
 * Drives the messaging window with three views: write, inbox and outbox. Tab clicks only pass the
 * wanted tab to MessageManager.Initialize, while ShowWriteMessageMenu, ShowMessageInbox and
 * ShowMessageOutbox switch the visible panels and tab sprites. The two list views rebuild their
 * rows through InstantiateItems from the given messages. The page buttons move
 * MessageManager.CurrentPage within 1..PageCount and reload that page through NetworkRequests. Row
 * selection state lives in the GUIMessageMenuElement toggles, which drive the delete button and
 * the delete request.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class GUIMessageMenu : GUIBase
{
    public UIWidget             DisplayMessage;
    public UIWidget             DisplayList;

    public UISprite             TabSendMessage;
    public UISprite             TabMessageInbox;
    public UISprite             TabMessageOutbox;
    public UILabel              LabelUnreadMessages;

    public UILabel              MessageLabelPlayerName;
    public UIInput              MessageInputFieldSubject;
    public UIInput              MessageInputFieldText;
    public UIButton             MessageButtonSend;
    public UILabel              MessageLabelCharsRemaining;
    public UIScrollView         MessageScrollView;

    public UIGrid ScrollViewGrid;
    public UIScrollView         ScrollView;
    public UIButton             ScrollViewButtonDeleteMessages;

    public GUIMessageMenuElement MessageMenuElement;

    /// <summary>
    /// The rows currently shown; InstantiateItems destroys and refills this list, and selection and
    /// unread updates go through it.
    /// </summary>
    private readonly List<GUIMessageMenuElement> messageMenuElements  = new List<GUIMessageMenuElement>();

	[SerializeField]
	private UILabel					labelPages;
	[SerializeField]
	private GameObject				buttonPageForward;
	[SerializeField]
	private GameObject				buttonPageBackward;
	
	void Awake()
    {
		// The character counter is wired by method name, so renaming OnChangeInput breaks the
		// update.
		MessageInputFieldText.onChange.Add(new EventDelegate(this, "OnChangeInput"));
		MessageInputFieldSubject.onValidate += Validate;
		MessageInputFieldText.onValidate += Validate;
	}

    /// <summary>
    /// Shared by the subject and text fields. It allows letters, digits, punctuation, whitespace
    /// and symbols, and returns '\0' for anything else, which NGUI's input treats as a rejected
    /// character.
    /// </summary>
    char Validate(string text, int pos, char ch)
    {
        if(char.IsLetterOrDigit(ch)
           || char.IsPunctuation(ch)
           || char.IsWhiteSpace(ch)
           || char.IsSymbol(ch))
        {
            return ch;
        }

        return '\0';
    }

    public void UpdateOpenMessages()
    {
        LabelUnreadMessages.text = MessageManager.UnreadMessages.ToString();
        LabelUnreadMessages.gameObject.SetActive(MessageManager.UnreadMessages > 0);
        messageMenuElements.ForEach(obj => obj.UpdateUnreadMessage());
    }

    public void OnClickWriteMessage()
    {
		MessageManager.Initialize(MessageManager.Tab.MessageWrite);
    }

    public void ShowWriteMessageMenu()
    {
        DisplayMessage.gameObject.SetActive(true);
        DisplayList.gameObject.SetActive(false);

        TabMessageInbox.gameObject.SetActive(false);
        TabMessageOutbox.gameObject.SetActive(false);
        TabSendMessage.gameObject.SetActive(true);

		// Falls back to a translated placeholder when no recipient is chosen yet.
		MessageLabelPlayerName.text = (!string.IsNullOrEmpty(MessageManager.ActualPlayer)) ? MessageManager.ActualPlayer : TranslationManager.GetTranslation("messages_playerName");
		// Called so the remaining-character count is correct as soon as the write view opens.
		OnChangeInput();
    }

    public void ClearTextfields()
    {
        MessageInputFieldSubject.value = string.Empty;
        MessageInputFieldText.value = string.Empty;
    }

    public void OnClickMessageInbox()
    {
		MessageManager.Initialize(MessageManager.Tab.MessageInbox);
    }

    public void ShowMessageInbox(List<MessageManager.Message> messages)
    {
        DisplayMessage.gameObject.SetActive(false);
        DisplayList.gameObject.SetActive(true);

        TabMessageInbox.gameObject.SetActive(true);
        TabMessageOutbox.gameObject.SetActive(false);
        TabSendMessage.gameObject.SetActive(false);

        InstantiateItems(messages);
    }

    public void OnClickMessageOutbox()
    {
		MessageManager.Initialize(MessageManager.Tab.MessageOutbox);
    }

    public void ShowMessageOutbox(List<MessageManager.Message> messages)
    {
        DisplayMessage.gameObject.SetActive(false);
        DisplayList.gameObject.SetActive(true);

        TabMessageInbox.gameObject.SetActive(false);
        TabMessageOutbox.gameObject.SetActive(true);
        TabSendMessage.gameObject.SetActive(false);

        InstantiateItems(messages);
    }

    public void OnClickPlayerName()
    {
        MessageManager.SearchPlayerRequest();
    }

    public void OnChangeInput()
    {
		// The count shown is the limit minus the current length; for example, a limit of 500 with
		// 120 characters typed shows 380.
		MessageLabelCharsRemaining.text = (MessageInputFieldText.characterLimit - MessageInputFieldText.value.Length).ToString();

		// Under 8 characters the scroll view is snapped back to its start, keeping short text in
		// view.
		if(MessageInputFieldText.value.Length < 8)
		{
			MessageScrollView.ResetPosition();
		}
    }

    public void OnClickSendMessage()
    {
		MessageManager.SendMessageRequest(MessageInputFieldSubject.value, MessageInputFieldText.value);
    }

    public void OnClickClose()
    {
        GameManager.CloseOpenWindow();
    }

    public void OnClickSelectItem()
    {
        // The delete button is enabled while at least one row's toggle is on.
        ScrollViewButtonDeleteMessages.isEnabled = messageMenuElements.Exists(obj => obj.IsSelected);
    }

    public void OnClickDeleteMessages()
    {
        List<int> messageIDs = new List<int>();

        foreach (var item in messageMenuElements)
        {
            if (item.IsSelected)
            {
                messageIDs.Add(item.Data.ID);
            }
        }

        MessageManager.DeleteMessageRequest(messageIDs);
    }

	public void OnClickPageForward()
	{
		// The page is clamped at PageCount, but the current tab's page is requested again even
		// when it does not change. On tabs other than inbox and outbox nothing is loaded.
		if (MessageManager.CurrentPage < MessageManager.PageCount)
			MessageManager.CurrentPage++;
		switch (MessageManager.ActualTab)
		{
			case MessageManager.Tab.MessageInbox:
				NetworkRequests.LoadInbox(MessageManager.CurrentPage);
				break;
			case MessageManager.Tab.MessageOutbox:
				NetworkRequests.LoadOutbox(MessageManager.CurrentPage);
				break;
				
		}
	}
	
	public void OnClickPageBackward()
	{
		// Same as paging forward, with the page kept at 1 or above.
		if (MessageManager.CurrentPage > 1)
			MessageManager.CurrentPage--;
		switch (MessageManager.ActualTab)
		{
			case MessageManager.Tab.MessageInbox:
				NetworkRequests.LoadInbox(MessageManager.CurrentPage);
				break;
			case MessageManager.Tab.MessageOutbox:
				NetworkRequests.LoadOutbox(MessageManager.CurrentPage);
				break;
		}
	}

    void InstantiateItems(List<MessageManager.Message> messages)
    {
        // Nothing is rebuilt while the window is inactive, so rows, page label and page buttons
        // keep their earlier state.
        if (gameObject.activeSelf)
        {
            messageMenuElements.ForEach(obj => Destroy(obj.gameObject));
            messageMenuElements.Clear();

            // Old rows and their selections are gone, so the delete button starts disabled.
            ScrollViewButtonDeleteMessages.isEnabled = false;

            // Rows alternate background colour, with the first row using the odd colour.
            bool isOdd = true;

            foreach (var item in messages)
            {
                GameObject newButton = Instantiate(MessageMenuElement.gameObject) as GameObject;
                newButton.transform.parent = ScrollViewGrid.transform;
                newButton.transform.localScale = Vector3.one;

                GUIMessageMenuElement button = newButton.GetComponent<GUIMessageMenuElement>();
                button.Initialize(item, isOdd);

                messageMenuElements.Add(button);
                isOdd = !isOdd;
            }

            StartCoroutine(UpdateScrollView());
			
			// Shown as "current/count", for example "2/5". Forward is visible only below the last
			// page, and backward only above page 1.
			labelPages.text = MessageManager.CurrentPage+"/"+MessageManager.PageCount;
			if(MessageManager.CurrentPage<MessageManager.PageCount)
				buttonPageForward.SetActive(true);
			else
				buttonPageForward.SetActive(false);
				
			if(MessageManager.CurrentPage>1)
				buttonPageBackward.SetActive(true);
			else
				buttonPageBackward.SetActive(false);
        }
    }

    /// <summary>
    /// The grid is repositioned one frame after the rows are created, and the scroll view is reset
    /// one frame after that, so each step runs in a later frame than the one before it.
    /// </summary>
    IEnumerator UpdateScrollView()
    {
        yield return null;
        ScrollViewGrid.repositionNow = true;

        yield return null;
        ScrollView.ResetPosition();
    }
}
