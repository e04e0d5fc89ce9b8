/*
 * Lets the player enter a promo code, redeem it through an HTTP form post, and see the offer's
 * rewards. Initialize resets the window to input mode and clears old reward entries. OnClickOK
 * either submits the code or, after a success, closes the window. OnSubmit creates a
 * RedeemCodeAction whose coroutine hashes and posts the code and then raises OnSuccess or OnError,
 * which switch the popup to the rewards view or back to input with an error. After a success the
 * popup polls for gifts until SpecialOfferManager reports them delivered or the attempts run out.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using Alvario.Crypto;
using UnityEngine;

public class GuiRedeemCodePopup : GUIBase
{
    /// <summary>
    /// Initialize uses its Name to pick offer-specific texts, and Success reads its items, building
    /// ids, money and coins to fill the reward grid.
    /// </summary>
    public SpecialOfferManager.Offer OfferData;
    
    [SerializeField] private UIButton btnSubmit;
    /// <summary>
    /// Handle to the polling coroutine, which runs on GameManager.instance; null means no poll is
    /// running, so Success does not start a second one.
    /// </summary>
    private Coroutine checkForGiftsCoRoutine;
    [SerializeField] private UIGrid gridRewards;
    [SerializeField] private UIInput inputField;
    [SerializeField] private UILabel lblBannerWindowRedeem;
    [SerializeField] private UILabel lblBannerWindowRewards;
    [SerializeField] private UILabel lblButtonSubmit;
    [SerializeField] private UILabel lblCodeInputField;
    [SerializeField] private UILabel lblDescWindowRedeem;
    [SerializeField] private UILabel lblDescWindowRewards;
    [SerializeField] private UILabel lblError;
    [SerializeField] private UILabel lblHeadlineWindowRedeem;
    [SerializeField] private UILabel lblHeadlineWindowRewards;
    [SerializeField] private UILabel lblPleaseWait;
    [SerializeField] private UISprite mainSprite;
    [SerializeField] private GameObject windowRedeem;
    [SerializeField] private GameObject windowRewards;

    private RedeemCodeAction redeemAction;
    /// <summary>
    /// Set by Success, so that the same submit button then closes the popup instead of sending
    /// another code.
    /// </summary>
    private bool redeemSuccess;
    [SerializeField] private UnityEngine.Object rewardElementPrefab;

    public void GiftsDelivered()
    {
        // The coroutine was started on GameManager.instance, so it is stopped there too;
        // unsubscribing afterwards keeps later deliveries from calling into this popup.
        if (checkForGiftsCoRoutine != null)
        {
            GameManager.instance.StopCoroutine(checkForGiftsCoRoutine);
            checkForGiftsCoRoutine = null;
        }
            
        SpecialOfferManager.OnGiftsDelivered -= GiftsDelivered;
    }

    public void Initialize()
    {
        Open();
        windowRedeem.SetActive(true);
        windowRewards.SetActive(false);

        redeemSuccess = false;
        inputField.gameObject.transform.parent.gameObject.SetActive(true);
        inputField.enabled = true;
        btnSubmit.gameObject.SetActive(true);
        lblError.text = string.Empty;
        lblPleaseWait.text = string.Empty;

        // The check skips gridRewards' own transform so that only its child entries are removed.
        // DestroyImmediate removes them at once rather than at the end of the frame.
        foreach (var child in gridRewards.transform.GetAllChildComponents<Transform>())
        {
            if (child != null && child != gridRewards.transform)
            {
                DestroyImmediate(child.gameObject);
            }
        }

        // Only one offer name sets a custom headline, description, button, input hint and banner;
        // any other name leaves these labels as they are.
        if (OfferData != null)
        {
            switch (OfferData.Name)
            {
                case "promo_computerbild_2016":

                    lblHeadlineWindowRedeem.text = TranslationManager.GetTranslation("redeemCodeEvent_head_computerbild");
                    lblDescWindowRedeem.text = TranslationManager.GetTranslation("redeemCodeEvent_desc_computerbild");
                    lblPleaseWait.text = string.Empty;
                    lblError.text = string.Empty;
                    lblButtonSubmit.text = TranslationManager.GetTranslation("btn_redeem");
                    lblCodeInputField.text = TranslationManager.GetTranslation("redeemCodeEvent_input_default");
                    lblBannerWindowRewards.text = lblBannerWindowRedeem.text = TranslationManager.GetTranslation("redeemCodeEvent_banner_computerbild");
                    break;
            }
        }


    }

    public void OnClickOK()
    {
        lblError.text = string.Empty;
        lblPleaseWait.text = string.Empty;

        // Gutscheincode wurde sauber eingelöst -> Fenster schließen
        if (redeemSuccess)
        {
            Close();
            return;
        }

        // An empty field shows the wrong-code message without sending a request.
        if (inputField.value.Length > 0)
        {
            OnSubmit();
        }
        else
        {
            lblError.text = TranslationManager.GetTranslation("redeemCodeEvent_wrong_code");
        }
    }

    public void OnSubmit()
    {
        // A new action is created for each submit, with the endpoint chosen by
        // NetworkManager.IsDevServer.
        redeemAction = new RedeemCodeAction(NetworkManager.IsDevServer ? "https://test.payment.example/callbacks/promocode_callback.php" : "https://www.payment.example/callbacks/promocode_callback.php");
        
        redeemAction.OnError -= Error;
        redeemAction.OnError += Error;

        redeemAction.OnSuccess -= Success;
        redeemAction.OnSuccess += Success;

        // Input and the submit button stay disabled until Error re-enables them or Success
        // switches to the rewards view.
        inputField.enabled = false;
        btnSubmit.gameObject.SetActive(false);

        lblPleaseWait.text = TranslationManager.GetTranslation("redeemCodeEvent_please_wait");
        lblError.text = string.Empty;

        redeemAction.Redeem(inputField.value);
    }

    private IEnumerator CheckForGifts()
    {
        // The first request goes out at once and then one every 3 seconds, 60 in all over about 3
        // minutes. At the end the handle is cleared so that a later success can start a new poll.
        for (int i = 0; i < 60; ++i)
        {
            NetworkRequests.GetGifts();
            yield return new WaitForSeconds(3.0f);
        }
        checkForGiftsCoRoutine = null;
    }

    private void Error()
    {
        lblPleaseWait.text = string.Empty;
        lblError.text = TranslationManager.GetTranslation("redeemCodeEvent_wrong_code");

        inputField.enabled = true;
        btnSubmit.gameObject.SetActive(true);
    }

    private void Success()
    {
        windowRedeem.SetActive(false);
        windowRewards.SetActive(true);

        redeemSuccess = true;

        // The input container is hidden but the button comes back labelled as OK, and because
        // redeemSuccess is now set, the next click closes the popup.
        inputField.enabled = true;
        inputField.gameObject.transform.parent.gameObject.SetActive(false);
        btnSubmit.gameObject.SetActive(true);
        lblError.text = string.Empty;
        lblPleaseWait.text = string.Empty;

        lblHeadlineWindowRewards.text = TranslationManager.GetTranslation("redeemCodeEvent_head_thankyou");
        lblDescWindowRewards.text = TranslationManager.GetTranslation("redeemCodeEvent_thankyou");
        lblButtonSubmit.text = TranslationManager.GetTranslation("btn_okay");

        // Belohungen anzeigen
        foreach (var child in gridRewards.transform.GetAllChildComponents<Transform>())
        {
            if (child != null && child != gridRewards.transform)
            {
                DestroyImmediate(child.gameObject);
            }
        }

        // Each reward becomes a prefab instance under the grid with its local transform reset.
        // Items and buildings use scale 1.5, and money and coins use 0.8, each added only when
        // positive. Building icons are named "Icon_b_" plus the id.
        foreach (var item in OfferData.Items)
        {
            Component c = (Instantiate(rewardElementPrefab) as GameObject).GetComponent<GUIItemCount>();

            c.gameObject.transform.parent = gridRewards.transform;
            c.transform.localPosition = Vector3.zero;
            c.transform.localEulerAngles = Vector3.zero;
            c.transform.localScale = new Vector3(1f, 1f, 1f);

            (c as GUIItemCount).Initialize(item, 1.5f);
        }

        foreach (var buildingId in OfferData.BuildingIDs)
        {
            Component c = (Instantiate(rewardElementPrefab) as GameObject).GetComponent<GUIItemCount>();

            c.gameObject.transform.parent = gridRewards.transform;
            c.transform.localPosition = Vector3.zero;
            c.transform.localEulerAngles = Vector3.zero;
            c.transform.localScale = new Vector3(1f, 1f, 1f);

            (c as GUIItemCount).Initialize("Icon_b_" + buildingId, null, 1.5f, string.Empty);
        }

        if (OfferData.Money > 0)
        {
            Component c = (Instantiate(rewardElementPrefab) as GameObject).GetComponent<GUIItemCount>();

            c.gameObject.transform.parent = gridRewards.transform;
            c.transform.localPosition = Vector3.zero;
            c.transform.localEulerAngles = Vector3.zero;
            c.transform.localScale = new Vector3(1f, 1f, 1f);

            (c as GUIItemCount).Initialize("upcoin", OfferData.Money, 0.8f, string.Empty);
        }

        if (OfferData.Coins > 0)
        {
            Component c = (Instantiate(rewardElementPrefab) as GameObject).GetComponent<GUIItemCount>();

            c.gameObject.transform.parent = gridRewards.transform;
            c.transform.localPosition = Vector3.zero;
            c.transform.localEulerAngles = Vector3.zero;
            c.transform.localScale = new Vector3(1f, 1f, 1f);

            (c as GUIItemCount).Initialize("Diamant", OfferData.Coins, 0.8f, string.Empty);
        }

        gridRewards.gameObject.GetComponent<BetterGrid>().Resize();

        // Removing the handler before adding it keeps a repeated success from subscribing
        // GiftsDelivered twice.
        SpecialOfferManager.OnGiftsDelivered -= GiftsDelivered;
        SpecialOfferManager.OnGiftsDelivered += GiftsDelivered;
        if (checkForGiftsCoRoutine == null)
        {
            // The coroutine is started on GameManager.instance rather than on this popup, because
            // Unity stops a MonoBehaviour's coroutines when its GameObject is deactivated.
            checkForGiftsCoRoutine = GameManager.instance.StartCoroutine(CheckForGifts());
        }
    }
}

/// <summary>
/// Posts a promo code with a SHA-256 signature to a given URL and reports the result through
/// OnError or OnSuccess.
/// </summary>
public class RedeemCodeAction
{
    private string redeemURL;

    public RedeemCodeAction(string redeemUrl)
    {
        redeemURL = redeemUrl;
    }

    public event RedeemError OnError;
    public event RedeemSuccess OnSuccess;

    public void Redeem(string code)
    {
        // Running the coroutine on GameManager.instance means the request does not depend on any
        // popup's GameObject staying active.
        GameManager.instance.StartCoroutine(RedeemCoRoutine(code));
    }

    private IEnumerator RedeemCoRoutine(string code)
    {
        // The hashed string is a fixed prefix followed by the player id, game id, "de", "1" and
        // the code, which match the lang, server, pure_game, user and code fields sent below.
        string hashBase = "HASH_SALT_PLACEHOLDER" + GameManager.Player.ID + GameManager.instance.GameId + "de" + "1" + code;
        byte[] hash = CryptoHelper.GetSHA256Hash(hashBase);
        string theHash = String.Empty;
        // Each byte becomes two lowercase hex digits, so 10 gives "0a" and 255 gives "ff".
        foreach (byte b in hash)
        {
            theHash += string.Format("{0:x2}", b);
        }

        WWWForm form = new WWWForm();
        form.AddField("lang", "de");
        form.AddField("server", 1);
        form.AddField("pure_game", GameManager.instance.GameId);
        form.AddField("user", GameManager.Player.ID);
        form.AddField("code", code);
        form.AddField("hash", theHash);
        WWW www = new WWW(redeemURL, form);
        yield return www;
        // A transport error logs the message and raises OnError.
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (OnError != null)
                OnError.Invoke();
        }
        else
        {
            // A body of exactly success, with or without surrounding quotes, raises OnSuccess, and
            // exactly error raises OnError; any other body raises neither event.
            if (String.Equals(www.text, "success") || String.Equals(www.text, "\"success\""))
            {
                if (OnSuccess != null)
                    OnSuccess.Invoke();
            }
            else if (String.Equals(www.text, "error"))
            {
                if (OnError != null)
                    OnError.Invoke();
            }
        }
    }

    public delegate void RedeemError();

    public delegate void RedeemSuccess();
}
