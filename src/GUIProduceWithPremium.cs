/*
 * Popup offering to finish a production, upgrade or wait with diamonds. Initialize stores the
 * building ID, type and cost, picks the texts by type and fills the slots for missing items and
 * money, then opens the popup. OnClickProduce checks the diamond balance against the stored cost.
 * It then runs either the custom event or a premium production request, and closes the popup in
 * every case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIProduceWithPremium : GUIBase
{
    [SerializeField] private UILabel labelDiamondAmount;
    [SerializeField] private UILabel labelDescription;
    [SerializeField] private UILabel labelHeadline;
    [SerializeField] private List<GameObject> objectItems;
    [SerializeField] private List<UISprite> spriteItems;
    [SerializeField] private List<UILabel> labelItems;

    /// <summary>
    /// These three fields are kept from Initialize for OnClickProduce, so Initialize must run
    /// before the button is clicked.
    /// </summary>
    private int uniqueID;
    private int premiumCost;
    private PremiumProductionType type;
    private EventDelegate produceButtonEvent;

    /// <summary>
    /// Initializes produce with premium popup with given data.
    /// </summary>
    /// <param name="missingItems">List of missing items. If used for time -> set to NULL.</param>
    /// <param name="missingMoney">Amount of missing money. If used for time -> set to 0</param>
    /// <param name="uniqueID">Unique building ID.</param>
    /// <param name="premiumCost">Cost in diamonds.</param>
    /// <param name="type">Type of Production.</param>
    /// <param name="optionalProduceButtonEvent"> Optional: Default is NULL - Event to use instead of default one. </param>
    /// <param name="optionalHeadlineText"> Optional: Default is empty string - Custom Headline text instead of default. </param>
    /// <param name="optionalDescriptionText"> Optional: Default is empty string - Custom Description text instead of default. </param>
    public void Initialize(List<ProductionManager.Item> missingItems, int missingMoney, int uniqueID, int premiumCost,
        PremiumProductionType type, EventDelegate optionalProduceButtonEvent = null, string optionalHeadlineText = "",
        string optionalDescriptionText = "")
    {
        this.uniqueID = uniqueID;
        this.type = type;
        this.premiumCost = premiumCost;

        labelDiamondAmount.text = premiumCost.ToString();
        produceButtonEvent = optionalProduceButtonEvent;

        // Each type maps to its own description key; a type value outside the enum throws
        // ArgumentOutOfRangeException before the popup opens.
        switch (type)
        {
            case PremiumProductionType.Items:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumProduce_desc");
                break;
            case PremiumProductionType.Upgrade:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumProduceUpgrade_desc");
                break;
            case PremiumProductionType.BoothSlotUpgrade:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumProduceBoothSlotUpgrade_desc");
                break;
            case PremiumProductionType.Extension:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumProduceExtension_desc");
                break;
            case PremiumProductionType.Obstacle:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumProduceObstacle_desc");
                break;
            case PremiumProductionType.SpecialEventBuildings:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumProduceRuin_desc");
                break;
            case PremiumProductionType.Train:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumTrain_desc");
                break;
            case PremiumProductionType.Time:
                labelDescription.text = TranslationManager.GetTranslation("popup_premiumTime_desc");
                break;
            default:
                throw new ArgumentOutOfRangeException("type", type, null);
        }

        // Custom texts replace the defaults only when they are non-empty, so passing "" keeps the
        // translated text.
        if (!string.IsNullOrEmpty(optionalDescriptionText))
        {
            labelDescription.text = optionalDescriptionText;
        }

        if (!string.IsNullOrEmpty(optionalHeadlineText))
        {
            labelHeadline.text = optionalHeadlineText;
        }
        else
        {
            labelHeadline.text = TranslationManager.GetTranslation("popup_premiumProduce_head");
        }


        // Missing items fill the first slots, then a single coin slot shows the missing money, and
        // the remaining slots are hidden. For example, 3 slots, 1 item and 200 money give an item,
        // "200" and a hidden slot. Items beyond the slot count are not shown.
        bool usedMoney = false;
        for (int i = 0; i < objectItems.Count; i++)
        {
            if (missingItems != null && i < missingItems.Count)
            {
                objectItems[i].SetActive(true);
                // The sprite and label lists are indexed in step with objectItems, so each needs
                // at least as many entries.
                spriteItems[i].spriteName = "Icon_" + missingItems[i].ID;
                labelItems[i].text = missingItems[i].Amount.ToString();
            }
            else if (missingMoney > 0 && !usedMoney)
            {
                objectItems[i].SetActive(true);
                spriteItems[i].spriteName = "upcoin";
                labelItems[i].text = missingMoney.ToString();
                usedMoney = true;
            }
            else
            {
                objectItems[i].SetActive(false);
            }
        }
        
        
        Open();
    }

    public void OnClickProduce()
    {
        // The diamond balance is read from Player.Coins and compared with the stored cost, whether
        // or not a custom event is set.
        if (premiumCost <= GameManager.Player.Coins)
        {
            if (produceButtonEvent != null)
            {
                produceButtonEvent.Execute();
                // The custom event runs once and is then cleared, so a later Initialize without
                // one falls back to the default request.
                produceButtonEvent = null;
            }
            else
            {
                // Any pending batched requests are sent before the premium request, so they go out
                // ahead of it.
                if (NetworkRequests.RequestBatchInProgress)
                {
                    NetworkRequests.SendBatchedRequests();
                }

                ProductionManager.ProduceWithPremiumRequest(this.uniqueID, type);
            }
        }
        else
        {
            GameManager.GetGUIElement(typeof (GUINotEnoughCurrency)).Open();
        }

        // Reached on both outcomes, so the popup also closes when the not-enough-currency popup
        // opens.
        Close();
    }

    /// <summary>
    /// Production Types.
    /// </summary>
    public enum PremiumProductionType
    {
        Items,
        Obstacle,
        Upgrade,
        Extension,
        SpecialEventBuildings,
        BoothSlotUpgrade,
        Train,
        Time
    }
}
