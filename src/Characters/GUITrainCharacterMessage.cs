/*
 * Tells how many care actions a performer still needs and offers super training for coins.
 * Initialize stores the performer, fills the icon and text, hides the buy button and asks the
 * server for the price. EnableButton then shows the button and keeps that price. OnClickBuy hands
 * the stored performer and price to CircusCharacterManager.SuperTrain, so Initialize must run
 * first.
 */
using UnityEngine;

namespace Characters
{
    /// <summary>
    /// Tells how many care actions a performer still needs before training and offers the super
    /// training, which levels it up at once for coins.
    /// </summary>
    public class GUITrainCharacterMessage : GUIBase
    {
        [SerializeField] private GameObject buyButton;
        [SerializeField] private UILabel labelPrice;
        [SerializeField] private UILabel labelDescription;
        [SerializeField] private UISprite spriteCharacter;
        private CircusCharacterModel model;
        private int priceForTraining;

        public void EnableButton(int price)
        {
            buyButton.SetActive(true);
            priceForTraining = price;
            labelPrice.text = price.ToString();
        }

        public void Initialize(CircusCharacterModel charModel)
        {
            model = charModel;
            spriteCharacter.spriteName = "Icon_b_" + charModel.StructureType;
            // The "{x}" placeholder in the translated text takes the count of actions still
            // needed.
            labelDescription.text = TranslationManager.GetTranslation("c_char_trainingBar").Replace("{x}", charModel.ActionsNeededForTraining.ToString());
            // Stays hidden until EnableButton supplies this performer's price.
            buyButton.SetActive(false);
            CircusCharacterNetworkRequests.GetSuperTrainingCost(charModel);
            Open();
        }

        public void OnClickBuy()
        {
            Close();
            CircusCharacterManager.SuperTrain(model, priceForTraining);
        }

        public void OnClickClose()
        {
            Close();
        }
    }
}
