/*
 * Sends gameplay milestones to two analytics services, the Tune SDK and Unity Analytics. Every
 * trigger method first calls Initialize, which sets up Tune with the player's ID and logs a Login
 * event to Unity Analytics. It then sends the event to each service in its own try block, so an
 * error in one service is logged and does not stop the other.
 */
using System;
using System.Collections.Generic;
using TuneSDK;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class MobileAppTrackingManager : MonoBehaviour
{
    /// <summary>
    /// Set only after Tune setup succeeds; while it is false, each call retries the setup and sends
    /// another Login event.
    /// </summary>
    private static bool initialized = false;

    public static void Initialize()
    {
        if (initialized)
        {
            return;
        }

        try
        {
            // On the dev server the method returns here, so neither service is set up and
            // initialized stays false. The trigger methods still go on to send their events
            // afterwards.
            if (NetworkManager.IsDevServer)
            {
                return;
            }

            Tune.Init("YOUR_ADVERTISER_ID", "YOUR_CONVERSION_KEY");
            Tune.SetUserId(GameManager.Player.ID.ToString());
            Tune.MeasureSession();

            initialized = true;
        }
        catch (Exception e)
        {
            Debug.LogError("TUNE Initialization Error: " + e.Message);
        }

        try
        {
            Analytics.SetUserId(GameManager.Player.ID.ToString());
            Analytics.CustomEvent("Login", new Dictionary<string, object>
            {
                { "Player ID", GameManager.Player.ID }
            });
        }
        catch (Exception e)
        {
            Debug.LogError("Unity Analytics Initialization Error: " + e.Message);
        }
    }

    public static void TriggerEventLevelUp(int level)
    {
        Initialize();

        // Tune
        try
        {
            // The level number is attached to the level_achieved event.
            Tune.MeasureEvent(new TuneEvent("level_achieved") { level = level });
        }
        catch (Exception e)
        {
            Debug.LogError("Tune LevelUp Event Error: " + e.Message);
        }

        // Unity Analytics
        try
        {
            Analytics.CustomEvent("Level achieved", new Dictionary<string, object>
            {
                { "Level", level }
            });
        }
        catch (Exception e)
        {
            Debug.LogError("Unity Analytics LevelUp Error: " + e.Message);
        }
    }

    public static void TriggerEventPayment(Product product)
    {
        Initialize();

        // Tune
        try
        {
            // The localized store price, converted from decimal to double, is the revenue, sent
            // together with the store's ISO currency code.
            Tune.MeasureEvent(new TuneEvent("purchase") { revenue = (double)product.metadata.localizedPrice, currencyCode = product.metadata.isoCurrencyCode });
        }
        catch (Exception e)
        {
            Debug.LogError("TUNE Payment Error: " + e.Message);
        }

        // Unity Analytics
        try
        {
            // Records a Unity Analytics transaction with the receipt, plus a separate custom
            // Purchase event that carries the same fields.
            Analytics.Transaction(product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, product.receipt, null);

            Analytics.CustomEvent("Purchase", new Dictionary<string, object>
            {
                { "Product", product.definition.id },
                { "Revenue", (double)product.metadata.localizedPrice },
                { "Currency code", product.metadata.isoCurrencyCode },
                { "Receipt", product.receipt }
            });
        }
        catch (Exception e)
        {
            Debug.LogError("Unity Analytics Payment Error: " + e.Message);
        }
    }

    /// <summary>
    /// Sends the tutorial-complete milestone to both services, each in its own try block.
    /// </summary>
    public static void TriggerEventTutorialFinished()
    {
        Initialize();

        // Tune
        try
        {
            TuneEvent com = new TuneEvent("tutorial_complete");
            Tune.MeasureEvent(com);
        }
        catch (Exception e)
        {
            Debug.LogError("Tune Tutorial-complete Event Error: " + e.Message);
        }

        try
        {
            Analytics.CustomEvent("Tutorial completed", new Dictionary<string, object>
            {
                { "Player ID", GameManager.Player.ID }
            });
        }
        catch (Exception e)
        {
            Debug.LogError("Unity Analytics Tutorial-complete Event Error: " + e.Message);
        }
    }
}
