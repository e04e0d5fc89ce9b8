using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    public delegate void PaymentCallback();
    public delegate void PaymentErrorCallback(string msg);
    public delegate void PaymentPurchaseCallback(Product product);

    /// <summary>
    /// Contract for the store module: purchases and restores go through Unity IAP, and results
    /// reach the game only through these events.
    /// </summary>
    public interface IPaymentModule : IModule
    {
        event PaymentErrorCallback OnError;
        event PaymentPurchaseCallback OnPurchase;
        event PaymentCallback OnPaymentInitialized;
        event PaymentCallback OnPaymentSuccessfully;
        event PaymentCallback OnUserCancled;

        bool IsInitialized { get; }

        void Initialize();

        void SetPaymentItems(List<PaymentItem> items);
        List<PaymentItem> GetPaymentItems();

        Product GetProduct(string packageId);
        float GetPricePerCoin();

        /// <summary>
        /// The price comes back as a decimal so fractional amounts per unit keep their precision.
        /// </summary>
        decimal GetPricePerIngameUnit(PaymentItem refItem);
        decimal GetPricePer100IngameUnit(PaymentItem refItem);

        /// <summary>
        /// The packageId should match an identifier given in SetPaymentItems.
        /// </summary>
        void Purchase(string packageId);
        void RestorePurchases();

        void SetPlayerId(int playerId);
        void SetPaymentType(bool isDevPayment);
        void SetGameId(int id);
        void SetServerId(int id);

        string GetLocalizedCurrencySymbol();
    }
}
