using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// Shared by the status events that carry no data: initialized, success and user cancel.
    /// </summary>
    public delegate void PaymentCallback();

    /// <summary>
    /// Errors arrive only as a message string, with no code to branch on.
    /// </summary>
    public delegate void PaymentErrorCallback(string msg);

    /// <summary>
    /// Hands listeners the Unity IAP Product that was bought, with its definition and receipt.
    /// </summary>
    public delegate void PaymentPurchaseCallback(Product product);

    /// <summary>
    /// Interface for Payment Module
    /// </summary>
    /// <summary>
    /// Contract for the store module: purchases and restores go through Unity IAP, and results
    /// reach the game only through these events.
    /// </summary>
    public interface IPaymentModule : IModule
    {
        /// <summary>
        /// called on a error
        /// </summary>
        event PaymentErrorCallback OnError;

        /// <summary>
        /// called on a purchase
        /// </summary>
        event PaymentPurchaseCallback OnPurchase;

        /// <summary>
        /// called when payment is initialized
        /// </summary>
        event PaymentCallback OnPaymentInitialized;

        /// <summary>
        /// called when purchase was successfully finished
        /// </summary>
        event PaymentCallback OnPaymentSuccessfully;

        /// <summary>
        /// called when purchase was cancled by user
        /// </summary>
        event PaymentCallback OnUserCancled;

        /// <summary>
        /// returns true if payment is initialized
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Initialize PaymentModule with null
        /// Use SetPaymentItems
        /// </summary>
        void Initialize();

        /// <summary>
        /// sets the payment items
        /// </summary>
        void SetPaymentItems(List<PaymentItem> items);

        /// <summary>
        /// returns list of available payment items.
        /// </summary>
        List<PaymentItem> GetPaymentItems();

        /// <summary>
        /// Gets unity product.
        /// </summary>
        Product GetProduct(string packageId);

        /// <summary>
        /// gets the price per coin
        /// </summary>
        float GetPricePerCoin();

        /// <summary>
        /// The price comes back as a decimal so fractional amounts per unit keep their precision.
        /// </summary>
        decimal GetPricePerIngameUnit(PaymentItem refItem);
        decimal GetPricePer100IngameUnit(PaymentItem refItem);

        /// <summary>
        /// Initialize Purchase window
        /// </summary>
        /// <param name="packageId">Identifier for product / diamond package.</param>
        /// <summary>
        /// The packageId should match an identifier given in SetPaymentItems.
        /// </summary>
        void Purchase(string packageId);

        /// <summary>
        /// Restores previous purchases.
        /// Market needs to remember them.
        /// </summary>
        void RestorePurchases();

        /// <summary>
        /// Sets the player id.
        /// </summary>
        void SetPlayerId(int playerId);
        void SetPlayerId(ulong playerId);

        /// <summary>
        /// sets the url for payment prepurchase
        /// </summary>
        void SetPaymentUrl(string url);

        void SetPaymentType(bool isDevPayment);

        /// <summary>
        /// sets the game id
        /// </summary>
        void SetGameId(int id);

        /// <summary>
        /// Sets the server id
        /// </summary>
        void SetServerId(int id);

        /// <summary>
        /// Gets the localized currency
        /// </summary>
        string GetLocalizedCurrencySymbol();
    }
}
