using UnityEngine;

namespace Development
{
    /// <summary>
    /// Developer popup: sets level, points, money and diamonds of the test player, and slows the
    /// connection or the frame rate, all through DeveloperManager.
    /// </summary>
    public class GUIDeveloperPanel : GUIBase
    {
        [SerializeField]
        private UIInput inputValue;

        [SerializeField]
        private UIInput inputFps;

        [SerializeField]
        private UIToggle toggleSlowConnection;

        [SerializeField]
        private UIToggle toggleLimitFps;

        [SerializeField]
        private UILabel labelWarning;

        public override void Open()
        {
            base.Open();
            labelWarning.text = string.Empty;
            toggleSlowConnection.value = DeveloperManager.Instance.SimulateSlowConnection;
        }

        public void OnClickSetLevel()
        {
            int value;
            if (TryReadValue(out value))
            {
                DeveloperManager.Instance.SetLevel(value);
            }
        }

        public void OnClickSetPoints()
        {
            int value;
            if (TryReadValue(out value))
            {
                DeveloperManager.Instance.SetPoints(value);
            }
        }

        public void OnClickSetMoney()
        {
            int value;
            if (TryReadValue(out value))
            {
                DeveloperManager.Instance.SetMoney(value);
            }
        }

        public void OnClickSetCoins()
        {
            int value;
            if (TryReadValue(out value))
            {
                DeveloperManager.Instance.SetCoins(value);
            }
        }

        public void OnToggleSlowConnection()
        {
            DeveloperManager.Instance.SetSimulateSlowConnection(toggleSlowConnection.value);
        }

        /// <summary>
        /// Without a valid frame rate the limit is switched off.
        /// </summary>
        public void OnToggleLimitFps()
        {
            int fps;
            if (toggleLimitFps.value && int.TryParse(inputFps.value, out fps) && fps > 0)
            {
                DeveloperManager.Instance.LimitFps(true, fps);
            }
            else
            {
                toggleLimitFps.value = false;
                DeveloperManager.Instance.LimitFps(false);
            }
        }

        public void OnClickClose()
        {
            Close();
        }

        /// <summary>
        /// Reads a whole number of zero or more from the value field; anything else shows a warning.
        /// </summary>
        private bool TryReadValue(out int value)
        {
            if (int.TryParse(inputValue.value, out value) && value >= 0)
            {
                labelWarning.text = string.Empty;
                return true;
            }

            labelWarning.text = "Enter a whole number of 0 or more.";
            return false;
        }
    }
}
