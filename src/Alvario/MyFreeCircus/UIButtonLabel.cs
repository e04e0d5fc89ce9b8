/*
 * Tints a UILabel's effect color to match the state of a UIButton, with one serialized color per
 * state. Awake finds the label and button, falling back to the label on this object and the button
 * on the parent, and applies the color once. FixedUpdate then polls the button state and calls
 * SetColor only when the state differs from the one recorded last time, so hover, press and
 * disable changes show on the label.
 */
using System;
using UnityEngine;

namespace Alvario.MyFreeCircus
{
    /// <summary>
    /// Sets the label effect color according to the state of the assigned button.
    /// </summary>
    public class UIButtonLabel : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Color _colorHighlighted;
        [SerializeField] private Color _colorPressed;
        [SerializeField] private Color _colorNormal;
        [SerializeField] private Color _colorDisabled;
        [SerializeField] private UILabel _label;
        [SerializeField] private UIButton _button;

        /// <summary>
        /// State applied by the last SetColor call; FixedUpdate compares against it to skip
        /// repeated color writes.
        /// </summary>
        private UIButtonColor.State _lastButtonState;

        #endregion

        #region Functions

        #region Unity

        private void Awake()
        {
            if (this._label == null)
            {
                this._label = GetComponent<UILabel>();
            }

            if (this._button == null && transform.parent != null)
            {
                this._button = transform.parent.GetComponent<UIButton>();
            }

            // Without a button there is no state to read, and FixedUpdate would fail on every
            // call, so setup stops here.
            if (this._button == null)
            {
                throw new Exception("No UIButton assigned!");
            }

            SetColor();
        }

        private void FixedUpdate()
        {
            if (this._lastButtonState == this._button.state)
            {
                return;
            }

            SetColor();
        }

        #endregion

        #region Other

        private void SetColor()
        {
            // Each of the four known states maps to one color; any other state value throws.
            switch (this._button.state)
            {
                case UIButtonColor.State.Normal:
                    this._label.effectColor = this._colorNormal;
                    break;
                case UIButtonColor.State.Hover:
                    this._label.effectColor = this._colorHighlighted;
                    break;
                case UIButtonColor.State.Pressed:
                    this._label.effectColor = this._colorPressed;
                    break;
                case UIButtonColor.State.Disabled:
                    this._label.effectColor = this._colorDisabled;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Recorded only after a color was applied, so a throw above keeps the old state and
            // the next FixedUpdate tries again.
            this._lastButtonState = this._button.state;
        }

        #endregion

        #endregion
    }
}
