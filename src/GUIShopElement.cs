/*
 * Fills one shop row from a ShopManager.ShopEntry by picking one of four states in priority order:
 * level-locked, count maxed out, required building missing, or buyable. Each branch sets the
 * visibility of labels, sprites, buttons and premium overlays for its state. The discount badge is
 * then applied in every state. The two click handlers pass the stored entry back to ShopManager,
 * and SetAtlas swaps the atlas of the main icon only.
 */
using System;

using UnityEngine;

public class GUIShopElement : MonoBehaviour
{
  [SerializeField]
  private UILabel labelName;
  [SerializeField]
  private UILabel labelCount;
  [SerializeField]
  private UILabel labelPriceNormal;
  [SerializeField]
  private UILabel labelPriceLocked;
  [SerializeField]
  private UILabel labelPriceLocked2;
  [SerializeField]
  private UISprite spriteLock;
  [SerializeField]
  private UISprite spriteIcon;
  [SerializeField]
  private UISprite spriteIconBackground;
  [SerializeField]
  private UISprite spriteDiamond;
  [SerializeField]
  private UISprite spriteMoney;
  [SerializeField]
  private UIButton buttonBuy;
  [SerializeField]
  private UIButton buttonLevelMissing;
  [SerializeField]
  private UILabel labelNextLevelMissing;
  [SerializeField]
  private UILabel labelDiscount;
  [SerializeField]
  private UISprite spriteDiscountBackground;
  [SerializeField]
  private Color colorBackgroundInvalid;
  public GameObject BadgeNewItem;
  [SerializeField]
  private UISprite premiumOverlayBackground;
  [SerializeField]
  private UISprite premiumOverlayForeground;

  public ShopManager.ShopEntry Data { get; private set; }

  public UIButton ButtonBuy
  {
    get
    {
      return this.buttonBuy;
    }
  }

  public void Initialize(ShopManager.ShopEntry shopEntry)
  {
    // A null entry leaves the row and Data untouched.
    if (shopEntry == null)
      return;
    this.Data = shopEntry;
    this.labelName.text = TranslationManager.GetTranslation(this.Data.Name);
    this.spriteIcon.spriteName = "Icon_" + this.Data.ID;
    // Price labels, the new-item badge and the premium overlays start hidden. Each branch below
    // turns on only what its state shows.
    this.labelPriceNormal.gameObject.SetActive(false);
    this.labelPriceLocked.gameObject.SetActive(false);
    this.labelPriceLocked2.gameObject.SetActive(false);
    this.BadgeNewItem.SetActive(false);
    premiumOverlayBackground.enabled = false;
    premiumOverlayForeground.enabled = false;
    // The level lock needs both a level below RequiredLevel and a CurrentCount of zero or less. An
    // owned item (count 1) or an entry with no count falls through to the later checks even below
    // the required level.
    if (GameManager.Player.Level < shopEntry.RequiredLevel && Data.CurrentCount.HasValue && Data.CurrentCount.Value <= 0)
    {
      this.labelCount.gameObject.SetActive(false);
      this.labelPriceLocked2.gameObject.SetActive(true);
      this.labelPriceLocked2.text = TranslationManager.GetTranslation("shop_requiredLevel") + this.Data.RequiredLevel;
      this.spriteLock.gameObject.SetActive(true);
      // Both icon sprites are tinted with colorBackgroundInvalid to mark the locked row.
      this.spriteIcon.color = this.colorBackgroundInvalid;
      this.spriteIconBackground.color = this.colorBackgroundInvalid;
      this.spriteDiamond.gameObject.SetActive(false);
      this.spriteMoney.gameObject.SetActive(false);
      this.buttonBuy.gameObject.SetActive(false);
      this.buttonLevelMissing.gameObject.SetActive(true);
      // The level-missing button is shown but disabled.
      this.buttonLevelMissing.isEnabled = false;
      this.labelNextLevelMissing.gameObject.SetActive(false);
    }
    else if (this.Data.MaxCount.HasValue && this.Data.CurrentCount.HasValue && this.Data.CurrentCount.Value >= this.Data.MaxCount.Value)
    {
      // This branch is reached when both counts are set and CurrentCount has reached MaxCount, for
      // example 3 / 3.
      this.labelCount.gameObject.SetActive(true);
      this.labelCount.text = this.Data.CurrentCount + " / " + this.Data.MaxCount;
      this.labelPriceLocked.gameObject.SetActive(false);
      this.labelPriceLocked2.gameObject.SetActive(true);
      this.buttonLevelMissing.isEnabled = false;
      this.spriteDiamond.gameObject.SetActive(false);
      this.spriteMoney.gameObject.SetActive(false);
      this.spriteLock.gameObject.SetActive(false);
      this.spriteIcon.color = UnityEngine.Color.white;
      this.spriteIconBackground.color = UnityEngine.Color.white;
      // A ShopHighlight above zero shows the background overlay, but the foreground needs exactly
      // 1. So 2 shows the background alone.
      premiumOverlayBackground.enabled = Data.ShopHighlight > 0;
      premiumOverlayForeground.enabled = Data.ShopHighlight == 1;
      this.buttonBuy.gameObject.SetActive(false);
      this.buttonLevelMissing.gameObject.SetActive(true);
      this.labelNextLevelMissing.gameObject.SetActive(true);
      // When NextLevel is 0, the label shows the maximum text. The buttons, price labels, currency
      // sprites and overlays set above are hidden again.
      if (this.Data.NextLevel == 0)
      {
        this.labelNextLevelMissing.text = TranslationManager.GetTranslation("shop_maximum");
        this.buttonBuy.gameObject.SetActive(false);
        this.buttonLevelMissing.gameObject.SetActive(false);
        this.labelPriceNormal.gameObject.SetActive(false);
        this.labelPriceLocked.gameObject.SetActive(false);
        this.labelPriceLocked2.gameObject.SetActive(false);
        this.spriteDiamond.gameObject.SetActive(false);
        this.spriteMoney.gameObject.SetActive(false);
        premiumOverlayBackground.enabled = false;
        premiumOverlayForeground.enabled = false;
      }
      else
      {
        // Otherwise both labels read the required-level text followed by NextLevel.
        this.labelNextLevelMissing.text = TranslationManager.GetTranslation("shop_requiredLevel") + this.Data.NextLevel;
        this.labelPriceLocked2.text = TranslationManager.GetTranslation("shop_requiredLevel") + this.Data.NextLevel;
      }
    }
    else if (this.Data.RequiredBuilding > 0 && !BuildingManager.Buildings.Exists(obj => obj.Data.Type == this.Data.RequiredBuilding))
    {
      // This branch is reached when RequiredBuilding is positive and no building in
      // BuildingManager.Buildings has that Type.
      this.labelCount.gameObject.SetActive(true);
      this.labelCount.text = this.Data.CurrentCount + " / " + this.Data.MaxCount;
      this.labelPriceLocked.gameObject.SetActive(false);
      this.labelPriceLocked2.gameObject.SetActive(true);
      this.labelPriceLocked2.text = TranslationManager.GetTranslation("shop_requiredLevel") + this.Data.RequiredLevel;
      this.buttonLevelMissing.isEnabled = false;
      this.spriteDiamond.gameObject.SetActive(false);
      this.spriteMoney.gameObject.SetActive(false);
      this.spriteLock.gameObject.SetActive(false);
      this.spriteIcon.color = UnityEngine.Color.white;
      this.spriteIconBackground.color = UnityEngine.Color.white;
      premiumOverlayBackground.enabled = Data.ShopHighlight > 0;
      premiumOverlayForeground.enabled = Data.ShopHighlight == 1;
      this.buttonBuy.gameObject.SetActive(false);
      this.buttonLevelMissing.gameObject.SetActive(true);
      this.labelNextLevelMissing.gameObject.SetActive(true);
      if (ShopManager.ShopEntries != null)
      {
        // The message names the shop entry whose BuildingID equals the required building. If
        // ShopEntries is null or nothing matches, labelNextLevelMissing keeps its previous text.
        ShopManager.ShopEntry shopEntry1 = ShopManager.ShopEntries.Find(obj => obj.BuildingID == this.Data.RequiredBuilding);
        if (shopEntry1 != null)
        {
          this.labelNextLevelMissing.text = TranslationManager.GetTranslation(shopEntry1.Name) + " " + TranslationManager.GetTranslation("shop_buildingRequired");
        }
      }
    }
    else
    {
      // The count label shows only when both counts exist.
      if (this.Data.MaxCount.HasValue && this.Data.CurrentCount.HasValue)
      {
        this.labelCount.gameObject.SetActive(true);
        this.labelCount.text = this.Data.CurrentCount.Value + " / " + this.Data.MaxCount.Value;
      }
      else
        this.labelCount.gameObject.SetActive(false);
      this.labelPriceNormal.gameObject.SetActive(true);
      // An entry purchasable with money shows CostMoney and the money sprite. Any other entry
      // shows CostCoins with the diamond sprite.
      this.labelPriceNormal.text = this.Data.PurchaseableWithMoney ? this.Data.CostMoney.ToString() : this.Data.CostCoins.ToString();
      this.spriteLock.gameObject.SetActive(false);
      this.spriteIcon.color = UnityEngine.Color.white;
      this.spriteIconBackground.color = UnityEngine.Color.white;
      this.spriteDiamond.gameObject.SetActive(!this.Data.PurchaseableWithMoney);
      premiumOverlayBackground.enabled = Data.ShopHighlight > 0;
      premiumOverlayForeground.enabled = Data.ShopHighlight == 1;
      this.spriteMoney.gameObject.SetActive(this.Data.PurchaseableWithMoney);
      this.buttonBuy.gameObject.SetActive(true);
      this.buttonLevelMissing.gameObject.SetActive(false);
      this.labelNextLevelMissing.gameObject.SetActive(false);
    }
    // A discount of 0 hides the background, but the label text and sprite name below are still
    // set. With no discount at all, the method ends here.
    this.spriteDiscountBackground.gameObject.SetActive(shopEntry.Discount.HasValue && shopEntry.Discount.Value > 0);
    if (!shopEntry.Discount.HasValue)
      return;
    this.labelDiscount.text = shopEntry.Discount.Value.ToString() + "%";
    // Discounts above 35 use font size 26 and the rest use 18. For example, 40 gives 26 and 35
    // gives 18.
    this.labelDiscount.fontSize = shopEntry.Discount.Value > 35 ? 26 : 18;
    // Tiers are: below 10 gives rabatt_1, 10 to 24 gives rabatt_2, 25 to 49 gives rabatt_3, and 50
    // or more gives rabatt_4. For example, a 30 percent discount picks rabatt_3.
    if (shopEntry.Discount.Value < 10)
      this.spriteDiscountBackground.spriteName = "rabatt_" + 1;
    else if (shopEntry.Discount.Value < 25)
      this.spriteDiscountBackground.spriteName = "rabatt_" + 2;
    else if (shopEntry.Discount.Value < 50)
      this.spriteDiscountBackground.spriteName = "rabatt_" + 3;
    else
      this.spriteDiscountBackground.spriteName = "rabatt_" + 4;
  }

  public void OnClickBuy()
  {
    ShopManager.ShowInfo(this.Data);
  }

  public void OnClickNotEnoughLevel()
  {
    ShopManager.ShowNotEnoughLevelPopup(this.Data);
  }

  public void SetAtlas(UIAtlas uiAtlas)
  {
    // Only the main icon changes atlas. The icon background keeps its own.
    this.spriteIcon.atlas = uiAtlas;
  }
}
