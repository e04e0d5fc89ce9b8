/*
 * Popup that offers to skip a character's cooldown. Initialize places the buttons by mode, hides
 * the buy button and requests the skip cost. EnableButton then shows the buy button with the
 * price, and buying passes that stored price on. In circus-show mode, a second button closes all
 * popups and moves the camera to the character.
 */
using Characters;
using Characters.Artists;
using UnityEngine;

public class GUICharacterSkipCooldown : GUIBase
{
    public enum Mode
    {
        TriggeredWithinCircusShow,
        TriggeredWithinCharacterPopup,
    }

    [SerializeField] private GameObject buyButton;
    private Mode currentMode;
    [SerializeField] private UILabel labelPrice;
    private CircusCharacterModel model;
    private int priceForSkip;
    [SerializeField] private UISprite spriteCharacter;
    [SerializeField] private GameObject toCharButton;

    public void EnableButton(int price)
    {
        buyButton.SetActive(true);
        priceForSkip = price;
        labelPrice.text = price.ToString();
    }

    public void Initialize(CircusCharacterModel charModel, Mode mode)
    {
        currentMode = mode;


        switch (mode)
        {
            case Mode.TriggeredWithinCharacterPopup:
                toCharButton.SetActive(false);
                // With the character button hidden, the buy button sits at x 50 instead of -47.
                buyButton.transform.localPosition = new Vector3(50, -60, 0);
                break;
            case Mode.TriggeredWithinCircusShow:
                toCharButton.SetActive(true);
                buyButton.transform.localPosition = new Vector3(-47, -60, 0);
                break;
        }

        model = charModel;
        spriteCharacter.spriteName = "Icon_b_" + charModel.Building.Data.Type;
        buyButton.SetActive(false);
        CircusCharacterNetworkRequests.GetSkipCooldownCost(charModel);
        Open();
    }

    public bool IsActiveForCharacter(CircusCharacterModel model)
    {
        // True only while the popup is shown for an equal model.
        return gameObject.activeSelf && this.model.Equals(model);
    }

    public void OnClickBuy()
    {
        CircusCharacterManager.SkipCooldown(model, priceForSkip);
        Close();
    }

    public void OnClickToCharacter()
    {
        GameManager.ForceCloseAllPopups();
        ArtistManager.Instance.MoveCameraToActor(model, true, false, true, false);
    }
}
