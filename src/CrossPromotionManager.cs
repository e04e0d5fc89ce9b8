/*
 * Shows a cross-promotion popup for players at level 5 or higher. Initialize stores the promotion,
 * then a coroutine on the scene instance waits, downloads the picture and queues the popup on the
 * game-start stack. Promotions linking to "payment" are shown at most once per session, and only
 * after a 300-second delay counted from the first call, tracked by two static fields. Link follows
 * the promotion, and Close clears the data and the texture.
 */
using UnityEngine;

public class CrossPromotionManager : MonoBehaviour
{
    /// <summary>
    /// Time at which a delayed payment promo may show; -1 means the delay has not been started yet.
    /// </summary>
    private static float startUpPromoTimer = -1f;

    private static bool startUpPromoShown;

    private const string LastCrossPromotionPrefKey = "LastCrossPromotion";
    [System.Serializable]
    public class CrossPromotionData
    {
        [SerializeField]
        public int Id;
        [SerializeField]
        public string LastTimeShown;
        public string PicturePath;
        public Color BackgroundColor;
        public string PromoLink;
    }

    private static CrossPromotionManager instance;

    public static CrossPromotionManager.CrossPromotionData ActualCrossPromotionData { get; private set; }
    public static Texture2D BackgroundTexture { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    public static void Initialize(CrossPromotionData crossPromotionData)
    {
        if (GameManager.Player.Level >= 5)
        {
            ActualCrossPromotionData = crossPromotionData;

            // A repeat payment promo after the first display returns here, though the stored data
            // above has already been replaced.
            if (crossPromotionData.PromoLink == "payment")
            {
                if (startUpPromoShown)
                {
                    return;
                }
                else if (!startUpPromoShown && startUpPromoTimer == -1f)
                {
                    startUpPromoTimer = Time.time + 300.0f;
                }
            }

            if (ActualCrossPromotionData != null)
            {
                // Dev servers serve pictures from the game URL and others from the CDN;
                // PicturePath is appended to either.
                string urlToLookAt = NetworkManager.IsDevServer == true
                                   ? NetworkManager.BaseGameURL
                                   : NetworkManager.CDN_URL;
                instance.StartCoroutine(instance.LoadTextureCoroutine(urlToLookAt + ActualCrossPromotionData.PicturePath));
            }
        }
    }

    public static void Close()
    {
        BackgroundTexture = null;
        ActualCrossPromotionData = null;
        if(GameManager.GetGUIElement(typeof(GUICrossPromotion)).gameObject.activeSelf)
            GameManager.GetGUIElement(typeof(GUICrossPromotion)).Close();
    }

    public static void Link()
    {
        if (ActualCrossPromotionData == null)
            return;

        if (string.IsNullOrEmpty(ActualCrossPromotionData.PromoLink))
            return;

        if (ActualCrossPromotionData.PromoLink == "payment")
            GameManager.OpenPaymentWindow();
        else
            Application.OpenURL(ActualCrossPromotionData.PromoLink);

        CrossPromotionManager.Close();
    }

    private System.Collections.IEnumerator LoadTextureCoroutine(string picturePath)
    {
        // Only a started delay that has not yet passed sets startUpPromoShown, so a payment promo
        // counts as shown once its wait ends.
        if (startUpPromoTimer > Time.time)
        {
            while (startUpPromoTimer > Time.time)
            {
                yield return new WaitForFixedUpdate();
            }
            startUpPromoShown = true;
        }

        // Payment promos force other popups closed, while other promos wait until no window is
        // open.
        if (ActualCrossPromotionData.PromoLink == "payment")
        {
            GameManager.ForceCloseAllPopups();
        }
        else
        {
            while (GameManager.IsAnyWindowOpen)
                yield return new WaitForFixedUpdate();
        }

        WWW www = new WWW(picturePath);
        yield return www;

        Texture2D texture = www.texture;
        // On a download error or a missing texture nothing is shown, and BackgroundTexture stays
        // unchanged.
        if (string.IsNullOrEmpty(www.error) && texture != null)
        {
            BackgroundTexture = texture;
            GameManager.GetPopupStack(GameManager.PopupStacks.GameStart).Add(GameManager.GetGUIElement<GUICrossPromotion>(), GameManager.GameInitialized);
        }
    }
}
