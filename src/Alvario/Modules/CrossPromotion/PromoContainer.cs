namespace Alvario.Modules.CrossPromotion
{
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;

    /// <summary>
    /// A game tile of the games and promo menus: the game container plus a banderole that shows
    /// the reward for installing the game through the promotion.
    /// </summary>
    public class PromoContainer : GameContainer
    {
        public GameObject BanderoleGO;

        [SerializeField]
        protected TextMeshProUGUI banderoleRewardAmountTextCom;
        [SerializeField]
        protected RawImage banderoleRewardAmountImageCom;

        /// <summary>
        /// Id of the promoted game; stays -1 for games without an active promotion.
        /// </summary>
        public int PureGameID { get; set; } = -1;

        /// <summary>
        /// The menu that spawned this tile; it keeps the hashes that record promo clicks.
        /// </summary>
        public GamesMenu PromoMenu { get; set; }

        /// <summary>
        /// True while the tile stands in the promo menu.
        /// </summary>
        public bool IsInPromoMenu { get; protected set; }

        public string BanderoleRewardAmountText
        {
            get
            {
                return banderoleRewardAmountTextCom.text;
            }
            set
            {
                banderoleRewardAmountTextCom.text = value;
            }
        }

        /// <summary>
        /// Icon of the reward currency beside the amount.
        /// </summary>
        public RawImage BanderoleRewardAmountImageCom
        {
            get
            {
                return banderoleRewardAmountImageCom;
            }
        }

        /// <summary>
        /// In the promo menu only the download button is offered, because the reward is earned by
        /// installing through the store link; elsewhere an installed game can be started.
        /// </summary>
        public void SetButtonType(bool installed, bool isInPromoMenu)
        {
            IsInPromoMenu = isInPromoMenu;
            SetButtonType(installed && !isInPromoMenu);
        }

        /// <summary>
        /// Records the click for a promoted game before the store page opens, so the menu can
        /// register the install (and the reward) once the game is found on the device.
        /// </summary>
        public override void _DownloadButtonPressed()
        {
            if (PureGameID >= 0 && PromoMenu != null && !string.IsNullOrEmpty(GameIdentifier))
            {
                PromoMenu.RegisterPromoClick(PureGameID, GameIdentifier);
            }
            base._DownloadButtonPressed();
        }
    }
}
