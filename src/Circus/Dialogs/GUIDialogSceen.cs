using UnityEngine;

namespace Circus.Dialogs
{
    /// <summary>
    /// One dialog box layout (big, small left, small right...). DialogManager holds one per
    /// Dialog.DialogTypes value, fills it through SetText and shows or hides the tap hint and the
    /// "got it" button for the dialog's interaction mode.
    /// </summary>
    public class GUIDialogSceen : GUIBase
    {
        [SerializeField]
        private UILabel _lblText;

        /// <summary>
        /// Hint shown while any tap continues the dialog; may be missing on a layout.
        /// </summary>
        public UILabel LblTapToContinue;

        /// <summary>
        /// Button the player has to press to continue; may be missing on a layout.
        /// </summary>
        public UIButton BtnGotIt;

        public void SetText(string text)
        {
            _lblText.text = text;
        }

        /// <summary>
        /// Dialog screens only toggle their game object and do not announce themselves as opened
        /// or closed windows: DialogManager closes and reopens its dialog when other windows open
        /// and close, and must not react to its own screens.
        /// </summary>
        public override void Open()
        {
            gameObject.SetActive(true);
        }

        public override void Close()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Handler of BtnGotIt: tells the listeners (a paused cutscene, for example) to go on. When
        /// none of them moved on to another dialog, the acknowledged dialog is closed.
        /// </summary>
        public void OnClickGotIt()
        {
            Dialog shownDialog = DialogManager.ActDialog;

            DialogManager.OnClickedContinue();

            if (shownDialog != null && DialogManager.ActDialog == shownDialog)
            {
                DialogManager.CloseDialog();
            }
        }
    }
}
