/*
 * Dialog for starting a circus show with premium currency. It lists the show's performers that are
 * not yet owned and shows the price. On confirmation it either starts the show or, if the player
 * has too few coins, opens the diamond warning.
 */
using System.Collections.Generic;

using UnityEngine;

public class GUIStartShowWithPremium : GUIBase
{
    [UnityEngine.SerializeField]
    private List<UISprite> spriteActor;

    [UnityEngine.SerializeField]
    private List<UILabel> labelActorLevel;

    [UnityEngine.SerializeField]
    private List<UILabel> labelActorName;

    [UnityEngine.SerializeField]
    private UILabel labelDiamondAmount;

    private CircusShowManager.CircusShow showData;

    public void Initialize(CircusShowManager.CircusShow show)
    {
        this.Open();
        this.showData = show;
        this.labelDiamondAmount.text = this.showData.PriceCoins.ToString();

        // lastIndex counts the filled slots and advances only for performers that are shown, so
        // missing performers are packed into the first slots in order.
        int lastIndex = 0;
        for (int i = 0; i < this.showData.Elements.Count; i++)
        {
            // Elements with a building ID of zero or less, or whose performer is already owned,
            // are skipped.
            if (i < this.showData.Elements.Count && this.showData.Elements[i].BuildingID > 0 && this.showData.Elements[i].ProtagonistExistsInAccount == false)
            {
                this.spriteActor[lastIndex].transform.parent.gameObject.SetActive(true);
                this.spriteActor[lastIndex].spriteName = "Icon_b_" + this.showData.Elements[i].BuildingID;
                this.labelActorLevel[lastIndex].text = this.showData.Elements[i].LevelNeeded.ToString();
                // If several shop entries match the building ID, the last name wins.
                foreach (var shopEntry in ShopManager.ShopEntries)
                {
                    if (shopEntry.BuildingID == this.showData.Elements[i].BuildingID)
                    {
                        this.labelActorName[lastIndex].text = TranslationManager.GetTranslation(shopEntry.Name);
                    }
                }

                lastIndex++;
            }
        }

        // The rest of the four fixed slots are hidden by deactivating each sprite's parent. For
        // example, two missing performers leave slots 2 and 3 hidden.
        for (int i = lastIndex; i < 4; i++)
        {
            this.spriteActor[i].transform.parent.gameObject.SetActive(false);
        }
    }

    public void OnClickStartShow()
    {
        // Player.Coins is checked against PriceCoins, the same price shown in the diamond label.
        if (GameManager.Player.Coins < this.showData.PriceCoins)
        {
            GameManager.GetGUIElement<GUICircusShowWarning>().Open();
            (GameManager.GetGUIElement(typeof(GUICircusShowWarning)) as GUICircusShowWarning).Initialize((int)CircusShowManager.ShowWarningCodes.NoDiamonds);
        }
        else
        {
            // Starting the show is handed off by show ID, and the dialog closes right away.
            CircusShowManager.StartShowForPremium(this.showData.ID);
            this.Close();
        }
    }
}
