/*
 * Builds a generic popup at runtime. Create fills the header and body, opens PopupBase and spawns
 * one button prefab per PopupButton in a centred row. SetMissingItems adds a row of item icons
 * with required amounts to the same base. Spawned objects are cached in static arrays shared by
 * every instance, so that Close can destroy them and null the arrays before closing the base.
 * Awake closes the base, so the popup stays hidden until Create runs.
 */
using System.Collections.Generic;
using UnityEngine;
using Circus.Popups.Buttons;
using Object = UnityEngine.Object;

namespace Circus.Popups
{
    public class GUIGenericPremiumPopup : MonoBehaviour
    {
        public GameObject ItemPrefab;

        public GameObject[] ButtonPrefabs;

        public UILabel LblHeader;

        public UILabel LblMainText;

        public UISprite SprCharacter;

        public GUIBase PopupBase;

        protected static GuiPopupButton[] PopupButtons;

        protected static GUIItemElement[] ItemElements;

        /// <summary>
        /// Each button slot is 159 + 18 = 177 units wide, and the row width and centring offset are
        /// derived from that sum.
        /// </summary>
        private const int ButtonWidth = 159;

        private const int ButtonOffset = 18;

        public void Create(string heading, string mainText, params PopupButton[] popupButtons)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            // Cache depth value
            var zIndex = this.PopupBase.GetComponent<UIWidget>().depth;

            // Set Header and Text
            LblHeader.text = heading;
            LblMainText.text = mainText;

            // Show popup
            this.PopupBase.Open();

            // With null, the text is still shown and the base opened, but no buttons are built;
            // calling with no button arguments passes an empty array instead.
            if (popupButtons == null)
            {
                return;
            }
           
            // initialize array
            PopupButtons = new GuiPopupButton[popupButtons.Length];

            // Calculate Offset
            var width = (ButtonWidth + ButtonOffset) * popupButtons.Length;
            // Shifting right by one halves the width and truncates it, so two buttons give 354 →
            // 177 and three give 531 → 265.
            var offsetHalf = width >> 1;

            for (var index = 0; index < popupButtons.Length; index++)
            {
                // The enum value of Type is used as an array index, so ButtonPrefabs must be
                // ordered to match the ButtonType values.
                var buttonObject = Instantiate(this.ButtonPrefabs[(int)popupButtons[index].Type]);
                var button = buttonObject.GetComponent<GuiPopupButton>();

                // set button position
                buttonObject.transform.parent = this.PopupBase.transform;
                buttonObject.transform.localScale = Vector3.one;
                // X starts at 157 minus half the row width and steps 177 per index, and y stays at
                // -133; two buttons land at x -20 and 157.
                buttonObject.transform.localPosition = new Vector3(157 - offsetHalf, -133) + new Vector3(ButtonWidth + ButtonOffset, 0) * index ;

                // assign properties
                button.Button.onClick = popupButtons[index].ButtonDelegate;
                // The button widget gets the base depth plus one, and through the Depth setter its
                // label gets plus two, so both draw above the popup background.
                button.Depth = zIndex + 1;
                button.LblButtonText.text = popupButtons[index].ButtonText;

                // cache button
                PopupButtons[index] = button;
            }
        }

        public void Create(string heading, string mainText, string spriteName, params PopupButton[] popupButtons)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            // Set character sprite
            this.SprCharacter.spriteName = spriteName;

            // runs default
            this.Create(heading, mainText, popupButtons);
        }

        public void SetMissingItems(params MissingItem[] missingItems)
        {
            if (missingItems == null)
                return;
            int count = 0;
            ItemElements = new GUIItemElement[missingItems.Length];
            foreach (var missingItem in missingItems)
            {
                GameObject summaryObject = Instantiate(ItemPrefab);
                summaryObject.transform.parent = this.PopupBase.transform;
                summaryObject.transform.localScale = Vector3.one;
                // Entries sit in a row at y -63, starting at x -19 and 106 apart, so the third
                // entry (count 2) lands at x 193.
                summaryObject.transform.localPosition = new Vector3(-19, -63) + new Vector3(106, 0) * count;
                GUIItemElement item = summaryObject.GetComponent<GUIItemElement>();
                item.LblAmount.text = missingItem.RequiredAmount.ToString();
                item.SprItemIcon.spriteName = "Icon_" + missingItem.Id;
                ItemElements[count] = item;
                count++;
            }
        }

        public void Close()
        {
            if (this.PopupBase.gameObject.activeSelf)
            {
                if (PopupButtons != null)
                {
                    foreach (GuiPopupButton button in PopupButtons)
                    {
                        Destroy(button.gameObject);
                    }
                }
                if (ItemElements != null)
                {
                    foreach (GUIItemElement e in ItemElements)
                    {
                        Destroy(e.gameObject);
                    }
                }
                PopupButtons = null;
                ItemElements = null;
                PopupBase.Close();
            }
        }

        public void ClosePopup()
        {
            this.Close();
        }

        protected virtual void Awake()
        {
            this.PopupBase.Close();
        }

        public class PopupButton
        {
            public List<EventDelegate> ButtonDelegate;

            public string ButtonText;

            public ButtonType Type;
        }

        public class MissingItem
        {
            public int Id;

            public int Amount;

            public int RequiredAmount;
        }
    }
}
