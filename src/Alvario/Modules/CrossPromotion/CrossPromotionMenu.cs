/*
 * Base behaviour for one tab of the cross-promotion pop-up. It downloads a JSON array, wraps it so
 * JsonUtility can read it into a list object, and hands that list to subclasses to fill the grid.
 * UpdateContent sets Refreshing and calls the abstract BuildURLForJSONData. DownloadJSONData then
 * fetches new data, reapplies stored data, or just finishes. Refreshing drives the pop-up's
 * loading circle, SecondsUntilRefresh throttles repeat downloads, and IsSetupRoutineComplete shows
 * or hides the grid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using System.Collections;

using TextureActions;
using Languages;
using System.Collections.Generic;

namespace Alvario.Modules.CrossPromotion
{
    public abstract class CrossPromotionMenu : MonoBehaviour
    {
        protected CrossPromotionMenuMode MenuMode;
        public GameObject GridGO;
        public GameObject ContainerPrefab;

        /// <summary>
        /// When the CIRCUS_PROMO_URL environment variable is set it takes priority over
        /// NetworkManager.BaseGameURL; the variable is read again on every access.
        /// </summary>
        protected string BaseURL { get { return System.Environment.GetEnvironmentVariable("CIRCUS_PROMO_URL") ?? NetworkManager.BaseGameURL; } }
        private CultureInfo currentCulture;
        /// <summary>
        /// Sent with each JSON request; image downloads in LoadImageFromCacheOrDownload are made
        /// without them.
        /// </summary>
        protected Dictionary<string, string> headers = new Dictionary<string, string> { { "User-Agent", "Unity" } };

        public GameObject ButtonActiveGO;
        public GameObject ButtonInactiveGO;

        /// <summary>
        /// Backing field for Refreshing; writing it directly skips the loading-circle update.
        /// </summary>
        public bool refreshing = false;
        /// <summary>
        /// DownloadJSONData resets this to the module's RefreshCooldownSeconds after a request.
        /// CrossPromotionPopUp.Update lowers it while it is positive. At zero or below, a new
        /// download is allowed.
        /// </summary>
        public float SecondsUntilRefresh = 0;

        public CrossPromotionPopUp PopUp { get; set; }
        public int MenuIndex { get; protected set; }
        /// <summary>
        /// Set by the pop-up when the user leaves this menu mid-refresh, so the next
        /// DownloadJSONData reapplies the stored list instead of returning empty-handed.
        /// </summary>
        public bool MenuChangedWhileRefreshing { get; set; }

        public Vector2 LandscapeCellSize { get; set; }
        public Vector2 PortraitCellSize { get; set; }

        public enum CrossPromotionMenuMode
        {
            GamesMenu,
            PromoMenu
        }

        public string Language
        {
            get
            {
                return LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower();
            }
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                // Resolved once on first access and then cached, so later system-language changes
                // are not picked up.
                if (this.currentCulture == null)
                {
                    this.currentCulture = LanguageHelper.GetDefaultCultureInfo(Application.systemLanguage);
                }
                return this.currentCulture;
            }
        }

        /// <summary>
        /// Called by UpdateContent after Refreshing has been set to true; implementations decide
        /// the request URL.
        /// </summary>
        public abstract void BuildURLForJSONData();

        private bool isSetupRoutineComplete;
        public string URL { get; set; }

        public bool Refreshing
        {
            get
            {
                return refreshing;
            }
            set
            {
                // true shows the loading circle at 0 fill and false passes 1, which hides it;
                // PopUp must be assigned before this setter runs.
                PopUp.UpdateLoadingCircle(value == false ? 1:0, 0);
                refreshing = value;
            }
        }
        
        /// <summary>
        /// A request is made only if the list has no stored JSON, the cooldown has run out, or
        /// extra news data is being appended. For example, with JSON stored and SecondsUntilRefresh
        /// at 4, nothing is downloaded. The cooldown is read from the menu argument, but the state
        /// written afterwards belongs to this instance.
        /// </summary>
        public IEnumerator DownloadJSONData(CrossPromotionMenu menu, JSONDataList list, string url, bool getAdditionalNewsData = false)
        {
            Debug.Log("DownloadJSONData: " + menu.SecondsUntilRefresh);

            if (string.IsNullOrEmpty(list.JSON) || menu.SecondsUntilRefresh <= 0 || getAdditionalNewsData)
            { 
                WWW www = new WWW(url, null, headers);

                // Polls once per frame until the request completes.
                while (www.isDone == false)
                {
                    yield return null;
                }

                if (string.IsNullOrEmpty(www.error))
                {
                    menu.ProcessJSONData(list, www.text, getAdditionalNewsData);
                }
                else
                {
                    // On error only the loading state is cleared; the list keeps whatever it
                    // already held.
                    Refreshing = false;
                }
                
                // The cooldown restarts after every completed request, failed or not.
                SecondsUntilRefresh = PopUp.CrossPromotionModule.RefreshCooldownSeconds;
            }
            else if (MenuChangedWhileRefreshing)
            {
                MenuChangedWhileRefreshing = false;
                // Reapplies the stored list without downloading, e.g. after returning to this menu
                // before its cooldown ran out.
                ApplyJSONData(list);
            }
            else
            {
                Refreshing = false;
                // Nothing new to fetch: the loading circle is hidden and the grid is made visible.
                IsSetupRoutineComplete = true;
            }
        }
        
        /// <summary>
        /// The raw array is wrapped as {"Items": ...} because JsonUtility cannot parse a top-level
        /// array. A normal load overwrites list and ends in ApplyJSONData. A news append parses
        /// into a separate NewsArticleList, passes it to AddJSONData, adds its items to list, and
        /// returns early without ApplyJSONData.
        /// </summary>
        public void ProcessJSONData(JSONDataList list, string data, bool isAdditionalNewsData = false)
        {
            string JSON = "{\"Items\": " + data + "}";

            if (!isAdditionalNewsData)
            {
                // Stored before parsing, so a later DownloadJSONData sees non-empty JSON even if
                // parsing fails.
                list.JSON = JSON;
            }
            try
            {
                if (!isAdditionalNewsData)
                {
                    // Overwrites fields of the existing object in place, so references to list
                    // held elsewhere stay valid.
                    JsonUtility.FromJsonOverwrite(list.JSON, list);
                }
                else
                {
                    NewsArticleList newList = new NewsArticleList();
                    newList.JSON = JSON;

                    JsonUtility.FromJsonOverwrite(newList.JSON, newList);
                    AddJSONData(newList);
                    (list as NewsArticleList).Items.AddRange(newList.Items);
                    list.JSON = JsonUtility.ToJson((list as NewsArticleList).Items);
                    return;
                }
            }
            catch (System.Exception)
            {

            }

            Debug.Log("ProcessJSONData data: " + data + "list: " + list);
            ApplyJSONData(list);
        }

        public abstract void ApplyJSONData(JSONDataList list);
        public abstract void AddJSONData(JSONDataList list);
        public abstract void UpdateContainerLayout(bool orientationIsLandscape);

        public void UpdateContent()
        {
            // Ignored while a refresh runs, so repeated taps don't start parallel requests.
            if (Refreshing)
            {
                return;
            }

            Refreshing = true;

            BuildURLForJSONData();
        }

        /// <summary>
        /// Toggles the tab button between its active and inactive looks and shows or hides the
        /// menu. On activation IsSetupRoutineComplete becomes false, which hides the grid until
        /// setup finishes.
        /// </summary>
        public void SetMenuActive(bool setActive)
        {
            ButtonActiveGO.SetActive(setActive);
            ButtonInactiveGO.SetActive(!setActive);
            gameObject.SetActive(setActive);
            if (setActive)
            {
                IsSetupRoutineComplete = !setActive;
            }
        }

        public GameObject SpawnContainer()
        {
            // Local scale is reset to 1 after parenting under the grid.
            GameObject newGameContainer = Instantiate(ContainerPrefab, GridGO.transform);
            newGameContainer.transform.localScale = Vector3.one;
            return newGameContainer;
        }
        
        public IEnumerator LoadImageFromCacheOrDownload(RawImage targetImage, string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                Texture2D tex;

                if (PopUp.CrossPromotionModule.TextureCache.TryGetCachedEntity(url, out tex))
                {
                    targetImage.texture = tex;
                }
                else
                {
                    WWW www = new WWW(url);

                    yield return www;

                    if (string.IsNullOrEmpty(www.error))
                    {
                        Texture2D downloadedTexture = www.texture;
                        Texture2D scaledTexture = TextureScale.ScalePoint(downloadedTexture, downloadedTexture.width / 2, downloadedTexture.height / 2);
                        targetImage.texture = scaledTexture;
                        StartCoroutine(CacheImage(www.url, downloadedTexture));
                    }
                }

                // Also runs after a failed download, in which case any texture the image already
                // had is clamped and tinted white.
                if (targetImage.texture != null)
                {
                    targetImage.texture.wrapMode = TextureWrapMode.Clamp;
                    targetImage.color = Color.white; ;
                }
            }
        }

        private IEnumerator CacheImage(string url, Texture2D texture)
        {
            PopUp.CrossPromotionModule.TextureCache.AddToCache(url, texture, null);
            yield return null;
        }

        public virtual IEnumerator SetupRoutine { get; set; }
        protected virtual IEnumerator SetupContent()
        {
            yield return null;
        }

        public bool IsSetupRoutineComplete {
            get
            {
                return isSetupRoutineComplete;
            }
            set
            {
                // SetActive is called only when the grid's active state differs, so true shows the
                // grid and false hides it.
                if(GridGO.activeInHierarchy != value)
                {
                    GridGO.gameObject.SetActive(value);
                }
                isSetupRoutineComplete = value;
            }
        }

        protected virtual void _MenuButtonPressed()
        {
            // The pop-up ignores the press if this menu is already active.
            PopUp._MenuButtonPressed(this);
        }
    }

}
