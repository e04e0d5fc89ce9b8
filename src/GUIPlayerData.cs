/*
 * Keeps the main HUD in step with the player's state and fills a grid with offer and event
 * buttons. UpdateDisplay copies the level, experience and currency values from GameManager.Player
 * into the counters. UpdateSpecialOffersDisplay runs in two passes over the buttons it tracks. The
 * first pass drops buttons whose offer is gone, and the second creates or refreshes buttons for
 * the current offers, events, the new payment offer and the structure pack offer. The
 * first-payment click may need to initialize the payment module first and then finishes in a
 * callback. Awake publishes the component through the static Instance.
 */
using System.Collections.Generic;
using Circus.Tutorials;
using UnityEngine;

public class GUIPlayerData : GUIBase
{
    public TweenPosition PositionTween;

    [SerializeField] private UIDigitIncrement uiVisitor;
    [SerializeField] private UIDigitIncrement uiPlayerCoins;
    [SerializeField] private UIDigitIncrement uiPlayerDiamonds;
    [SerializeField] private UIDigitIncrement uiPlayerExperience;
    [SerializeField] private UILabel playerLevelText;
    [SerializeField] private UISimpleBar playerExpBar;
    [SerializeField] private UIGrid gridSpecialOffers;
    [SerializeField] private GameObject displayFriendReward;
    [SerializeField] private GameObject particlesFriendReward;
    [SerializeField] private UIButton buttonFirstPayment;

    [SerializeField] private GUISpecialOfferButton specialOfferButtonPrefab;
    [SerializeField] private GUISpecialOfferButton couponButtonPrefab;
    [SerializeField] private GUISpecialOfferButton trainBoostButtonPrefab;
    [SerializeField] private GUINewPaymentOfferButton newPaymentOfferButtonPrefab;
    [SerializeField] private GUICurrentStructurePackageOfferButton currentStructurePackOfferButtonPrefab;

    private GUINewPaymentOfferButton instantiatedNewPaymentOfferButton;
    private GUICurrentStructurePackageOfferButton instantiatedCurrentStructurePackOfferButton;
    /// <summary>
    /// Holds both the offer buttons and the event buttons in the grid; each pass below looks
    /// buttons up here by offer name, offer reference or event reference.
    /// </summary>
    private readonly List<GUISpecialOfferButton> instantiatedSpecialOfferButtons = new List<GUISpecialOfferButton>();

    //local control instance
    public static GUIPlayerData Instance;

    /// <summary>
    /// Does nothing while the HUD object is inactive, so the values only show on a later call made
    /// while it is active.
    /// </summary>
    public void UpdateDisplay(bool levelChanged = false, float timeSpan = 3f)
    {
        if (gameObject.activeSelf)
        {
            playerLevelText.text = GameManager.Player.Level.ToString();
            // The bar spans only the current level; for example, current-level 1000 and next-level
            // 1500 give a maximum of 500, and 1200 experience shows as 200 below.
            playerExpBar.MaxValue = GameManager.Player.ExperienceNextLevel -
                                    GameManager.Player.ExperienceCurrentLevel;
            uiVisitor.ChangeValue(GameManager.Player.CircusVisitorCount, timeSpan);
            uiPlayerCoins.ChangeValue(GameManager.Player.Money, timeSpan);
            // The diamond counter is fed from Player.Coins, while the coin counter above is fed
            // from Player.Money.
            uiPlayerDiamonds.ChangeValue(GameManager.Player.Coins, timeSpan);
            // On a level change the experience is measured from a new level baseline, so the
            // counter jumps straight to the value instead of animating across the old range.
            if (!levelChanged)
            {
                uiPlayerExperience.ChangeValue(
                    GameManager.Player.Experience - GameManager.Player.ExperienceCurrentLevel, 1f);
            }
            else
            {
                uiPlayerExperience.ChangeValueImmediately(GameManager.Player.Experience -
                                                          GameManager.Player.ExperienceCurrentLevel);
            }
        }
    }

    public void UpdateSpecialOffersDisplay()
    {
        // When active, the friend reward button shows if the tutorial counter in PlayerPrefs is at
        // least 3 and the level is at least 5, or whenever no tutorial is running, because &&
        // binds tighter than ||.
        if (!gameObject.activeSelf)
            return;

        // if tutorial of a new player is completed, show friend reward button without conditions
        displayFriendReward.SetActive(
            PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) >= 3 && GameManager.Player.Level >= 5 ||
            !TutorialManager.InTutorial);
        // if reward is available, show particles
        particlesFriendReward.SetActive(FriendRewardManager.HasFriendReward);

        // The first-payment button stays hidden once the player has paid, and also while a
        // friend's circus is being visited.
        buttonFirstPayment.gameObject.SetActive(!GameManager.Player.HasFirstPayment && !GameManager.ActualVisitedFriendID.HasValue);

        // First pass: drops every button with no offer data or whose offer name no longer appears
        // in ActualOffers; i-- keeps the loop from skipping the element that slides into the
        // removed slot.
        for (int i = 0; i < instantiatedSpecialOfferButtons.Count; i++)
        {
            GUISpecialOfferButton instantiatedSpecialOfferButton = instantiatedSpecialOfferButtons[i];
            if (instantiatedSpecialOfferButton.Data == null ||
                !SpecialOfferManager.ActualOffers.Exists(obj => obj.Name == instantiatedSpecialOfferButton.Data.Name))
            {
                instantiatedSpecialOfferButtons.RemoveAt(i);
                Destroy(instantiatedSpecialOfferButton.gameObject);
                i--;
            }
        }

        foreach (SpecialOfferManager.Offer offer in SpecialOfferManager.ActualOffers)
        {
            if (offer == null || string.IsNullOrEmpty(offer.Name))
            {
                continue;
            }


            // An expired offer gets no button, and any button still tied to that exact offer
            // object is removed.
            if (offer.TimeRemaining.HasValue && offer.TimeRemaining <= 0)
            {
                GUISpecialOfferButton button = instantiatedSpecialOfferButtons.Find(obj => obj.Data == offer);
                if (button != null)
                {
                    instantiatedSpecialOfferButtons.Remove(button);
                    Destroy(button.gameObject);
                }
                continue;
            }

            var name = offer.Name;
            
            // A surviving button is re-initialized with the fresh offer object, and the Exists
            // check below then stops a duplicate from being created.
            GUISpecialOfferButton instantiatedSpecialOfferButton =
                instantiatedSpecialOfferButtons.Find(obj => obj.Data.Name == offer.Name);
            if (instantiatedSpecialOfferButton != null)
            {
                instantiatedSpecialOfferButton.Initialize(offer);
            }

            if (instantiatedSpecialOfferButtons.Exists(obj => obj.Data.Name == offer.Name))
                continue;

            // Reduces to: skip a "computerbild" offer while the promo flag is off; with the flag
            // on, the next block hands it to the redeem code popup instead of creating a button.
            if(name.Contains("computerbild") && !(name.Contains("computerbild") && SpecialOfferManager.ComputerBildPromoActive))
                continue;
            
            if (offer.Name.Contains("computerbild"))
            {
                GameManager.GetGUIElement<GuiRedeemCodePopup>().OfferData = offer;
                continue;	
            }

            // The "careEvent_1" offer uses the train boost prefab and gets a button only while
            // time remains; every other offer uses the generic prefab.
            if (offer.Name.Equals("careEvent_1"))
            {
                if (offer.TimeRemaining.HasValue && offer.TimeRemaining > 0)
                {
                    var gameObject = Instantiate(trainBoostButtonPrefab.gameObject).GetComponent<GUISpecialOfferButton>();
                    // Reparenting keeps the world scale, so the local scale is reset to one to
                    // match the grid.
                    gameObject.transform.parent = gridSpecialOffers.transform;
                    gameObject.transform.localScale = Vector3.one;
                    gameObject.Initialize(offer);
                    instantiatedSpecialOfferButtons.Add(gameObject);
                }
            }
            else
            {
                GUISpecialOfferButton button =
                    Instantiate(specialOfferButtonPrefab.gameObject).GetComponent<GUISpecialOfferButton>();
                button.transform.parent = gridSpecialOffers.transform;
                button.transform.localScale = Vector3.one;
                button.Initialize(offer);
                instantiatedSpecialOfferButtons.Add(button);
            }
            
        }

        // Each event gets at most one button, built from the Resources prefab at
        // "Events/EventButton"; if that prefab cannot be loaded, no event button is created.
        if (EventManager.Events != null)
        {
            foreach (EventManager.Event eventData in EventManager.Events)
            {
                if (instantiatedSpecialOfferButtons.Exists(obj => obj.EventData == eventData))
                    continue;

                GameObject eventButtonPrefab = (GameObject) Resources.Load("Events/EventButton");
                if (eventButtonPrefab != null)
                {
                    GUISpecialOfferButton button = Instantiate(eventButtonPrefab).GetComponent<GUISpecialOfferButton>();
                    button.transform.parent = gridSpecialOffers.transform;
                    button.transform.localScale = Vector3.one;
                    button.Initialize(eventData);
                    instantiatedSpecialOfferButtons.Add(button);
                }
            }
        }


        //new payment offer button
        if (instantiatedNewPaymentOfferButton == null && SpecialOfferManager.ActualNewPaymentOffer != null && SpecialOfferManager.ActualNewPaymentOffer.TimerOfferStart <= 0 && SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd > 0)
        {
            // Created at most once, while the offer's start timer is at or below 0 and its end
            // timer is still above 0.
            GUINewPaymentOfferButton button = Instantiate(newPaymentOfferButtonPrefab);
            button.transform.parent = gridSpecialOffers.transform;
            button.transform.localScale = Vector3.one;
            button.Initialize();
            instantiatedNewPaymentOfferButton = button;
        }
        else if (instantiatedNewPaymentOfferButton != null)
        {
            // Once the offer is gone or its end timer has run out, the button is destroyed. After
            // Unity finishes destroying it, the field compares as null, so a later offer can
            // create a new button.
            if (SpecialOfferManager.ActualNewPaymentOffer == null || SpecialOfferManager.ActualNewPaymentOffer.TimerOfferEnd <= 0)
            {
                if (instantiatedNewPaymentOfferButton != null)
                    Destroy(instantiatedNewPaymentOfferButton.gameObject);
            }
        }

        //current structure pack button
        if (instantiatedCurrentStructurePackOfferButton == null && SpecialOfferManager.ActualStructurePackOffer != null && SpecialOfferManager.ActualStructurePackOffer.TimerOfferStart <= 0 && SpecialOfferManager.ActualStructurePackOffer.TimerOfferEnd > 0)
        {
            // Follows the same rules as the new payment button: it is created when the start timer
            // is at or below 0 and the end timer is above 0, and destroyed when the offer ends.
            GUICurrentStructurePackageOfferButton button = Instantiate(currentStructurePackOfferButtonPrefab);
            button.transform.parent = gridSpecialOffers.transform;
            button.transform.localScale = Vector3.one;
            instantiatedCurrentStructurePackOfferButton = button;
        }
        else if (instantiatedCurrentStructurePackOfferButton != null)
        {
            if (SpecialOfferManager.ActualStructurePackOffer == null || SpecialOfferManager.ActualStructurePackOffer.TimerOfferEnd <= 0)
            {
                if (instantiatedCurrentStructurePackOfferButton != null)
                    Destroy(instantiatedCurrentStructurePackOfferButton.gameObject);
            }
        }
        
        // Asks the grid to lay out the added and removed buttons again.
        gridSpecialOffers.repositionNow = true;
    }

    public void OnClickCoinConvert()
    {
        CoinConvertManager.InitializeRequest();
    }

    public void OnClickPayment()
    {
        GameManager.OpenPaymentWindow();
    }

    public void OnClickFriendReward()
    {
        FriendRewardManager.Initialize();
    }

    /// <summary>
    /// If the payment module is not ready, it is initialized first behind a loading popup, and the
    /// item request is sent from OnInitializedFirstPayment instead of here.
    /// </summary>
    public void OnClickFirstPayment()
    {
        if (!GameManager.Payment.IsInitialized)
        {
            // Removing before adding keeps each handler subscribed only once when the button is
            // clicked repeatedly.
            GameManager.Payment.OnPaymentInitialized -= OnInitializedFirstPayment;
            GameManager.Payment.OnPaymentInitialized += OnInitializedFirstPayment;
            GameManager.Payment.OnError -= GameManager.instance.PaymentModuleOnError;
            GameManager.Payment.OnError += GameManager.instance.PaymentModuleOnError;

            GameManager.GetGUIElement<GUIPaymentLoading>().Open();
            GameManager.Payment.Initialize();

            return;
        }
        NetworkRequests.GetFirstPaymentItem();
    }

    /// <summary>
    /// Detaches itself so the handler runs once per initialization, then requests the first-payment
    /// item and closes the loading popup.
    /// </summary>
    void OnInitializedFirstPayment()
    {
        GameManager.Payment.OnPaymentInitialized -= OnInitializedFirstPayment;
        NetworkRequests.GetFirstPaymentItem();
        GameManager.GetGUIElement<GUIPaymentLoading>().Close();
    }

    public void ShowHUDRight(bool show)
    {
        gridSpecialOffers.gameObject.SetActive(show);
    }

    /// <summary>
    /// Puts a button made elsewhere, such as the advent calendar button, into the offer grid.
    /// </summary>
    public void AddButtonToOfferGrid(Transform button)
    {
        button.parent = gridSpecialOffers.transform;
        button.localScale = Vector3.one;
        gridSpecialOffers.repositionNow = true;
    }

    #region UNITY METHODS
    void Awake()
    {
        // Set on Awake, so the last instance to wake is the one reachable through Instance.
        Instance = this;
    }
    #endregion
}
