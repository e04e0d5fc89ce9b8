using Alvario.Crypto;
using Alvario.Modules.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Alvario.Modules.Payment
{
    /// <summary>
    /// Unity IAP listener that builds the store catalog from PaymentItems, sends each purchase to
    /// the payment server for validation in a coroutine, and reports results only through its
    /// events. Coroutines need it to live on an active GameObject.
    /// </summary>
    public class PaymentModule : MonoBehaviour, IStoreListener, IPaymentModule, IModule
    {
        /// <summary>
        /// The store reports purchases to the module that set it up (its listener), so the
        /// controller is kept by that module: a new module starts without a store.
        /// </summary>
        protected IStoreController MyStoreController;

        protected IExtensionProvider MyStoreExtensionProvider;

        /// <summary>
        /// Store for the added IAPs which are needed for the server side validation
        /// </summary>
        internal List<PaymentItem> PaymentItems;

        protected IEnumerator CheckInitializedCoroutine;

        /// <summary>
        /// Used to send the player to Alvario server for validation
        /// </summary>
        protected IEnumerator CurrentPaymentCoroutine;

        protected int GameId;

        /// <summary>
        /// Flag if the payment should be for development or not
        /// </summary>
        protected bool IsDevPayment;

        protected int PlayerId;

        protected int ServerId = 1;

        protected string PaymentUrl;


        public PaymentModule() { }

        #region Module Interface Implementation

        public void OnRegister()
        {
        }

        public void OnGameInitialized()
        {
        }

        /// <summary>
        /// Run cleanup when game switches from IAB enabled game to something else.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #endregion

        /// <inheritdoc />
        public event PaymentCallback OnPaymentSuccessfully;

        /// <inheritdoc />
        public event PaymentCallback OnUserCancled;

        /// <inheritdoc />
        public virtual bool IsInitialized => MyStoreController != null && MyStoreExtensionProvider != null;

        /// <inheritdoc />
        public virtual void Initialize()
        {
            Debug.Log("Payment initializing..");
            // Stopping the earlier watchdog first means two timers cannot both report a timeout
            // for the same module.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            // Once initialized, this only raises OnPaymentInitialized again. The catalog is not
            // rebuilt, so items set later with SetPaymentItems never reach the store.
            if (IsInitialized)
            {
                OnPaymentInitialized?.Invoke();
                return;
            }

            // A null or empty list reports an error and never calls the store.
            if (PaymentItems == null || PaymentItems.Count <= 0)
            {
                Debug.LogWarning("No payment config!");
                OnError?.Invoke("No payment config!");
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (PaymentItem item in PaymentItems)
            {
                // Entries without a PackageId are left out of the store catalog but stay in
                // PaymentItems.
                if (string.IsNullOrEmpty(item.PackageId)) continue;
                builder.AddProduct(item.PackageId, item.Type);
            }

            // The watchdog starts before the store call, so OnInitialized and OnInitializeFailed
            // always find it set and can stop it.
            CheckInitializedCoroutine = CheckIfInitializingFailed();
            StartCoroutine(CheckInitializedCoroutine);

            try
            {
                Debug.Log("Payment initialization...trying...");
                UnityPurchasing.Initialize(this, builder);
            }
            catch (Exception e)
            {
                // The exception only reaches callers through OnError. Either way the watchdog
                // keeps running and reports AppNotKnown after its timeout.
                if (OnError != null)
                {
                    Debug.LogError("Payment initialization error: " + e.Message);
                    OnError("Payment initialization error: " + e.Message);
                }
            }
        }

        /// <inheritdoc />
        public virtual void SetPaymentItems(List<PaymentItem> items)
        {
            PaymentItems = items;
        }

        /// <inheritdoc />
        public virtual List<PaymentItem> GetPaymentItems()
        {
            // The list is returned even when the store is not ready; that case only logs a
            // warning.
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not yet initialized");
            }
            return PaymentItems;
        }

        /// <summary>
        /// Returns a specific product details
        /// </summary>
        public virtual Product GetProduct(string packageId)
        {
            // Requires IsInitialized, because MyStoreController stays null until OnInitialized. An
            // unknown id gives null.
            return MyStoreController.products.WithID(packageId);
        }

        /// <summary>
        /// Returns the price (in real currency) per coin/gold/ingame currency. This is only an estimation of course.
        /// </summary>
        public virtual float GetPricePerCoin()
        {
            Product p = GetFirstPaymentItem();
            if (p == null) return 0;

            // Example: a localizedPrice of 4.99 becomes 0.499; with a Value of 100 the result is
            // 49.9, rounded to 49.90.
            decimal localizedPriceInRealCurrency = p.metadata.localizedPrice / 10.0m;

            return (float) Math.Round(localizedPriceInRealCurrency * (decimal) PaymentItems[0].Value, 2);
        }
        
        /// <summary>
        /// Returns the price of the given payment item per ingame unit in the current real currency.
        /// </summary>
        public decimal GetPricePerIngameUnit(PaymentItem refItem)
        {
            var foundProd = GetProduct(refItem.PackageId);
		    if(foundProd == null)
		    {
                return 0;
		    }
		
		    // Example: 4.99 / 500 units = 0.00998. Zero IngameCurrency throws
		    // DivideByZeroException.
		    decimal priceInLocalCurrency = foundProd.metadata.localizedPrice / (decimal) refItem.IngameCurrency;
	        return priceInLocalCurrency;
        }

        /// <inheritdoc />
        public decimal GetPricePer100IngameUnit(PaymentItem refItem)
        {
            var foundProd = GetProduct(refItem.PackageId);
            if(foundProd == null)
            {
                return 0;
            }
            
            // Dividing by one hundredth of the units gives the price of 100 units. Example: 4.99 /
            // (500 * 0.01) = 0.998. Zero units throws DivideByZeroException.
            decimal priceInLocalCurrency = foundProd.metadata.localizedPrice / ((decimal) refItem.IngameCurrency * 0.01m);
            return priceInLocalCurrency;
        }

        /// <summary>
        /// Trigger the payment process for the given product
        /// </summary>
        public virtual void Purchase(string packageId)
        {
            try
            {
                // None of the failures below raises an event. The zero PlayerId exception is
                // caught by the handler at the end, so callers only get a log entry.
                if (!IsInitialized)
                {
                    Debug.LogError("Purchasing item '" + packageId + "' failed! Purchasing not yet initialized!");
                    return;
                }

				if(PlayerId == 0)
				{
					throw new InvalidOperationException("Player ID was not set! Check the module documentation for further informations!");
				}
				
                Product product = MyStoreController.products.WithID(packageId);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id)); 
                    // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                    MyStoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.LogError("Purchasing item '" + packageId + "' failed! Product not available!");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Purchasing item '" + packageId + "' failed! Error: " + e);
            }
        }

        /// <summary>
        /// Restore purchases previously made by this customer. Some platforms automatically restore purchases, while
        /// others require us to manually restore. Restoring purchases **will** prompt the user for authentication.
        /// </summary>
        public virtual void RestorePurchases()
        {
            if (!IsInitialized)
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }
            // Restore purchases only works on Apple devices. For other stores, the transaction history will be auto-recovered
            if (Application.platform != RuntimePlatform.IPhonePlayer && 
                Application.platform != RuntimePlatform.OSXPlayer)
            {
                Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
				return;
            }

            // Fetch the Apple store-specific subsystem.
            Debug.Log("RestorePurchases started ...");
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            IAppleExtensions appleExtensions = MyStoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs. Restored items arrive one by one through ProcessPurchase.
            appleExtensions.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases
                // are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }

        /// <summary>
        /// Set the ingame player Id. This information is needed to verify the purchasing at the server. This method needs to be called before any 
        /// purchase! 
        /// </summary>
        public virtual void SetPlayerId(int playerId)
        {
            PlayerId = playerId;
            // Persisted so that ServerPaymentRequest can fall back to it when PlayerId is zero,
            // for example after a restart.
            PlayerPrefs.SetInt("Payment_PlayerId", PlayerId);
        }

        public virtual void SetPlayerId(ulong playerId)
        {
            // checked makes ids above int.MaxValue throw OverflowException instead of wrapping to
            // a negative id.
            SetPlayerId(checked((int)playerId));
        }

        /// <summary>
        /// Replaces the payment server's address for the purchase validation; empty keeps the
        /// test or productive server that SetPaymentType picks.
        /// </summary>
        public virtual void SetPaymentUrl(string url)
        {
            PaymentUrl = url;
        }

        /// <summary>
        /// The given bool statement dictates which server is used: true = testserver, false = productive server
        /// </summary>
        public virtual void SetPaymentType(bool isDevPayment)
        {
            IsDevPayment = isDevPayment;
        }

        /// <summary>
        /// Set the game Id. The id in the database which identifies the current game.
        /// </summary>
        public virtual void SetGameId(int id)
        {
            GameId = id;
        }

        /// <summary>
        /// Set the used server Id. The id in the database which identifies the current player server.
        /// </summary>
        public virtual void SetServerId(int id)
        {
            ServerId = id;
        }

        /// <summary>
        /// Returns the localized known currency symbol (like $ or €). If it is not known it will return an empty string
        /// </summary>
        public virtual string GetLocalizedCurrencySymbol()
        {
            Product p = GetFirstPaymentItem();
            return p == null ? string.Empty : CurrencyList.GetSymbol(p.metadata.isoCurrencyCode);
        }

        /// <inheritdoc />
        public event PaymentErrorCallback OnError;

        /// <inheritdoc />
        public event PaymentPurchaseCallback OnPurchase;

        /// <inheritdoc />
        public event PaymentCallback OnPaymentInitialized;

        /// <inheritdoc />
        public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // The package id and receipt stay in PlayerPrefs until the server answers with ok or
            // with an error text. Only a network failure leaves them stored.
            SavedPackageId = e.purchasedProduct.definition.id;
            SavedShopReceipt = e.purchasedProduct.receipt;

            if(e.purchasedProduct == null)
            {
                OnError?.Invoke("Product purchase failed! Please contact our support team.");
                return PurchaseProcessingResult.Pending;
            }

            // Test edge case where product is unknown
            if (null != e && null != e.purchasedProduct && null != e.purchasedProduct.definition
                && e.purchasedProduct.definition.id.Length > 0 && e.purchasedProduct.receipt.Length > 0)
            {
                CurrentPaymentCoroutine = ServerPaymentRequest(e.purchasedProduct);
            }
            
            // If we dont have a coroutine running (because the product did not have a receipt for example) return here instead of starting the coroutine
            if (CurrentPaymentCoroutine == null)
            {
                OnError?.Invoke("Product purchase failed! Please contact our support team.");
				return PurchaseProcessingResult.Pending;
            }
            
            StartCoroutine(CurrentPaymentCoroutine);
            OnPurchase?.Invoke(e.purchasedProduct);

            // Complete is returned when validation starts, before the server has answered. From
            // then on the store will not redeliver this purchase.
            return PurchaseProcessingResult.Complete;
        }

        /// <inheritdoc />
        public virtual void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            // A user cancel has its own event and does not reach OnError.
            if (p == PurchaseFailureReason.UserCancelled)
            {
                OnUserCancled?.Invoke();
                return;
            }
            // The "g" format gives the enum member's name.
            OnError?.Invoke(p.ToString("g"));
        }

        /// <inheritdoc />
        public virtual void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError("Payment initialization failed " + error);
            // Stopping the watchdog here prevents a second failure report once the timeout runs
            // out.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            // show user informations, because this is just an info which is obviously
            // because of configuration in GooglePlay, AppStore etc.
            Debug.LogWarning(Enum.GetName(typeof(InitializationFailureReason), error));

            OnError?.Invoke(Enum.GetName(typeof(InitializationFailureReason), error));
        }

        /// <inheritdoc />
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.

            // Overall Purchasing system, configured with products for this application.
            MyStoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            MyStoreExtensionProvider = extensions;

            // Stopped here so the timeout cannot report failure after success.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
                CheckInitializedCoroutine = null;
            }

            Debug.Log("Payment initialization successfull");
            OnPaymentInitialized?.Invoke();
        }

        /// <summary>
        /// Returns null when not initialized, when there are no items, or when the first id is
        /// unknown. GetLocalizedCurrencySymbol shares this method, even though the warnings mention
        /// price per coin.
        /// </summary>
        protected virtual Product GetFirstPaymentItem()
        {
            if (!IsInitialized)
            {
                Debug.LogWarning("Payment not initialzed yet! Cannot return price per coin");
                return null;
            }

            if (PaymentItems == null || PaymentItems.Count == 0)
            {
                return null;
            }

            Product p = GetProduct(PaymentItems[0].PackageId);
            if (p == null)
            {
                Debug.LogWarning("Product with id " + PaymentItems[0].PackageId + " not found! Cannot return price per coin");
                return null;
            }
            return p;
        }

        protected virtual void OnApplicationPause()
        {
            // The reference is kept, so no timeout is reported after a pause. A later Initialize
            // stops and replaces it.
            if (CheckInitializedCoroutine != null)
            {
                StopCoroutine(CheckInitializedCoroutine);
            }
        }

        /// <summary>
        /// Task that checks after 10 seconds if initializing failed. Task is needed because of PurchasingProcessors buggy Catch{} (by default no internet leads to loading forever..)
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator CheckIfInitializingFailed()
        {
            // Time.deltaTime follows Time.timeScale, so with timeScale 0 the timer never advances.
            // At 60 fps the ten seconds are about 600 frames.
            float timer = 0;
            while (timer < 10.0f)
            {
                if (IsInitialized)
                {
                    yield break;
                }
                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            OnInitializeFailed(InitializationFailureReason.AppNotKnown);
        }

        protected virtual IEnumerator ServerPaymentRequest(Product product)
        {
            bool gameManager = false;
            string packageId = product.definition.id;

            string shopReceipt = product.receipt;

            // Player id fallback order: the field, then PlayerPrefs, then GameManager.Player.ID.
            // The flag marks that the last one was used.
            if (PlayerId == 0)
            {
                PlayerId = PlayerPrefs.GetInt("Payment_PlayerId");
                if (PlayerId == 0)
                {
                    PlayerId = GameManager.Player.ID;
                    gameManager = true;
                }
            }

            // Important! The hash is generated by using some payment module vars like SecretKey and the random generated receipt_id.
            // This way it is impossilble to spoof the receipt for a fake purchase.
            string randomString = CryptoHelper.GetRandomString(16);
            // The hash covers the values sent as user, game, land, server, payart, packid and
            // receipt_id, in that order. The random receipt_id makes every request hash
            // differently.
            string hashBase = 
                "SALT_PLACEHOLDER" 
                + SecretKey 
                + PlayerId 
                + GameId 
                + "de" 
                + ServerId 
                + PaymentMethod 
                + packageId 
                + randomString;
            string hash = CryptoHelper.CreateMD5(hashBase);

            // Create form fields for payment
            var form = new WWWForm();
            form.AddField("user", PlayerId);
            form.AddField("game", GameId);
            form.AddField("land", "de");
            form.AddField("server", ServerId);
            form.AddField("payart", PaymentMethod);
            form.AddField("packid", packageId);
            form.AddField("hash", hash);
            form.AddField("receipt_id", randomString);
            form.AddField("request", shopReceipt);

            Debug.Log("Contacting Alvario payment server...try #1");

            // A non-empty PaymentUrl wins. Otherwise IsDevPayment selects the test or the
            // productive server.
            WWW www = new WWW(!string.IsNullOrEmpty(PaymentUrl) ? PaymentUrl : IsDevPayment
                ? "https://test.payment-server.example/mobile/mobilepay.php"
                : "https://www.payment-server.example/mobile/mobilepay.php", form);
            yield return www;

            // Auto retry after 5 seconds if it fails
            int currentTry = 1;
            // At most three attempts in total, sending the same form, with 5 seconds between them.
            // The worst case adds 10 seconds of waiting.
            while (www.error != null && currentTry < 3)
            {
                currentTry++;
                Debug.LogError("Got a WWW error (" + www.error + ") when contacting Alvario payment server. Package for player " + PlayerId + " was " + packageId + ". Requested URL was \"" + www.url + "\" . Data: user=\"" + PlayerId + "\", game=\"" + GameId + "\", server=\"" + ServerId + "\", payart=\"" + PaymentMethod + "\", packid=\"" + packageId + "\", hash=\"" + hash + "\", receipt_id=\"" + randomString + "\", request=\"" + shopReceipt + "\". Will wait for 5 seconds and try again...next try is #" + currentTry);
                yield return new WaitForSeconds(5.0f);
                www = new WWW(!string.IsNullOrEmpty(PaymentUrl) ? PaymentUrl : IsDevPayment
                    ? "https://test.payment-server.example/mobile/mobilepay.php"
                    : "https://www.payment-server.example/mobile/mobilepay.php", form);
                yield return www;
            }

            if (gameManager)
            {
                Debug.LogError("PlayerId still was zero and GameManager had to be used. Package is " + packageId + " and PlayerID is " + PlayerId);
            }

            // This check runs after the request was already sent. Throwing ends the coroutine
            // without raising OnError and leaves the saved id and receipt in place.
            if (PlayerId == 0)
            {
                if (gameManager)
                {
                    throw new Exception("GameManager PlayerID was choosen and it was zero!! Package bought: " + packageId);
                }
                throw new Exception("Player ID is zero after purchase! Payment was not credited! Package bought was: " + packageId);
            }

            Debug.Log("Alvario payment server response was " + (www.error != null ? " NOT successful." : "successful."));

            if (www.error != null)
            {
                Debug.LogError("Giving up. Got a WWW error (" + www.error + ") when contacting Alvario payment server. Package for player " + PlayerId + " was " + packageId + ". Tried it " + currentTry + " times.");
                if (OnError != null)
                {
                    OnError("Giving up. Got a WWW error (" + www.error + ") when contacting Alvario payment server. Package for player " + PlayerId + " was " + packageId + ". Tried it " + currentTry + " times.");
                }
            }
            else if (string.Equals(www.text, "ok"))
            {
                Debug.Log("Payment server says that the purchase was successful.");
                OnPaymentSuccessfully?.Invoke();
                
                SavedPackageId = string.Empty;
                SavedShopReceipt = string.Empty;
            }
            else
            {
                Debug.LogError("Payment server responded with an error mesage: " + www.text);
                if (OnError != null)
                {
                    OnError("Payment server responded with an error mesage: " + www.text);
                }
                
                // Cleared on a server error too, so only network failures keep the saved purchase.
                SavedPackageId = string.Empty;
                SavedShopReceipt = string.Empty;
            }
        }

        /// <summary>
        /// The editor gets the same value as Android.
        /// </summary>
        protected static int PaymentMethod => (Application.isEditor || Application.platform == RuntimePlatform.Android) ? 0x47 : 0x40;

        /// <summary>
        /// Static and backed by PlayerPrefs, so the value survives restarts and is shared by all
        /// instances. The key must stay unchanged for data saved earlier to be read back.
        /// </summary>
        protected static string SavedPackageId
        {
            get => PlayerPrefs.GetString("savedPackageID", string.Empty);
            set => PlayerPrefs.SetString("savedPackageID", value);
        }

        protected static string SavedShopReceipt
        {
            get => PlayerPrefs.GetString("savedShopReceipt", string.Empty);
            set => PlayerPrefs.SetString("savedShopReceipt", value);
        }
        private string SecretKey { get { return "SECRET_KEY_PLACEHOLDER"; } }
    }
}
