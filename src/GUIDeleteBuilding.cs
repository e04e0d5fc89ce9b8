/*
 * Confirmation popup for demolishing the selected building or selling the animal housed in it.
 * Initialize stores the delete type and fills the icon, texts and refund amount from
 * GameManager.SelectedBuilding. OnClickDelete then closes the popup and starts the matching
 * action. Nothing opens when no building is selected.
 */
using System;
using UnityEngine;

public class GUIDeleteBuilding : GUIBase
{
    [SerializeField]
    private UISprite spriteIcon;

    [SerializeField]
    private UISprite spriteRefundAmountIcon;

    [SerializeField]
    private UILabel labelHead;

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UILabel labelButton;

    [SerializeField]
    private UILabel labelRefundAmount;

    private DeleteType _type;

    public void Initialize(int refundMoney, int refundDiamonds, DeleteType deleteType)
    {
        if (GameManager.SelectedBuilding != null)
        {
            // The type is stored because OnClickDelete needs it later to choose the action.
            this._type = deleteType;
            this.Open();
            if (this._type == DeleteType.Building)
            {
                this.spriteIcon.spriteName = "Icon_b_" + GameManager.SelectedBuilding.Data.Type;
                this.labelHead.text = TranslationManager.GetTranslation("popup_demolish_head");
                // The %%VARIABLE%% placeholder in the description is replaced with the building's
                // translated name.
                this.labelDescription.text = TranslationManager.GetTranslation("popup_demolish_desc").Replace("%%VARIABLE%%", TranslationManager.GetTranslation(GameManager.SelectedBuilding.Data.Name));
                this.labelButton.text = TranslationManager.GetTranslation("popup_demolish_btn");
            }
            else
            {
                // The animal is found by matching its BuildingID to the selected building's ID,
                // and its ID picks the icon.
                this.spriteIcon.spriteName = "Icon_a_" + ProductionManager.Animals.Find((ProductionManager.Animal obj) => obj.BuildingID == GameManager.SelectedBuilding.Data.ID.Value).ID;
                this.labelHead.text = TranslationManager.GetTranslation("popup_sellAnimal_head");
                this.labelDescription.text = TranslationManager.GetTranslation("popup_sellAnimal_desc");
                this.labelButton.text = TranslationManager.GetTranslation("popup_sellAnimal_btn");
            }

            // Money takes priority. The diamond refund is only shown when the money refund is zero
            // or below, even if the diamond amount is zero too.
            if (refundMoney > 0)
            {
                this.spriteRefundAmountIcon.spriteName = "upcoin";
                this.labelRefundAmount.text = refundMoney.ToString();
            }
            else
            {
                this.spriteRefundAmountIcon.spriteName = "Diamant";
                this.labelRefundAmount.text = refundDiamonds.ToString();
            }
        }
    }

    public void OnClickDelete()
    {
        Close();
        if (_type == DeleteType.Building)
        {
            GameManager.BuildModeDestroy();
        }
        else
        {
            ProductionManager.SellAnimalRequest();
        }
    }

    public enum DeleteType
    {
        Building,
        Animal
    }
}
