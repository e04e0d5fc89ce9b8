using System.Collections.Generic;
using UnityEngine;

public class MessageManager : MonoBehaviour
{
    public class Message
    {
        public int ID;

        public int PlayerID;

        public string PlayerName;

        public bool IsInbox;

        public bool IsNew;

        public int Timestamp;

        public string Subject;

        public string Text;
    }

    public enum Tab
    {
        MessageWrite,
        MessageInbox,
        MessageOutbox
    }

    public static List<Message> Messages
    {
        get;
        private set;
    }

    public static Tab ActualTab
    {
        get;
        private set;
    }

    public static string ActualPlayer
    {
        get;
        private set;
    }

    public static int PageCount = 1;

    public static int CurrentPage = 1;

    public static int UnreadMessages
    {
        get;
        private set;
    }

    public static void Initialize(Tab tab)
    {
        ActualTab = tab;
        // Switching tabs always goes back to page 1.
        CurrentPage = 1;
        switch (tab)
        {
            case Tab.MessageWrite:
                // Opens the write form with no recipient set.
                Initialize(null);
                break;

            case Tab.MessageInbox:
                NetworkRequests.LoadInbox(CurrentPage);
                break;

            case Tab.MessageOutbox:
                NetworkRequests.LoadOutbox(CurrentPage);
                break;
        }
    }

    public static void Initialize(string player)
    {
        ActualPlayer = player;

        if (GameManager.ActualGameState != GameManager.GameState.Message)
        {
            GameManager.OpenMessageMenu();
        }

        ((GUIMessageMenu)GameManager.GetGUIElement(typeof(GUIMessageMenu))).ShowWriteMessageMenu();
    }

    public static void InitializeCallback(List<Message> messages, int pageCount = 1)
    {
        PageCount = pageCount;
        Messages = messages;
        if (GameManager.ActualGameState != GameManager.GameState.Message)
        {
            GameManager.OpenMessageMenu();
        }

        if (ActualTab == Tab.MessageInbox)
        {
            ((GUIMessageMenu)GameManager.GetGUIElement(typeof(GUIMessageMenu))).ShowMessageInbox(Messages);
        }
        else if (ActualTab == Tab.MessageOutbox)
        {
            ((GUIMessageMenu)GameManager.GetGUIElement(typeof(GUIMessageMenu))).ShowMessageOutbox(Messages);
        }

        // The unread count is worked out from the loaded page only, and only when the page is not
        // empty.
        SetUnreadMessages();
    }

    public static void SetUnreadMessages(int unreadMessages)
    {
        UnreadMessages = unreadMessages;
        ((GUIActionBar)GameManager.GetGUIElement(typeof(GUIActionBar))).UpdateUserStatus();

        // If we receive a new update of the chat, redraw the open messages
        ((GUIMessageMenu)GameManager.GetGUIElement(typeof(GUIMessageMenu))).UpdateOpenMessages();
    }

    public static void SetUnreadMessages()
    {
        // An empty or null list leaves the unread count unchanged, so an empty outbox does not
        // reset the badge.
        if (Messages != null && Messages.Count > 0)
        {
            int unread = 0;
            foreach (Message message in Messages)
            {
                if (message.IsInbox && message.IsNew)
                {
                    unread++;
                }
            }

            SetUnreadMessages(unread);
        }
    }

    public static void SendMessageRequest(string subject, string message)
    {
        //Error on empty playername
        if (string.IsNullOrEmpty(ActualPlayer))
        {
            PopupManager.NewPopup(TranslationManager.GetTranslation("messages_error_playerMissing"), TranslationManager.GetTranslation("Okay"));
            return;
        }
        // Error on empty subject
        if (subject.Length <= 1)
        {
            PopupManager.NewPopup(TranslationManager.GetTranslation("messages_error_subjectMissing"), TranslationManager.GetTranslation("Okay"));
            return;
        }
        // Error om empty message
        if (message.Length <= 1)
        {
            PopupManager.NewPopup(TranslationManager.GetTranslation("messages_error_textMissing"), TranslationManager.GetTranslation("Okay"));
            return;
        }

        // The subject is flattened to one line; the message body keeps its line breaks.
        subject = subject.Replace("\n", " ");
        subject = subject.Replace("\r", " ");
        subject = subject.Replace("\t", " ");

        NetworkRequests.SendMessage(ActualPlayer, subject, message);

        ((GUIMessageMenu)GameManager.GetGUIElement(typeof(GUIMessageMenu))).ClearTextfields();
    }

    public static void DeleteMessageRequest(List<int> messageIDs)
    {
        NetworkRequests.DeleteMultipleMessages(messageIDs);
    }

    public static void ShowMessageRequest(int messageID)
    {
        // Marks the message read locally before the server answers. Find returns null for an ID
        // not in the loaded list, which throws here.
        Messages.Find(obj => obj.ID == messageID).IsNew = false;
        NetworkRequests.LoadMessage(messageID);
    }

    public static void SendMessageCallback()
    {
        PopupManager.NewPopup(TranslationManager.GetTranslation("messages_messageSent").Replace("%%VARIABLE%%", ActualPlayer), TranslationManager.GetTranslation("Okay"));
        // After sending, the outbox is reloaded on page 1.
        Initialize(Tab.MessageOutbox);
    }

    public static void ShowMessageCallback(Message message)
    {
        ((GUIPlayerMessage)GameManager.GetGUIElement(typeof(GUIPlayerMessage))).Initialize(message);
        SetUnreadMessages();
    }

    public static void SearchPlayerRequest()
    {
        SearchManager.Initialize(SearchManager.SearchMode.Message);
    }

    public static void SearchPlayerCallback(RelationsManager.RelatedPlayer player)
    {
        Initialize(player.Name);
    }
}
