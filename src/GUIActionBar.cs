/*
 * Runs the main action bar: Open slides it in with a tween, enables its buttons and picks which
 * extra buttons show for the player's level, and Close slides it out and disables them. Each menu
 * click disables the buttons before opening its manager's screen. A looping coroutine pulses the
 * first button while the shop badge is active for players below level 10, and the cross-promotion
 * handler switches off both cameras and input until the module reports it closed.
 */
using System.Collections;
using System.Collections.Generic;
using Alvario.Modules.Core;
using Alvario.Modules.CrossPromotion;
using UnityEngine;

public class GUIActionBar : GUIBase
{
    public TweenPosition Tween;
    public List<UIButton> Buttons;
    public UIButton BtnSnapShot;
    [SerializeField]
    private GameObject tutorialArrowShop;

    [SerializeField]
    private BetterGrid gridMainMenu;

    [SerializeField]
    private GameObject buttonCrossPromotion;

    [SerializeField]
    private UILabel labelUnreadMessages;
    [SerializeField]
    private UILabel labelOpenFriendInvites;

    /// <summary>
    /// Handle to the running wobble loop, kept so a new Open can stop the old one.
    /// </summary>
    private Coroutine shopButtonWobbleCoroutine;

    #region CrossPromotionCameraPatch
    /// <summary>
    /// Cameras switched off while the cross promotion is open, stored so ReEnableNGUI can restore
    /// them.
    /// </summary>
    private Camera nguiCamera;
    private Camera mainCamera;
    #endregion

    void Awake()
    {
    }

    public override void Close()
    {
        ShowTutorialShopArrow(false);
        Tween.PlayReverse();
        Buttons.ForEach(obj => obj.enabled = false);
    }

    public override void Open()
    {
        // Level 5 or below hides the cross-promotion and snapshot buttons; without a player both
        // checks fail, so the else branch leaves the cross-promotion button unchanged and hides
        // the snapshot button.
        if (GameManager.Player != null && GameManager.Player.Level <= 5)
        {
            buttonCrossPromotion.SetActive(false);
            BtnSnapShot.gameObject.SetActive(false);
            // Resize runs after the buttons change so the grid lays out the new set.
            gridMainMenu.Resize();
        }
        else
        {
            if (GameManager.Player != null && GameManager.Player.Level > 5)
            {
                buttonCrossPromotion.SetActive(true);
                gridMainMenu.Resize();
            }
            BtnSnapShot.gameObject.SetActive(!(GameManager.Player == null));
        }

        Tween.PlayForward();

        Buttons.ForEach(obj => obj.enabled = true);

        StartShopButtonWobbleAnimation();
    }

    private void StartShopButtonWobbleAnimation()
    {
        if (shopButtonWobbleCoroutine != null)
        {
            StopCoroutine(shopButtonWobbleCoroutine);
        }

        shopButtonWobbleCoroutine = StartCoroutine(ShopButtonWobbleAnimationCoroutine());
    }

    private IEnumerator ShopButtonWobbleAnimationCoroutine()
    {
        while (true)
        {
            if (GameManager.GameInitialized)
            {
                if (!GameManager.ActualVisitedFriendID.HasValue && ShopManager.ShopButtonBadge.activeSelf)
                {
                    // From level 10 the loop ends for good; until GameInitialized is set, or while
                    // visiting a friend, it just waits another 3 seconds.
                    if (GameManager.Player.Level < 10)
                    {
                        Buttons[0].GetComponent<TweenScale>().ResetToBeginning();
                        Buttons[0].GetComponent<TweenScale>().PlayForward();
                    }
                    else
                    {
                        break;
                    }
                }
            }

            yield return new WaitForSeconds(3f);
        }
    }

    public void ShowTutorialShopArrow(bool show)
    {
        if (show)
        {
            tutorialArrowShop.SetActive(true);
        }
        else
        {
            tutorialArrowShop.SetActive(false);
        }
    }

    public void OnClickShop()
    {
        ShowTutorialShopArrow(false);
        // Disabling the buttons stops further clicks while the next screen opens; Open enables
        // them again.
        Buttons.ForEach(obj => obj.enabled = false);
        ShopManager.Initialize();
    }

    public void OnClickBuild()
    {
        ShowTutorialShopArrow(false);
        Buttons.ForEach(obj => obj.enabled = false);
        GameManager.OpenBuildMenu();
    }

    public void OnClickRelations()
    {
        ShowTutorialShopArrow(false);
        Buttons.ForEach(obj => obj.enabled = false);
        RelationsManager.Initialize();
    }

    public void OnClickMessages()
    {
        ShowTutorialShopArrow(false);
        Buttons.ForEach(obj => obj.enabled = false);
        MessageManager.Initialize(MessageManager.Tab.MessageInbox);
    }

    public void OnClickSettings()
    {
        ShowTutorialShopArrow(false);
        Buttons.ForEach(obj => obj.enabled = false);
        ProfileManager.Initialize(ProfileManager.ProfileTab.Stats);
    }

    public void OnClickCamera()
    {
        ShowTutorialShopArrow(false);
        // Unlike the other handlers, the camera button leaves the bar's buttons enabled.
        GameManager.GetGUIElement<GUISnapShotCamera>().Initialize();
    }

    public void OnClickCrossPromotion()
    {
        #region CrossPromotionCameraPatch
        nguiCamera = UICamera.mainCamera;
        nguiCamera.gameObject.SetActive(false);
        mainCamera = Camera.main;
        mainCamera.enabled = false;
        InputManager.BlockInput = true;


        ICrossPromotionModule m = ModuleManager.GetModule<ICrossPromotionModule>();
        // sicher gehen, dass wir nur genau einmal subscriben
        m.OnCloseCrossPromotion -= ReEnableNGUI;
        m.OnCloseCrossPromotion += ReEnableNGUI;
        m.OpenCrossPromotion();
        #endregion
    }

    private void ReEnableNGUI()
    {
        // Undoes the camera and input changes of OnClickCrossPromotion, checking for new payments
        // before input is unblocked.
        mainCamera.enabled = true;
        nguiCamera.gameObject.SetActive(true);

        GameManager.CheckForNewPayments();

        InputManager.BlockInput = false;
    }

    public void UpdateUserStatus()
    {
        labelUnreadMessages.text = MessageManager.UnreadMessages.ToString();
        // Each counter label is hidden when its count is zero.
        labelUnreadMessages.gameObject.SetActive(MessageManager.UnreadMessages > 0);

        labelOpenFriendInvites.text = RelationsManager.OpenFriendInvites.ToString();
        labelOpenFriendInvites.gameObject.SetActive(RelationsManager.OpenFriendInvites > 0);
    }
}
