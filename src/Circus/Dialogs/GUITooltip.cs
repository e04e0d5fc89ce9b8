/*
 * Shows a text tooltip at a given position, with a background chosen by direction. A static field
 * holds the one active tooltip, so showing another closes the previous one. Clicks are subscribed
 * a quarter second after showing, and any later click closes the tooltip, which plays its tween in
 * reverse and destroys itself once the tween ends.
 */
using Circus.Dialogs;
using UnityEngine;

namespace Circus.Dialogs
{
    public class GUITooltip : MonoBehaviour
    {
        /// <summary>
        /// The direction the tooltip-tip is pointing to
        /// </summary>
        public enum Direction
        {
            /// <summary>Left</summary>
            Left = 0,

            /// <summary>Right</summary>
            Right = 1,

            /// <summary>Center</summary>
            Center = 2
        }

        [SerializeField] private UILabel _lblText;

        [SerializeField] private UISprite _sprBackground;

        [SerializeField] private UITweener _tweener;

        private static GUITooltip _actTooltip;

        /// <summary>
        /// The text of the label
        /// </summary>
        public string Text
        {
            get { return _lblText.text; }
        }

        internal void Show(string translatedText, Vector2 screenPosition, Direction direction = Direction.Left)
        {
            // Cancels a pending Subcribe or Destroy left by an earlier Show or Close on this
            // instance.
            CancelInvoke();
            if (_actTooltip != null && _actTooltip != this)
            {
                _actTooltip.Close();
            }

            _actTooltip = this;

            gameObject.SetActive(true);

            _tweener.PlayForward();

            _lblText.text = translatedText;

            transform.localPosition = screenPosition;

            _sprBackground.spriteName = direction == Direction.Left
                ? "hg_tooltip_L"
                : direction == Direction.Right
                    ? "hg_tooltip_R"
                    : "hg_tooltip2";

            // Because the subscription is delayed, clicks within the first 0.25 s do not close the
            // tooltip.
            Invoke("Subcribe", 0.25f);
        }

        private void InputManagerOnClick(Vector3 pos)
        {
            // just in case OnClick is not called
            Close();
        }

        internal void OnClick()
        {
        }

        internal void Close()
        {
            if (_actTooltip == this)
            {
                _actTooltip = null;
            }

            CancelInvoke();
            InputManager.Click -= InputManagerOnClick;

            _tweener.PlayReverse();
            // Epsilon pushes the destruction just past the end of the tween.
            Invoke("Destroy", _tweener.duration + Mathf.Epsilon);
        }

        private void Destroy()
        {
            InputManager.Click -= InputManagerOnClick;
            if (_actTooltip == this)
            {
                _actTooltip = null;
            }

            Destroy(gameObject);
        }

        /// <summary>
        /// Disabling the object removes it the same way a finished close does.
        /// </summary>
        private void OnDisable()
        {
            CancelInvoke();
            InputManager.Click -= InputManagerOnClick;
            Destroy();
        }

        private void Subcribe()
        {
            // Removing the handler before adding it keeps at most one registration.
            InputManager.Click -= InputManagerOnClick;
            InputManager.Click += InputManagerOnClick;
        }
    }
}
