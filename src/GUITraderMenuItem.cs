/*
 * One tile in the trader's item grid. It shows the icon, translated name, price and how many units
 * are in the cart. UpdateCount greys the tile out for items above the player's level and disables
 * it once AmountMax is reached. Clicks are passed to GUITraderMenu.AddToCart.
 */
using UnityEngine;

public class GUITraderMenuItem : MonoBehaviour
{
    public UISprite Icon;
    public UISprite IconBackground;
    public UISprite PriceBackground;
    public UISprite LockIcon;
    public UISprite IconCoin;
    public UISprite IconPremium;
    public UILabel LabelName;
    public UILabel LabelPrice;
    public UILabel LabelCount;

    public ProductionManager.Item data;
    public TradingManager.TraderConfigItem configData;

    public void Initialize(ProductionManager.Item item, TradingManager.TraderConfigItem config)
    {
        data = item;
        configData = config;

        // Colours and the lock icon are reset here so that UpdateCount's level check alone decides
        // whether the tile is greyed out.
        IconBackground.color = Color.white;
        Icon.color = Color.white;
        PriceBackground.color = Color.white;
        Icon.spriteName = "Icon_" + data.ID;
        LabelName.text = TranslationManager.GetTranslation(data.Name);
        // Items with a coin price show it with the premium icon; all others show the money price
        // with the coin icon.
        LabelPrice.text = config.Coins > 0 ? config.Coins.ToString() : config.Money.ToString();
        IconCoin.gameObject.SetActive(config.Coins > 0 ? false : true);
        IconPremium.gameObject.SetActive(config.Coins > 0 ? true : false);
        LockIcon.gameObject.SetActive(false);

        UpdateCount(data.Amount);
    }

    /// <summary>
    /// For a level-locked item it greys the tile, shows the required level and returns before
    /// storing the count.
    /// </summary>
    public void UpdateCount(int count)
    {
        if (data.Level > GameManager.Player.Level)
        {
            LockIcon.gameObject.SetActive(true);
            IconCoin.gameObject.SetActive(false);
            IconPremium.gameObject.SetActive(false);
            LabelCount.gameObject.SetActive(false);
            IconBackground.color = new Color32(100, 100, 100, 255);
            Icon.color = new Color32(100, 100, 100, 255);
            PriceBackground.color = new Color32(100, 100, 100, 255);
            gameObject.GetComponent<UIButton>().enabled = false;
            LabelPrice.text = TranslationManager.GetTranslation("shop_requiredLevel") + " " + data.Level;
            return;
        }

        data.Amount = count;

        if (count > 0)
        {
            LabelCount.gameObject.SetActive(true);
            LabelCount.text = count.ToString();
        }
        else
        {
            LabelCount.gameObject.SetActive(false);
        }

        // At or above AmountMax the tile is dimmed and its button disabled. For example, with
        // AmountMax 3, a count of 3 disables it.
        if (count >= configData.AmountMax)
        {
            gameObject.GetComponent<UIWidget>().alpha = 0.5f;
            gameObject.GetComponent<UIButton>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<UIWidget>().alpha = 1f;
            gameObject.GetComponent<UIButton>().enabled = true;
        }
    }

    /// <summary>
    /// Guards against going past AmountMax, then shows whatever amount the menu left in data.
    /// </summary>
    public void AddToCart()
    {
        if (data.Amount < configData.AmountMax)
        {
            ((GUITraderMenu)GameManager.GetGUIElement(typeof(GUITraderMenu))).AddToCart(data, configData);
        }

        UpdateCount(data.Amount);
    }
}
