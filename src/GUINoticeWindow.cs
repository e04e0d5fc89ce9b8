using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a notice window that slides in and out
/// </summary>
public class GUINoticeWindow : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static members throw if used before a window instance has awoken.
    /// </summary>
    private static GUINoticeWindow instance;

    [SerializeField]
    private GameObject buttonSettings;
    [SerializeField]
    private GameObject buttonClose;
    private NoticeManager.Notice? currentNotice;
    private bool isHidden;
    [SerializeField]
    private UILabel labelHeadline;
    [SerializeField]
    private UILabel labelMessage;
    [SerializeField]
    private UIPanel softPanel;
    private Vector4 softPanelBaseClippig;
    /// <summary>
    /// Animated working copy of the clip region; softPanelBaseClippig keeps the full size from
    /// Awake as the show target.
    /// </summary>
    private Vector4 softPanelClipping;
    [SerializeField]
    private UITweener tweenGlow;

    /// <summary>
    /// Determines if the notice window is currently active. 
    /// It is also active if is hidden but there is a current notice.
    /// </summary>
    public static bool IsActive
    {
        get
        {
            // True while a notice is pending even if the panel is collapsed or inactive.
            return instance.gameObject.activeSelf || instance.currentNotice != null;
        }
    }

    /// <summary>
    /// The currently displayed notice, 
    /// might return null when hidden but active
    /// </summary>
    public static NoticeManager.Notice? Notice
    {
        get
        {
            return instance.currentNotice;
        }
    }

    /// <summary>
    /// Hides the window
    /// </summary>
    /// <param name="clearNotice">If True, hides the current displayed Notice as well</param>
    public static void Hide(bool clearNotice = false)
    {
        // A second call while already hiding or inactive does nothing, so the running animation is
        // not restarted.
        if (!instance.isHidden && instance.gameObject.activeSelf)
        {
            instance.isHidden = true;

            if (clearNotice)
                instance.currentNotice = null;

            // Stopping the running animation first keeps a show and a hide from fighting over the
            // clip region.
            instance.StopAllCoroutines();
            instance.StartCoroutine(instance.HideShowCoroutine(true));
        }

    }

    /// <summary>
    /// Initializes the window for a certain notice
    /// </summary>
    public static void Initialize(NoticeManager.Notice notice)
    {
        instance.labelHeadline.text = TranslationManager.GetTranslation("notice_headline_" + notice.ToString().ToLower());
        instance.labelMessage.text = TranslationManager.GetTranslation("notice_message_" + notice.ToString().ToLower());
        instance.currentNotice = notice;

        // Hide settings button for new players
        instance.buttonSettings.SetActive(GameManager.Player.Level >= 3);
        // Hide close button for new players
        instance.buttonClose.SetActive(GameManager.Player.Level >= 3);

        Show();
    }

    /// <summary>
    /// Shows the window
    /// </summary>
    public static void Show()
    {
        // Needs both a pending notice and the hidden state; showing an already visible window does
        // nothing.
        if (instance.isHidden && instance.currentNotice != null)
        {
            // Reactivated before starting the coroutine, since coroutines cannot start on an
            // inactive object.
            instance.gameObject.SetActive(true);

            instance.isHidden = false;
            instance.StopAllCoroutines();
            instance.StartCoroutine(instance.HideShowCoroutine(false));
        }
    }

    public void OnClickAction()
    {
        // The casts assume a notice is set; with none they throw.
        NoticeManager.DoNoticeAction((NoticeManager.Notice)currentNotice);
        currentNotice = null;
        Hide();
    }

    public void OnClickClose()
    {
        NoticeManager.DissmissNotice((NoticeManager.Notice)currentNotice);
        currentNotice = null;
        Hide();
    }

    public void OnClickSettings()
    {
        GameManager.OpenProfileMenu();
        ProfileManager.Initialize(ProfileManager.ProfileTab.Notices);
    }

    /// <summary>
    /// Captures the full clip region before anything shrinks it, so Show can grow back to it.
    /// </summary>
    private void Awake()
    {
        instance = this;
        softPanelClipping = softPanelBaseClippig = softPanel.baseClipRegion;

        //Immediately hide if no notice was set, before showing
        if (currentNotice == null)
        {
            // isHidden starts false, so this Hide actually runs and collapses the panel.
            Hide();
        }
    }

    /// <summary>
    /// Does the animation for hiding and showing
    /// </summary>
    private IEnumerator HideShowCoroutine(bool hide)
    {
        // Height shrinks at 30% of the width speed and the centre moves at half the size change,
        // so the panel collapses toward one corner.
        float speedfactor = 2000f;
        float widthSizeChangeFactor = 0.3f;

        if (hide)
        {
            // Stops once both sides are at or below 100 by 50, then deactivates; a frame with a
            // large deltaTime may overshoot below those limits.
            while (softPanelClipping.z > 100f || softPanelClipping.w > 50f)
            {
                softPanelClipping.z -= Time.deltaTime * speedfactor;
                softPanelClipping.w -= Time.deltaTime * speedfactor * widthSizeChangeFactor;

                softPanelClipping.x -= Time.deltaTime * speedfactor * 0.5f;
                softPanelClipping.y -= Time.deltaTime * speedfactor * 0.5f * widthSizeChangeFactor;

                softPanel.baseClipRegion = softPanelClipping;

                yield return new WaitForEndOfFrame();
            }

            gameObject.SetActive(false);
        }
        else
        {
            tweenGlow.ResetToBeginning();
            tweenGlow.PlayForward();

            // Grows until both sides reach the stored size; the last step may overshoot it.
            while (softPanelClipping.z < softPanelBaseClippig.z || softPanelClipping.w < softPanelBaseClippig.w)
            {
                softPanelClipping.z += Time.deltaTime * speedfactor;
                softPanelClipping.w += Time.deltaTime * speedfactor * widthSizeChangeFactor;

                softPanelClipping.x += Time.deltaTime * 0.5f * speedfactor;
                softPanelClipping.y += Time.deltaTime * 0.5f * speedfactor * widthSizeChangeFactor;

                softPanel.baseClipRegion = softPanelClipping;

                yield return new WaitForEndOfFrame();
            }
        }

    }
}
