/*
 * Holds two popups. GUITeaserDolphinShow switches between a teaser group and an alert group for
 * the dolphin show, and neither opens while a friend's farm is being visited; its go-to button
 * closes the popup and centres the camera on the dolphin show building. GUITeaserPopup shows one
 * of four teasers, each with its own character sprite, headline and description. Of these, only
 * Booth keeps the OK button, and pressing OK for a Booth teaser opens the shop on the building ID
 * it remembered.
 */
using System;
using UnityEngine;

public class GUITeaserDolphinShow : GUIBase
{
    [SerializeField]
    Transform _grpAlert;
    [SerializeField]
    Transform _grpTeaser;

    [SerializeField]
    UILabel _lblVisitorCount;

    /// <summary>
    /// Returns without opening while a friend's farm is being visited (ActualVisitedFriendID has a
    /// value). Otherwise it shows the teaser group with the minimum number of visitors needed to
    /// start the show.
    /// </summary>
    public void InitializeTeaser()
    {
        if (GameManager.ActualVisitedFriendID.HasValue)
        {
            return;
        }

        _grpTeaser.gameObject.SetActive(true);
        _grpAlert.gameObject.SetActive(false);

        _lblVisitorCount.text = DolphinShowManager.MinimumVisitorForStart.ToString();

        Open();
    }

    /// <summary>
    /// Same guard as the teaser; this shows only the alert group.
    /// </summary>
    public void InitializeAlert()
    {
        if (GameManager.ActualVisitedFriendID.HasValue)
        {
            return;
        }

        _grpTeaser.gameObject.SetActive(false);
        _grpAlert.gameObject.SetActive(true);

        Open();
    }

    public void OnClickGoTo()
    {
        Close();
        // The building's world x and z become the 2D point for the camera, because the ground lies
        // in the x–z plane.
        CameraController.CenterOnPoint(new Vector2(BuildingDolphinShow.Instance.transform.position.x, BuildingDolphinShow.Instance.transform.position.z) , 1.0f, 7.0f);
    }
}

public class GUITeaserPopup : GUIBase
{
    public enum TeaserType
    {
        Booth,
        Trader,
        WholesaleCustomer,
        DolphinShow
    }
    [SerializeField]
    GameObject spriteDolphinShowGuy;

    [SerializeField]
    GameObject spriteTraderGuy;

    [SerializeField]
    GameObject spriteBoothGuy;

    [SerializeField]
    GameObject spriteWholesaleCustomer;

    [SerializeField]
    GameObject buttonOK;

    [SerializeField]
    UILabel labelHeadline;

    [SerializeField]
    UILabel labelDescription;

    [SerializeField]
    UILabel labelOK;

    /// <summary>
    /// Both values are set by Initialize for OnClickOK to use; the building ID is -1 when the
    /// caller gives none.
    /// </summary>
    TeaserType currentTeaser;
    int teaserBuildingID;

    /// <summary>
    /// Closes this popup and GameManager's open window. Only a Booth teaser then does more: it
    /// opens the shop on the entry for the stored building ID, and skips that if no entry matches.
    /// </summary>
    public void OnClickOK ()
    {
        Close();
        GameManager.CloseOpenWindow();

        switch (currentTeaser)
        {
            case TeaserType.Booth:

                ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(obj => obj.BuildingID == teaserBuildingID);
                if (shopEntry != null)
                {
                    ShopManager.Initialize(shopEntry);
                }
                break;
        }
    }

    /// <summary>
    /// Opens the popup and restores the OK button and its default label, then hides every character
    /// sprite. The switch below shows exactly one sprite and hides OK again for every type but
    /// Booth.
    /// </summary>
    public void Initialize (TeaserType teaserType, int buildingID = -1)
    {
        Open ();
        this.currentTeaser = teaserType;
        this.teaserBuildingID = buildingID;
        this.labelOK.text = TranslationManager.GetTranslation("btn_okay");
        this.buttonOK.SetActive(true);

        //Disable all teaser graphics
        spriteDolphinShowGuy.SetActive (false);
        spriteBoothGuy.SetActive (false);
        spriteTraderGuy.SetActive (false);
        spriteWholesaleCustomer.SetActive(false);

        switch (teaserType)
        {
            case TeaserType.DolphinShow:
                spriteDolphinShowGuy.SetActive(true);
                labelHeadline.text = TranslationManager.GetTranslation("teaserPopup_dolphinshow_headline");
                labelDescription.text = TranslationManager.GetTranslation("teaserPopup_dolphinshow_desc");
                buttonOK.SetActive(false);
                break;
            case TeaserType.Trader:
                spriteTraderGuy.SetActive (true);
                labelHeadline.text = TranslationManager.GetTranslation("teaserPopup_trader_headline");
                // The placeholder gets the player level at which the trader trailer becomes
                // usable.
                labelDescription.text = TranslationManager.GetTranslation("teaserPopup_trader_desc").Replace("%%VARIABLE%%", TradingManager.LevelTraderTrailerUsable.ToString());
                buttonOK.SetActive(false);
                break;

            case TeaserType.Booth:
                spriteBoothGuy.SetActive (true);
                // Scans every shop entry, so if several match the building ID the last one decides
                // the text. If none match, the headline and description keep whatever they showed
                // before.
                if (ShopManager.ShopEntries != null)
                {
                    foreach (ShopManager.ShopEntry entry in ShopManager.ShopEntries)
                    {
                        if (entry != null && entry.BuildingID == buildingID)
                        {
                            labelHeadline.text = TranslationManager.GetTranslation(entry.Name);
                            // Players at or above the required level get the "level reached" text;
                            // lower players see the required level in the description.
                            if (GameManager.Player.Level >= entry.RequiredLevel)
                            {
                                labelDescription.text = TranslationManager.GetTranslation("teaserPopup_booth_level_reached_desc");
                            }
                            else
                            {
                                labelDescription.text = TranslationManager.GetTranslation("teaserPopup_booth_desc").Replace("%%VARIABLE%%", entry.RequiredLevel.ToString());
                            }
                        }
                    }
                }
                labelOK.text = TranslationManager.GetTranslation("btn_goto_shop");
                break;
            case TeaserType.WholesaleCustomer:
                spriteWholesaleCustomer.SetActive(true);
                labelHeadline.text = TranslationManager.GetTranslation("teaserPopup_wholesaler_head");
                // This translation uses "{0}" as its placeholder instead of "%%VARIABLE%%".
                labelDescription.text = TranslationManager.GetTranslation("teaserPopup_wholesaler_desc").Replace("{0}", WholesaleCustomerManager.UnlockLevel.ToString());
                buttonOK.SetActive(false);
                break;
            default:
                // Values outside the four enum members throw.
                throw new ArgumentOutOfRangeException("teaserType", teaserType, null);
        }
    }
}
