/*
 * Shows an error popup whose text, button label and character sprite depend on the error kind
 * passed to Initialize, then acts on that same kind when the button is pressed. Initialize stores
 * the kind in a field that OnClickConfirm later switches on, so Initialize must run before the
 * confirm button is used. The connection, maintenance and database kinds fall back to fixed
 * English text when TranslationManager is not initialized; the other kinds call GetTranslation
 * without that check.
 */
using System;
using UnityEngine;

public class GUIError : GUIBase
{
    public enum ErrorType
    {
        InternetConnection,
        AppUpdate,
        Maintenance,
        DatabaseInaccessible,
        Ban,
        PaymentError
    }

    [SerializeField]
    private UILabel labelDescription;

    [SerializeField]
    private UILabel labelButton;

    [SerializeField]
    private UISprite spriteCharacter;

    /// <summary>
    /// Written by Initialize and read by OnClickConfirm; if confirm were clicked before any
    /// Initialize, the default enum value InternetConnection would be used.
    /// </summary>
    private ErrorType errorType;

    public void Initialize(ErrorType errorType)
    {
        GameManager.OpenErrorMenu();
        this.errorType = errorType;

        // The sad sprite is set and sized pixel-perfect before the switch, so every kind except
        // InternetConnection keeps it at its native size; InternetConnection swaps the sprite and
        // forces a fixed 370 by 223 size.
        spriteCharacter.spriteName = "monkey_sad";
        spriteCharacter.MakePixelPerfect();

        switch (errorType)
        {
            case ErrorType.InternetConnection:
                spriteCharacter.spriteName = "monkey_noconnection";
                spriteCharacter.SetDimensions(370, 223);
                // The ternary picks the literal English text when translations are not loaded yet;
                // the button label uses the same fallback.
                labelDescription.text = TranslationManager.IsInitialized ? TranslationManager.GetTranslation("popup_internetConnectionMissing") : "No internet connection! Try again?";
                labelButton.text = TranslationManager.IsInitialized ? TranslationManager.GetTranslation("Retry") : "Retry";
                break;
            case ErrorType.AppUpdate:
                labelDescription.text = TranslationManager.GetTranslation("popup_appUpdate");
                labelButton.text = TranslationManager.GetTranslation("Okay");
                break;
            case ErrorType.Maintenance:
                labelDescription.text = TranslationManager.IsInitialized ? TranslationManager.GetTranslation("popup_serverMaintenance") : "The game is currently unavailable due to maintenance. Please try again later!";
                labelButton.text = TranslationManager.IsInitialized ? TranslationManager.GetTranslation("Retry") : "Retry";
                break;
            case ErrorType.DatabaseInaccessible:
                // When untranslated, this kind shows the same fallback sentence as Maintenance.
                labelDescription.text = TranslationManager.IsInitialized ? TranslationManager.GetTranslation("popup_databaseInaccessible") : "The game is currently unavailable due to maintenance. Please try again later!";
                labelButton.text = TranslationManager.IsInitialized ? TranslationManager.GetTranslation("Retry") : "Retry";
                break;
            case ErrorType.Ban:
                labelDescription.text = TranslationManager.GetTranslation("popup_ban");
                labelButton.text = TranslationManager.GetTranslation("Okay");
                break;
            case ErrorType.PaymentError:
                labelDescription.text = TranslationManager.GetTranslation("popup_paymentGoneWrong");
                labelButton.text = TranslationManager.GetTranslation("GoToSupport");
                break;
            default:
                // Reached only by values outside the six named members, for example an integer
                // cast to ErrorType.
                throw new ArgumentOutOfRangeException("errorType", errorType, null);
        }
    }

    public void OnClickConfirm()
    {
        switch (errorType)
        {
            case ErrorType.InternetConnection:
                NetworkManager.Retry();
                break;
            case ErrorType.AppUpdate:
                // The store page request comes before Application.Quit, since nothing after Quit
                // is expected to run.
                GameManager.OpenGameStorePage();
                Application.Quit();
                break;
            case ErrorType.Maintenance:
                NetworkManager.Retry();
                break;
            case ErrorType.DatabaseInaccessible:
                NetworkManager.Retry();
                break;
            case ErrorType.Ban:
                Application.Quit();
                break;
            case ErrorType.PaymentError:
                // PaymentError is the only case that calls Close here after opening the support
                // page; every other case leaves the popup's visibility to the called code.
                Application.OpenURL("https://support.example/");
                Close();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
