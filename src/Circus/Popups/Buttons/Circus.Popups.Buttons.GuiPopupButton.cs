/*
 * Pairs a popup button's UIButton with its label, and keeps the label one depth above the button's
 * widget whenever Depth is set.
 */
using UnityEngine;

namespace Circus.Popups.Buttons
{
    public class GuiPopupButton : MonoBehaviour
    {
        public UILabel LblButtonText;

        public UIButton Button;

        public int Depth
        {
            get
            {
                return GetComponent<UIWidget>().depth;
            }
            set
            {
                GetComponent<UIWidget>().depth = value;
                LblButtonText.depth = value + 1;
            }
        }
    }
}
