using UnityEngine;

namespace Characters
{
    /// <summary>
    /// Offers to make a feed or groom action available again for coins before its timer has run
    /// out. CircusCharacterManager keeps the pending action and sends the reset on confirm.
    /// </summary>
    public class GUIResetCharacterAction : GUIBase
    {
        [SerializeField]
        private UILabel labelCoinAmount;

        [SerializeField]
        private UISprite spriteCharacter;

        /// <summary>
        /// Shows the coin price and the icon of the performer's building type, e.g. type 17
        /// shows "Icon_b_17".
        /// </summary>
        public void Initialize(int coinPrice, int buildingType)
        {
            labelCoinAmount.text = coinPrice.ToString();
            spriteCharacter.spriteName = "Icon_b_" + buildingType;
            Open();
        }

        public void OnClickReset()
        {
            // The manager checks the coins, sends the request and closes this window.
            CircusCharacterManager.ResetCurrentAction();
        }

        public void OnClickClose()
        {
            Close();
        }
    }
}
