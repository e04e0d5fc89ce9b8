/*
 * Holds the amount label and icon sprite for one missing-item entry.
 */
using UnityEngine;

namespace Circus.Popups
{
    public class GUIItemElement : MonoBehaviour
    {
        public UILabel LblAmount;

        public UISprite SprItemIcon;
    }
}
