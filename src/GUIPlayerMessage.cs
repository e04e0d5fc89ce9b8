/*
 * Shows one message in a popup: messages from other players are shown as written, while system
 * messages, which have a PlayerID of 0, are built from translation keys with values filled in.
 */
using UnityEngine;

public class GUIPlayerMessage : GUIBase
{
    [SerializeField] private UILabel labelPlayerName;
    [SerializeField] private UILabel labelSubject;
    [SerializeField] private UILabel labelText;
    [SerializeField] private UIButton buttonAnswer;
    [SerializeField] private UIScrollView scrollView;

    public void Initialize(MessageManager.Message message)
    {
        Open();

        labelPlayerName.text = message.PlayerName;

        // A message from a player shows its subject and text with literal "\n" sequences turned
        // into line breaks, and it can be answered.
        if (message.PlayerID != 0)
        {
            labelSubject.text = message.Subject;
            labelText.text = message.Text.Replace("\\n", "\n");
            buttonAnswer.gameObject.SetActive(true);
        }
        else
        {
            labelSubject.text = TranslationManager.GetTranslation(message.Subject);

            // The system text has the form key|value|value; for example, "payment_done_body|500"
            // puts "500" in place of %%amount%%. The market key reads indices 2 to 4 and skips
            // index 1.
            string[] specialText = message.Text.Split('|');

            string specialResult = TranslationManager.GetTranslation(specialText[0]);

            switch (specialText[0])
            {
                case "market_offer_bought_body":
                    specialResult = specialResult.Replace("%%VARIABLE2%%", specialText[2]);
                    specialResult = specialResult.Replace("%%VARIABLE3%%", specialText[3]);
                    specialResult = specialResult.Replace("%%VARIABLE4%%", specialText[4]);
                    break;
                case "payment_done_body":
                    specialResult = specialResult.Replace("%%amount%%", specialText[1]);
                    break;
                default:
                    if (specialText.Length > 1)
                    {
                        specialResult = specialResult.Replace("%%VARIABLE%%", specialText[1]);
                    }
                    break;
            }

            labelText.text = specialResult;

            labelText.text = labelText.text.Replace("\\n", "\n");
            // In this branch PlayerID is 0, so the answer button is hidden.
            buttonAnswer.gameObject.SetActive(message.PlayerID != 0);
        }
        scrollView.ResetPosition();
    }

    public void OnClickAnswer()
    {
        // The reply is addressed to the name shown in the popup.
        MessageManager.Initialize(labelPlayerName.text);
        Close();
    }
}
