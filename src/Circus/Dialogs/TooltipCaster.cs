/*
 * Shows a tooltip when the object is clicked, anchored to this transform with the set offset and
 * direction. Text can be set directly or through TranslationKey, and it is filled from the key at
 * click time if it is still empty.
 */
using UnityEngine;

namespace Circus.Dialogs
{
    [RequireComponent(typeof(BoxCollider))]
    public class TooltipCaster : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs makes values saved under the older field name load into this field.
        /// </summary>
        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_offset")]
        public Vector2 Offset;

        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("_direction")]
        public GUITooltip.Direction Direction;

        public string Text;

        [SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("TranslationKey")]
        private string _translationKey;

        public string TranslationKey
        {
            get { return _translationKey; }
            set
            {
                // Setting the key overwrites Text at once, so any Text assigned earlier is
                // replaced.
                _translationKey = value;
                Text = TranslationManager.GetTranslation(value);
            }
        }

        public void OnClick()
        {
            if (string.IsNullOrEmpty(Text))
            {
                Text = TranslationManager.GetTranslation(TranslationKey);
            }
            DialogManager.ShowTooltipp(Text, Offset, transform, Direction, this);
        }
    }
}
