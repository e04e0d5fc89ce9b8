/*
 * Tells the player a queue is full. It shows at most once every six hours for each player ID,
 * tracked in PlayerPrefs. The header, text and button label come from keys built from the state
 * name. The action button opens the matching shop tab or the upgrade menu.
 */
using UnityEngine;

public class GUIFullQueue : GUIBase
{
    public enum GUIFullQueueState
    {
        FieldNew,
        BuildingUpgrade,
        BuildingNew,
        Animal,
    }

    [SerializeField]
    private UILabel spriteHeader;
    [SerializeField]
    private UILabel spriteText;
    [SerializeField]
    private UILabel spriteActionButton;

    private GUIFullQueueState state;

    public void Initialize(GUIFullQueueState state)
    {
        // The stored value is the unix time when the popup may show again; any call before then
        // returns without opening.
        if (PlayerPrefs.HasKey("fullQueuePopupTimer_" + GameManager.Player.ID) && PlayerPrefs.GetInt("fullQueuePopupTimer_" + GameManager.Player.ID) > TimeAddon.GetUnixTimeNow())
            return;

        // 6 × 3600 = 21600 seconds after now.
        PlayerPrefs.SetInt("fullQueuePopupTimer_" + GameManager.Player.ID, (int)TimeAddon.GetUnixTimeNow() + 6 * 3600);

        this.Open();
        this.state = state;      

        // The enum name becomes part of the key, so Animal gives "popup_queue_Animal",
        // "popup_queue_Animal_desc" and "popup_queue_Animal_btn".
        this.spriteHeader.text = TranslationManager.GetTranslation("popup_queue_" + state);
        this.spriteText.text = TranslationManager.GetTranslation("popup_queue_" + state + "_desc");
        this.spriteActionButton.text = TranslationManager.GetTranslation("popup_queue_" + state + "_btn");
    }

    public void OnClickButtonAction()
    {
        switch (this.state)
        {
            case GUIFullQueueState.Animal:
                // The shop is initialized before its tab is chosen.
                ShopManager.Initialize();
                ShopManager.ActualShopTab = ShopManager.ShopTab.Animals;
                break;
            case GUIFullQueueState.BuildingNew:
                ShopManager.Initialize();
                ShopManager.ActualShopTab = ShopManager.ShopTab.Buildings;
                break;
            case GUIFullQueueState.FieldNew:
                ShopManager.Initialize();
                ShopManager.ActualShopTab = ShopManager.ShopTab.Fields;
                break;
            case GUIFullQueueState.BuildingUpgrade:
                UpgradeManager.InitializeMenu();
                break;
            default:
                break;
        }

        this.Close();
    }
}
