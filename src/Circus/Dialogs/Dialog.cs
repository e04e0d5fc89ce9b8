/*
 * Serializable data for one dialog entry: the main text, the text for a blocked action, and layout
 * and interaction settings. Each text is taken from TranslationManager whenever its key is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Circus.Dialogs
{
    [System.Serializable]
    public class Dialog
    {
        [SerializeField]
        private string _text;

        [SerializeField]
        private string _blockedText;

        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the earlier private field name.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("_transKeyMain")]
        public string TransKeyMain;

        [SerializeField]
        [FormerlySerializedAs("_transKeyBlockedAction")]
        public string TransKeyBlockedAction;

        [SerializeField]
		public DialogTypes DialogType;

        [Tooltip("The dialog closes whenever another gui element is opened")]
		[SerializeField]
		public bool DialogInBackground;

		[SerializeField]
		public InteractionMode DialogMode = InteractionMode.Normal;

        /// <summary>
        /// A non-empty TransKeyMain wins over _text, and the setter writes only _text, so while a
        /// key is set, assigning Text does not change what the getter returns.
        /// </summary>
        public string Text
        {
            get
            {
                if (!string.IsNullOrEmpty(TransKeyMain))
                {
                    return TranslationManager.GetTranslation(TransKeyMain);
                }
                return _text;
            }
            set { _text = value; }
        }

        public string BlockedText
        {
            get
            {
                if (!string.IsNullOrEmpty(TransKeyBlockedAction))
                {
                    return TranslationManager.GetTranslation(TransKeyBlockedAction);
                }
                return _blockedText;
            }
            set { _blockedText = value; }
        }

        public enum DialogTypes
        {
            Big,
            SmallRight,
            SmallLeft,
            SmallRightInverted,
            SmallLeftMonkey,
            SmallRightTrader
        }

        public enum InteractionMode
        {
            TapToContinue,
            TapBtnToContinue,
            Normal,
        }
    }
}
