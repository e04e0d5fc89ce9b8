/*
 * Builds and serves the premium-to-money conversion shop: server config fills a package list,
 * store products become regular and special money offers, and purchase or conversion requests go
 * to the payment module or NetworkRequests. All state is static, while the single scene instance,
 * set in Awake, supplies the sound clip and the OpenWindow handler, so Awake must run before any
 * request method. Both request paths first make sure the payment module is initialized and then
 * open the money shop with the loaded packages. SetupOffers reads localized store prices, so it
 * needs the payment module's products.
 */
using System.Collections.Generic;
using Alvario.Modules.Payment;
using UnityEngine;

public class CoinConvertManager : MonoBehaviour
{
    private static CoinConvertManager instance;

    public static ShopManager.ShopEntry ShopEntryToReopen;

    public static List<SpecialOffer> SpecialMoneyOffers { get; private set; }

    /// <summary>
    /// In-game money per premium coin, set from the server by InitializeCallback.
    /// </summary>
    public static int ExchangeRate { get; set; }

    public static List<MoneyOffer> CurrentMoneyPayments { get; private set; }

    private static List<CoinPackage> _packages;

    private static int _specailOfferBought;

    /// <summary>
    /// Count of special offers bought. It only grows, so assigning a smaller value is ignored, and
    /// OpenSpecialOffer uses it as the index of the next offer to show.
    /// </summary>
    public static int SpecailOfferBought
    {
        get
        {
            return _specailOfferBought;
        }
        set
        {
            if (value > _specailOfferBought)
                _specailOfferBought = value;
        }
    }

    [SerializeField]
    private AudioClip soundConvert;

    /// <summary>
    /// Replaces the whole package list on every call. Each entry needs all six integer keys, since
    /// each nullable result is read through Value.
    /// </summary>
    public static void LoadPackageConfig(JsonWorkaround.JsonArray data)
    {
        _packages = new List<CoinPackage>();

        foreach(JsonWorkaround.JsonObject packageData in data)
        {
            CoinPackage package = new CoinPackage()
            {
                Coins = packageData.GetInt("coins").Value,
                Money = packageData.GetInt("money").Value,
                Id = packageData.GetInt("id").Value,
                Special = packageData.GetInt("special").Value,
                BonusAmount = packageData.GetInt("bonus_amount").Value,
                BonusPercent = packageData.GetInt("bonus_percent").Value
            };
            _packages.Add(package);
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public static void InitializeRequest()
    {
        InitializeRequest(null);
    }

    public static void InitializeRequest(ShopManager.ShopEntry shopEntryToReopen)
    {
        ShopEntryToReopen = shopEntryToReopen;

        GameManager.CloseOpenWindow();
        GameManager.GetGUIElement(typeof(GUIShopInfo)).Close();

        // Removing each handler before adding it keeps a single subscription however often this
        // runs, so the window opens once when initialization finishes.
        if (!GameManager.Payment.IsInitialized)
        {
            GameManager.Payment.OnPaymentInitialized -= instance.OpenWindow;
            GameManager.Payment.OnPaymentInitialized += instance.OpenWindow;
            GameManager.Payment.OnError -= GameManager.instance.PaymentModuleOnError;
            GameManager.Payment.OnError += GameManager.instance.PaymentModuleOnError;

            GameManager.Payment.Initialize();
        }
        else
        {
            instance.OpenWindow();
        }
    }

    public static void InitializeCallback(int premium, int money)
    {
        // Money per premium unit, rounded: premium 2 and money 500 give (1/2)*500 = 250.
        ExchangeRate = Mathf.RoundToInt((1f / premium) * money);

        GameManager.CloseOpenWindow();

        if (!GameManager.Payment.IsInitialized)
        {
            GameManager.Payment.OnPaymentInitialized -= instance.OpenWindow;
            GameManager.Payment.OnPaymentInitialized += instance.OpenWindow;
            GameManager.Payment.OnError -= GameManager.instance.PaymentModuleOnError;
            GameManager.Payment.OnError += GameManager.instance.PaymentModuleOnError;

            GameManager.Payment.Initialize();
        }
        else
        {
            instance.OpenWindow();
        }
    }

    private void OpenWindow()
    {
        // Passes the config packages, which stay null until LoadPackageConfig has run.
        GameManager.GetGUIElement<GUIMoneyShop>().Initialize(_packages);
        GameManager.GetGUIElement(typeof(GUIShopInfo)).Close();
    }

    public static void BuyPackage(int packageId)
    {
        NetworkRequests.ConvertPremiumPackageToMoney(packageId);
    }

    public static void ConvertPremiumRequest(int premium)
    {
        // Only sends the conversion when the player owns enough premium coins; otherwise the
        // not-enough-currency window opens and nothing is sent.
        if (GameManager.Player.Coins >= premium)
            NetworkRequests.ConvertPremiumToMoney(premium);
        else
            GameManager.GetGUIElement(typeof(GUINotEnoughCurrency)).Open();
    }

    public static void ConvertPremiumCallback()
    {
        AudioManager.PlaySound(instance.soundConvert, 1f, false);
        GameManager.GetGUIElement(typeof(GUICoinConvertMenu)).Close();
    }

    public static void BuyMoneyPackage(string id)
    {
        PlayerPrefs.SetString("lastPaymentWasOfferPack", "no");
        GameManager.Payment.Purchase(id);
    }

    public static void BuySpecialOffer(SpecialOffer offer)
    {
        PlayerPrefs.SetString("lastPaymentWasOfferPack", "no");
        GameManager.Payment.Purchase(offer.Id);
        // Raises the bought count right after starting the purchase, before any result, so the
        // next OpenSpecialOffer call moves on to the following offer.
        SpecailOfferBought++;
        GameManager.CloseOpenWindow();
    }

    public static void OpenSpecialOffer()
    {
        // Shows the first special offer whose index is not below the bought count. With one offer
        // bought, index 1 is shown if present. When none fits, the regular shop opens for the
        // current shop entry.
        if (_specailOfferBought < 1 && SpecialMoneyOffers != null && SpecialMoneyOffers.Count > 0 && SpecialMoneyOffers[0] != null)
        {
            GameManager.GetGUIElement<GUISpecailCircusOffer>().Initialize(SpecialMoneyOffers[0]);
        }
        else if(_specailOfferBought < 2 && SpecialMoneyOffers != null && SpecialMoneyOffers.Count > 1 && SpecialMoneyOffers[1] != null)
        {
            GameManager.GetGUIElement<GUISpecailCircusOffer>().Initialize(SpecialMoneyOffers[1]);
        }
        else if (_specailOfferBought < 3 && SpecialMoneyOffers != null && SpecialMoneyOffers.Count > 2 && SpecialMoneyOffers[2] != null)
        {
            GameManager.GetGUIElement<GUISpecailCircusOffer>().Initialize(SpecialMoneyOffers[2]);
        }
        else if(ShopManager.ActualShopEntry != null)
        {
            InitializeRequest(ShopManager.ActualShopEntry);
        }
    }

    public static void SetupOffers()
    {
        // Unsubscribes itself so it runs once per registration, and both lists are rebuilt from
        // scratch.
        GameManager.Payment.OnPaymentInitialized -= SetupOffers;

        List<PaymentItem> tempPaymentItems = GameManager.Payment.GetPaymentItems();

        CurrentMoneyPayments = new List<MoneyOffer>();
        SpecialMoneyOffers = new List<SpecialOffer>();

        foreach (PaymentItem p in tempPaymentItems)
        {
            UnityEngine.Purchasing.Product product = GameManager.Payment.GetProduct(p.PackageId);
            // Skips items without a store product and items whose package id lacks the required
            // substring.
            if ((product == null) || !p.PackageId.Contains("ircusm")) continue;

            // Reference amount is the rounded-up price times 3000. A 4.99 price gives 5 * 3000 =
            // 15000, and an 18000 package then gets bonus 3000 and a discount of 20 percent before
            // rounding to a step of 5.
            int tempDollarAmount = (int)System.Math.Ceiling(product.metadata.localizedPrice);
            int tempDollarPerThousand = tempDollarAmount * 3000;

            if (p.PackageId.Contains("special"))
            {
                // Special offers show an original price of money divided by 3000 with two decimals
                // plus the currency symbol, so 15000 becomes 5.00. They are kept out of the
                // regular list.
                SpecialOffer tempSpecial = new SpecialOffer()
                {
                    Price = product.metadata.localizedPriceString,
                    Id = p.PackageId,
                    Money = p.IngameCurrency,
                    Name = product.metadata.localizedTitle,
                    OriginalPrice = System.Math.Round((decimal)p.IngameCurrency / new decimal(30000, 0, 0, false, 1), 2).ToString("##.00") + CurrencyList.GetSymbol(product.metadata.isoCurrencyCode),
                    Discount = ((((float)p.IngameCurrency / (float)tempDollarPerThousand) - 1f) * 100f).RoundToNextNumberStep(5)
                };

                SpecialMoneyOffers.Add(tempSpecial);
                continue;
            }

            MoneyOffer tempOffer = new MoneyOffer()
            {
                Price = product.metadata.localizedPriceString,
                Id = p.PackageId,
                Money = p.IngameCurrency,
                Name = product.metadata.localizedTitle,
                BonusAmount = p.IngameCurrency - tempDollarPerThousand,
                Discount = ((((float)p.IngameCurrency / (float)tempDollarPerThousand) - 1f) * 100f).RoundToNextNumberStep(5)
            };
            CurrentMoneyPayments.Add(tempOffer);
        }

        // Marks the regular offer with the largest bonus as special. Ties go to the later offer,
        // and offers with a negative bonus are never picked, so none is marked when every bonus is
        // negative.
        MoneyOffer offerMoeny = null;
        int tempBonus = 0;
        foreach(MoneyOffer mo in CurrentMoneyPayments)
        {
            if (mo.BonusAmount < tempBonus)
                continue;
            tempBonus = mo.BonusAmount;
            offerMoeny = mo;
        }

        if (offerMoeny != null)
            offerMoeny.Special = 1;
    }

    /// <summary>
    /// Store-backed money package. Special is 1 only on the best-bonus offer chosen by SetupOffers.
    /// </summary>
    public class MoneyOffer
    {
        public string Id;
        public int Money;
        public string Name;
        public string Price;
        public int BonusAmount;
        public int Special;
        public int Discount;
    }

    public class SpecialOffer : MoneyOffer
    {
        public int Discount;
        public string OriginalPrice;
    }

    public struct CoinPackage
    {
        public int Id;
        public int Special;
        public int Money;
        public int Coins;
        public int BonusAmount;
        public int BonusPercent;
    }
}
