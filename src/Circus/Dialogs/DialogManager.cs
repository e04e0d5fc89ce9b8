/*
 * Shows one dialog at a time on a screen chosen by its type. It also shows a short blocked-action
 * message and toggles tooltips. Static fields track the dialog now shown and an earlier one.
 * CloseDialog moves the shown dialog into that earlier slot, and the blocked-action message parks
 * it there too. ShowOldDialogAgain and the handler for closed GUI windows then show it again. The
 * manager plays slide sounds through delayed Invoke calls. Tap-to-continue dialogs subscribe to
 * the global click event and close on the next click. Dialogs flagged DialogInBackground close
 * when another GUI window opens and come back when one closes.
 */
using System;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Circus.Dialogs
{
    public class DialogManager : MonoBehaviour
    {
        public delegate void ContinueCallback();
        
        /// <summary>
        /// Raised when a tap closes a tap-to-continue dialog and when OnClickedContinue is called.
        /// </summary>
        public static event ContinueCallback OnContinue;

        /// <summary>
        /// Indexed by (int)DialogType, so the array order must follow the enum order.
        /// </summary>
        [SerializeField] private GUIDialogSceen[] _dialogSceens;

        [SerializeField] private GUITooltip _tooltipPrefab;

        [SerializeField] private AudioClip _slideInSound;

        [SerializeField] private AudioClip _slideOutSound;

        [SerializeField]
        private AudioClip _slideInMonkeySound;

        [SerializeField]
        private AudioClip _slideOutMonkeySound;
        
        /// <summary>
        /// Turned on only for TapBtnToContinue dialogs. It is switched off whenever a screen is set
        /// up or a dialog closes.
        /// </summary>
        [SerializeField]
        private GameObject _clickBlocker;

        public static Dialog ActDialog
        {
            get { return _actDialog; }
        }

        private static DialogManager _instance;

        private static GUIDialogSceen _actScreen;

        private static Dialog _actDialog;

        /// <summary>
        /// Holds the dialog that CloseDialog last closed or that the blocked-action message pushed
        /// aside. Several paths clear it so that a dismissed dialog is not shown again.
        /// </summary>
        private static Dialog _oldDialog;

        private static GUITooltip _actTooltip;

        public static void ShowTooltipp(string text, Vector2 screenPos, Transform parent, GUITooltip.Direction direction = GUITooltip.Direction.Left, TooltipCaster caster = null)
        {
            // Passing the text that is already showing closes the tooltip, so the same call
            // toggles it. Passing a different text adds a new tooltip, and only the newest one is
            // tracked.
            if(_actTooltip != null && string.Equals(_actTooltip.Text, text))
            {
                _actTooltip.Close();
                _actTooltip = null;
                return;
            }

            _actTooltip = NGUITools.AddChild(parent.gameObject, _instance._tooltipPrefab.gameObject).GetComponent<GUITooltip>();
            _actTooltip.Show(text, screenPos, direction);
        }

        void ShowOldDialogAgain()
        {
            if(_oldDialog == null)
            {
                return;
            }

            // Shows the dialog again without the tap-to-continue label. ShowDialog already clears
            // _oldDialog, so the next line repeats that.
            ShowDialog(_oldDialog, false);
            _oldDialog = null;
            
        }

        void PlaySlideIn()
        {
            // SmallRight dialogs use their own slide-in clip. Every other type uses the general
            // one.
            if (_actDialog != null && _actDialog.DialogType == Dialog.DialogTypes.SmallRight)
            {
                AudioManager.PlaySound(_slideInMonkeySound, 1f, false);
            }
            else
            {
                AudioManager.PlaySound(_slideInSound, 1f, false);
            }
        }

        void PlaySlideOut()
        {
            // Reads _oldDialog because CloseDialog has already moved the closing dialog there
            // before it schedules this call.
            if (_oldDialog != null && _oldDialog.DialogType == Dialog.DialogTypes.SmallRight)
            {
                AudioManager.PlaySound(_slideOutMonkeySound, 1f, false);
            }
            else
            {
                AudioManager.PlaySound(_slideOutSound, 1f, false);
            }
        }

        public static void ShowDialog(Dialog dialog, bool showTapToContinue = false)
        {
            if(dialog == null)
            {
                return;
            }

            if(_instance == null)
            {
                return;
            }

            // Cancels every pending Invoke on the manager, including queued slide sounds and a
            // queued ShowOldDialogAgain. A new dialog therefore is not replaced by a restore that
            // was scheduled earlier.
            _instance.CancelInvoke();
            // An empty main key acts as a request to close the current dialog.
            if(string.IsNullOrEmpty(dialog.TransKeyMain))
            {
                CloseDialog();
                return;
            }

            // The same key and type count as the dialog already shown. Only its blocked-action key
            // is updated, so the screen does not open again or replay a sound.
            if(_actDialog != null && string.Equals(dialog.TransKeyMain, _actDialog.TransKeyMain) && _actDialog.DialogType == dialog.DialogType)
            {
                _actDialog.TransKeyBlockedAction = dialog.TransKeyBlockedAction;
                
                return;
            }

            // A different type needs a different screen, so the current one is closed first. That
            // close also fills _oldDialog, which keeps the slide-in below from playing.
            if(_actDialog != null && dialog.DialogType != _actDialog.DialogType)
            {
                CloseDialog();
            }

            // The slide-in plays only when nothing is shown and nothing was just closed. Example:
            // a dialog shown from a fresh state plays it after 0.3 seconds. A dialog shown right
            // after CloseDialog does not play it.
            if(_oldDialog == null && _actDialog == null)
            {
                _instance.Invoke("PlaySlideIn", 0.3f);
            }

            _actScreen = _instance._dialogSceens[(int) dialog.DialogType];
            _instance.SetScreen(dialog, _actScreen, dialog.DialogMode, showTapToContinue);

            _actScreen.Open();

            _actDialog = dialog;
            _oldDialog = null;

            // Removing the handler before adding it keeps at most one subscription, whatever mode
            // the previous dialog had.
            InputManager.Click -= InputManagerOnClick;
            if(dialog.DialogMode == Dialog.InteractionMode.TapToContinue)
            {
                InputManager.Click += InputManagerOnClick;
            }
        }

        /// <summary>
        /// Fires on any click, not only clicks on the dialog.
        /// </summary>
        private static void InputManagerOnClick(Vector3 pos)
        {
            if(OnContinue != null)
            {
                OnContinue.Invoke();
            }
            InputManager.Click -= InputManagerOnClick;
            CloseDialog();
            // Clears the reference that CloseDialog just stored, so a dialog the player tapped
            // away is not shown again when a GUI window closes.
            _oldDialog = null;
        }

        private void SetScreen(Dialog dialog, GUIDialogSceen screen, Dialog.InteractionMode mode, bool showTapToContine)
        {
            // Every call switches the blocker off first. Only the button mode turns it back on.
            _clickBlocker.gameObject.SetActive(false);

            screen.SetText(dialog.Text);

            // Tap mode shows the label if asked and hides the button. Button mode shows the button
            // and the blocker and hides the label. Any other mode shows both or neither, following
            // showTapToContine.
            if(screen.LblTapToContinue != null && mode == Dialog.InteractionMode.TapToContinue)
            {
                screen.LblTapToContinue.gameObject.SetActive(showTapToContine);
                if (screen.BtnGotIt != null)
                    screen.BtnGotIt.gameObject.SetActive(false);
            }
            else if(screen.BtnGotIt != null && mode == Dialog.InteractionMode.TapBtnToContinue)
            {
                screen.BtnGotIt.gameObject.SetActive(true);
                _clickBlocker.gameObject.SetActive(true);
                if (screen.LblTapToContinue != null)
                    screen.LblTapToContinue.gameObject.SetActive(false);
            }
            else
            {
                if (screen.LblTapToContinue != null)
                    screen.LblTapToContinue.gameObject.SetActive(showTapToContine);
                if (screen.BtnGotIt != null)
                    screen.BtnGotIt.gameObject.SetActive(showTapToContine);
            }
        }

        /// <summary>
        /// A non-null _oldDialog means a message is already waiting to be restored, so repeated
        /// blocked actions show nothing new unless force is set. Force drops the saved dialog,
        /// which is then never restored.
        /// </summary>
        public static void ShowBlockedUserActionDialog(bool force = false)
        {
            if(force)
            {
                _oldDialog = null;
            }

            if(_oldDialog != null)
            {
                return;
            }

            // Uses the current dialog's own blocked-action key when it has one, and the general
            // key otherwise.
            var transKey = _actDialog == null || string.IsNullOrEmpty(_actDialog.TransKeyBlockedAction) ? "c_BlockedUserAction" : _actDialog.TransKeyBlockedAction;
            var dialog = new Dialog{ DialogInBackground = false, DialogType = Dialog.DialogTypes.SmallRight, TransKeyMain = transKey, TransKeyBlockedAction = transKey, DialogMode = Dialog.InteractionMode.TapToContinue};
            var screen = _instance._dialogSceens[(int) dialog.DialogType];
            _instance.SetScreen(dialog, screen, dialog.DialogMode, false);

            // Saves the current dialog so that ShowOldDialogAgain can bring it back.
            _oldDialog = _actDialog;
            _actDialog = dialog;

            screen.Open();

            // The message screen closes after 2 seconds and the saved dialog returns after 2.2
            // seconds, so the close comes first. A new call restarts both timers.
            screen.CancelInvoke("Close");
            screen.Invoke("Close", 2f);

            _instance.CancelInvoke("ShowOldDialogAgain");
            _instance.Invoke("ShowOldDialogAgain", 2.2f);
        }

        public static void CloseDialog()
        {
            // Switched off and unsubscribed even when no dialog is shown, so a stray call always
            // leaves clicks unblocked.
            _instance._clickBlocker.SetActive(false);
            InputManager.Click -= InputManagerOnClick;

            if (_actDialog == null)
            {
                return;
            }

            if(_actScreen == null)
            {
                return;
            }

            _oldDialog = _actDialog;
            
            // The slide-out sound plays at once for SmallRight dialogs and after 0.6 seconds for
            // other types.
            _instance.Invoke("PlaySlideOut", _actDialog.DialogType == Dialog.DialogTypes.SmallRight ? 0 : 0.6f);
            
            _actScreen.Close();

            _actDialog = null;
            _actScreen = null;
        }

        void Awake()
        {
            _instance = this;
            // Removing before adding keeps one subscription per event if Awake runs again for a
            // new instance.
            GUIBase.OnGuiBaseOpen -= GuiBaseOpened;
            GUIBase.OnGuiBaseOpen += GuiBaseOpened;
            GUIBase.OnGuiBaseClose -= GuiBaseClosed;
            GUIBase.OnGuiBaseClose += GuiBaseClosed;
        }

        /// <summary>
        /// Only dialogs marked DialogInBackground close when another GUI window opens. Others stay
        /// on top.
        /// </summary>
        void GuiBaseOpened(GUIBase instance)
        {
            if(_actDialog == null)
            {
                return;
            }

            if(!_actDialog.DialogInBackground)
            {
                return;
            }

            if(_actScreen == null)
            {
                return;
            }

            CloseDialog();
        }

        /// <summary>
        /// Brings back the dialog that GuiBaseOpened closed. CloseDialog left it in _oldDialog, and
        /// it returns here if it is marked DialogInBackground.
        /// </summary>
        void GuiBaseClosed(GUIBase instance)
        {
            if(_oldDialog == null)
            {
                return;
            }

            if(!_oldDialog.DialogInBackground)
            {
                return;
            }

            ShowDialog(_oldDialog);
        }
        /// <summary>
        /// Raises OnContinue without closing the dialog or changing any dialog state.
        /// </summary>
        public static void OnClickedContinue()
        {
            if (OnContinue != null)
                OnContinue();
        }
    }
}
