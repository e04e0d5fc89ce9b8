using System.Collections.Generic;
using Alvario.Modules.Core;
using UnityEngine.Purchasing;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alvario.Modules.Payment
{
/// <summary>
/// Sets up PaymentModule on this GameObject at Start. The item list is built in the constructor, so
/// it already exists when Start passes it on.
/// </summary>
public class Example : MonoBehaviour {

    private readonly List<PaymentItem> items	;
	//****Example Codes.. Please send the same value to server. The coins are not provided by Unity IAP!******

	public Example()
	{
		// KEEP THOSE IDS EXACTLY THE SAME
		items = new List<PaymentItem>();
		// Discount for this item: (10 / 20 - 1) * 100 gives -50.
		items.Add(new PaymentItem
			{
				BonusValue = 10,
				Value = 20,
				IsBonusOffer = false,
				PackageId = "com.alvario.package01",
				Tier = "1"
			});
		// Discount: 15 / 40 is 0.375, giving -62.5, which Mathf.RoundToInt rounds to the even
		// value -62.
		items.Add(new PaymentItem
			{
				BonusValue = 15,
				Value = 40,
				IsBonusOffer = false,
				PackageId = "com.alvario.package02",
				Tier = "´2"
			});
		// Discount: (30 / 100 - 1) * 100 gives -70.
		items.Add(new PaymentItem
			{
				BonusValue = 30,
				Value = 100,
				IsBonusOffer = false,
				PackageId = "com.alvario.package03",
				Tier = "3"
			});
	}

    /// <summary>
    /// In Unity world, this method is always called by "Start" method.
    /// Hence, we put this code any place in our object as long as the code is executed.
    /// </summary> 
    private void Start()
    {
        // Add the module to the gameobject
        IPaymentModule paymentModule = this.gameObject.AddComponent<PaymentModule>();

        // Register the module to be accesible
        ModuleManager.RegisterModule<IPaymentModule>(paymentModule);

        // Prepare the item list for purchase
		paymentModule.SetPaymentItems(items);

        // Set the server data for the module
        paymentModule.SetGameId(101);

        paymentModule.SetPaymentType(true);

		paymentModule.SetPlayerId(1);
		paymentModule.SetServerId(1);

        // Ok, here we are and set the handler
        paymentModule.OnError -= OnPaymentError;
        // Each handler is removed before it is added, so running this setup again never subscribes
        // it twice.
        paymentModule.OnError += OnPaymentError;
        paymentModule.OnPaymentInitialized -= OnPaymentInitialized;
        paymentModule.OnPaymentInitialized += OnPaymentInitialized;
        paymentModule.OnPaymentSuccessfully -= OnPaymentSuccessfully;
        paymentModule.OnPaymentSuccessfully += OnPaymentSuccessfully;
        paymentModule.OnPurchase -= OnPaymentPurchase;
        paymentModule.OnPurchase += OnPaymentPurchase;
        paymentModule.OnUserCancled -= OnUserCancled;
        paymentModule.OnUserCancled += OnUserCancled;


        // This method call will start the initializing for Store and Server communication 
        paymentModule.Initialize();
    }

    void OnUserCancled()
    {
        Debug.LogWarning("User cancled payment");
    }

    /// <summary>
    /// This eventhandler gives you the information of user
    /// purchased one of available products. Please note, this
    /// method don't validates purhased product with server data and
    /// will be called also on cancle event of the user.
    /// </summary> 
    /// <param name="product"></param>
    void OnPaymentPurchase(Product product)
    {
        Debug.Log("User purchased product " + product.metadata.localizedTitle);
    }

    /// <summary>
    /// Handler called after payment module successfully validated user
    /// payment and updated user data on your servers.
    /// </summary> 
    void OnPaymentSuccessfully()
    {
        Debug.Log("Payment server validated the user's purchase");
    }

    /// <summary>
    /// Handler called if payment module finished store and server initializing.
    /// Hence, all event added should setted before "Module.Initialize" method.
    /// </summary> 
    void OnPaymentInitialized()
    {
        Debug.Log("Payment successfully initialized");
    }

    /// <summary>
    /// Error handler, called only if an error occures. These errors may be reasonable.
    /// </summary> 
    /// <param name="msg"></param>
    void OnPaymentError(string msg)
    {
        Debug.LogError("Error occurred:" + msg);
    }
}
}
