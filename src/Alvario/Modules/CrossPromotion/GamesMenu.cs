/*
 * Builds a grid of promoted games from a downloaded list. It also tracks, for each store
 * identifier in PlayerPrefs, whether a promoted game was clicked and then confirmed as installed.
 * BuildURLForJSONData requests the list; ApplyJSONData starts SetupContent, which spawns one
 * PromoContainer per shown game and then runs CheckForInstalledGamesFromPromo. Each PlayerPrefs
 * value moves from absent, to a click hash written by RegisterPromoClick, to a "downloaded" hash
 * written once the server accepts the install. A confirmed install empties the JSON of each direct
 * child of the popup's menus panel that has a PromoMenu or GamesMenu, so those menus reload.
 */
namespace Alvario.Modules.CrossPromotion
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using UnityEngine.Networking;
    using UnityEngine.Rendering;

    public class GamesMenu : CrossPromotionMenu
    {
        /// <summary>
        /// Reward icon URL, taken from the list entry whose id equals the running game's GameID and
        /// applied to every container's reward image after setup.
        /// </summary>
        protected string currencyIconURL;
        protected bool newGameInstalled;
        /// <summary>
        /// Counts the items that pass the mode filter in SetupContent, including those later hidden
        /// because their install is already confirmed.
        /// </summary>
        protected int numberOfInstallableGames;
        /// <summary>
        /// Set by CheckForInstalledGamesFromPromo so that a menu which was inactive at the time
        /// reloads its list in OnEnable.
        /// </summary>
        protected bool refreshJSONOnEnable;

        public GameDescriptionList GameDescriptionList = new GameDescriptionList();
        /// <summary>
        /// Appended to every hash input, so every stored PlayerPrefs value and every hash sent to
        /// the server depends on it; changing it makes values already stored stop matching.
        /// </summary>
        protected string secretHashKey = "YOUR_SECRET_HASH_KEY";

        /// <summary>
        /// On resume (pauseStatus false), rechecks installs, for example after the player returns
        /// from a store page; this is skipped until PopUp is set, because the check reads the
        /// module through it.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (PopUp != null)
            {
                if (!pauseStatus)
                {
                    StartCoroutine(CheckForInstalledGamesFromPromo());
                }
            }
        }

        protected virtual void Awake()
        {
            MenuMode = CrossPromotionMenuMode.GamesMenu;
            LandscapeCellSize = new Vector2(260.0f, 260.0f);
            PortraitCellSize = new Vector2(210.0f, 210.0f);
        }

        /// <summary>
        /// A pending refresh is consumed here, so a menu flagged while inactive reloads once when
        /// shown; an active menu that was flagged reloads right away and keeps the flag, so it
        /// reloads once more on its next enable.
        /// </summary>
        new void OnEnable()
        {
            if (refreshJSONOnEnable)
            {
                refreshJSONOnEnable = false;
                BuildURLForJSONData();
            }
        }

        /// <summary>
        /// Builds a URL such as BaseURL + "crosspromo?os=ios&amp;lang=" + Language; any platform
        /// other than the three listed, such as the editor, asks for the Android list.
        /// </summary>
        public override void BuildURLForJSONData()
        {
            URL = BaseURL + "crosspromo";
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    URL += "?os=android";
                    break;

                case RuntimePlatform.IPhonePlayer:
                    URL += "?os=ios";
                    break;

                case RuntimePlatform.WindowsPlayer:
                    URL += "?os=windows";
                    break;

                default:
                    URL += "?os=android";
                    break;
            }
            URL += "&lang=" + Language;
            StartCoroutine(DownloadJSONData(this, GameDescriptionList, URL, false));
        }

        /// <summary>
        /// Rebuilds the grid from GameDescriptionList, one item per frame. An item with an empty
        /// identifier is skipped, and the item for the running game is never shown but supplies the
        /// currency icon. In GamesMenu mode every other item is shown; in PromoMenu mode only items
        /// with an active promotion and a reward above zero qualify, and of those only the ones
        /// whose install is not yet confirmed by the "downloaded" hash.
        /// </summary>
        protected override IEnumerator SetupContent()
        {
            IsSetupRoutineComplete = false;

            numberOfInstallableGames = 0;

            foreach (Transform item in GridGO.transform)
            {
                // Destroy takes effect at the end of the frame; the yields in the loop below let
                // the old children disappear before the grid is walked again for the currency
                // icon.
                Destroy(item.gameObject);
            }

            for (int i = 0; i < GameDescriptionList.Items.Count; i++)
            {
                if (!string.IsNullOrEmpty(GameDescriptionList.Items[i].identifier))
                {
                    if (GameDescriptionList.Items[i].id != PopUp.CrossPromotionModule.GameID)
                    {
                        if ((MenuMode == CrossPromotionMenuMode.GamesMenu) || ((MenuMode == CrossPromotionMenuMode.PromoMenu) && (GameDescriptionList.Items[i].crosspromotion_active) && (GameDescriptionList.Items[i].crosspromotion_reward > 0)))
                        {
                            // The installed state only decides which button SetButtonType shows;
                            // it does not filter items.
                            bool isAppInstalled = PopUp.CrossPromotionModule.GetComponent<WhatsUpPlugin>().IsAppInstalled(GameDescriptionList.Items[i].identifier);
                            numberOfInstallableGames++;

                            // Passes when the mode is GamesMenu, when no mark exists for the
                            // identifier, or when the mark is anything other than the "downloaded"
                            // hash, such as the click hash from RegisterPromoClick.
                            if ((MenuMode == CrossPromotionMenuMode.GamesMenu) || (!PlayerPrefs.HasKey(GameDescriptionList.Items[i].identifier)) || (PlayerPrefs.GetString(GameDescriptionList.Items[i].identifier) != CalculateHash(PopUp.CrossPromotionModule.UserID.ToString() + PopUp.CrossPromotionModule.GameID.ToString() + GameDescriptionList.Items[i].id.ToString() + secretHashKey + "downloaded")))
                            {
                                PromoContainer promoContainer = SpawnContainer().GetComponent<PromoContainer>();

                                // Only the first image of an item is used; an empty link_img
                                // leaves the container without a picture.
                                if (GameDescriptionList.Items[i].images.Count > 0)
                                {
                                    int j = 0;
                                    if (!string.IsNullOrEmpty(GameDescriptionList.Items[i].images[j].link_img))
                                    {
                                        StartCoroutine(LoadImageFromCacheOrDownload(promoContainer.ImageCom, GameDescriptionList.Items[i].images[j].link_img + "?version=0.0.2"));
                                    }
                                }

                                promoContainer.DescriptionTextString = GameDescriptionList.Items[i].text;
                                promoContainer.StoreURL = GameDescriptionList.Items[i].link_url;
                                promoContainer.GameIdentifier = GameDescriptionList.Items[i].identifier;
                                promoContainer.SetButtonType(isAppInstalled, MenuMode == CrossPromotionMenuMode.PromoMenu);

                                // The banderole shows the reward amount only for an active
                                // promotion with a reward above zero and is hidden in both other
                                // cases; PureGameID is set only for active promotions.
                                if (GameDescriptionList.Items[i].crosspromotion_active)
                                {
                                    if (GameDescriptionList.Items[i].crosspromotion_reward > 0)
                                    {
                                        promoContainer.BanderoleRewardAmountText = GameDescriptionList.Items[i].crosspromotion_reward.ToString();
                                    }
                                    else
                                    {
                                        promoContainer.BanderoleGO.SetActive(false);
                                    }
                                    promoContainer.PureGameID = GameDescriptionList.Items[i].id;
                                }
                                else
                                {
                                    promoContainer.BanderoleGO.SetActive(false);
                                }

                                promoContainer.PromoMenu = this;
                            }
                        }
                    }
                    else
                    {
                        currencyIconURL = GameDescriptionList.Items[i].crosspromotion_currency;
                    }
                }
                // Yields once per item, skipped ones included, so building 20 items spans at least
                // 20 frames.
                yield return null;
            }

            // Runs after all containers exist; containers whose banderole was hidden still get the
            // icon loaded.
            if (!string.IsNullOrEmpty(currencyIconURL))
            {
                foreach (Transform child in GridGO.transform)
                {
                    if (child.GetComponent<PromoContainer>() != null)
                    {
                        StartCoroutine(LoadImageFromCacheOrDownload(child.GetComponent<PromoContainer>().BanderoleRewardAmountImageCom, currencyIconURL));
                    }
                }
            }

            // Started but not awaited, so IsSetupRoutineComplete turns true while install checks
            // may still be running.
            StartCoroutine(CheckForInstalledGamesFromPromo());

            IsSetupRoutineComplete = true;
            Refreshing = false;
        }

        /// <summary>
        /// A list other than GameDescriptionList builds nothing and only marks setup as done.
        /// </summary>
        public override void ApplyJSONData(JSONDataList list)
        {
            if (list == GameDescriptionList)
            {
                SetupRoutine = SetupContent();
                StartCoroutine(SetupRoutine);
            }
            else
            {
                IsSetupRoutineComplete = true;
            }
        }

        public override void UpdateContainerLayout(bool orientationIsLandscape)
        {
            if (GridGO.GetComponent<GridLayoutGroup>() != null)
            {
                // A landscape layout uses 260 by 260 cells and a portrait layout 210 by 210, as
                // set in Awake.
                GridGO.GetComponent<GridLayoutGroup>().cellSize = orientationIsLandscape ? LandscapeCellSize : PortraitCellSize;
            }
        }

        /// <summary>
        /// Finds items that carry the click hash and whose app the plugin now reports as installed,
        /// and registers each one with a POST, one request at a time.
        /// </summary>
        public IEnumerator CheckForInstalledGamesFromPromo()
        {
            newGameInstalled = false;
            for (int i = 0; i < GameDescriptionList.Items.Count; i++)
            {
                // The click hash is built with the same expression as in RegisterPromoClick, so
                // only marks written there match.
                if (PlayerPrefs.HasKey(GameDescriptionList.Items[i].identifier) && (PlayerPrefs.GetString(GameDescriptionList.Items[i].identifier) == CalculateHash((PopUp.CrossPromotionModule.UserID + PopUp.CrossPromotionModule.GameID + GameDescriptionList.Items[i].id) + secretHashKey) && (PopUp.CrossPromotionModule.GetComponent<WhatsUpPlugin>().IsAppInstalled(GameDescriptionList.Items[i].identifier))))
                {
                    WWWForm form = new WWWForm();
                    form.AddField("mode", "registerinstall");
                    form.AddField("userId", PopUp.CrossPromotionModule.UserID);
                    form.AddField("gameId", PopUp.CrossPromotionModule.GameID);
                    form.AddField("targetId", GameDescriptionList.Items[i].id);
                    form.AddField("lang", Language);
                    // This hash joins the ToString values of the three ids with the key, without
                    // the "downloaded" suffix.
                    form.AddField("hash", CalculateHash((PopUp.CrossPromotionModule.UserID.ToString() + PopUp.CrossPromotionModule.GameID.ToString() + GameDescriptionList.Items[i].id.ToString() + secretHashKey)));

                    WWW postRequest = new WWW(BaseURL + "crosspromo", form);
                    yield return postRequest;

                    // Compares the raw response text exactly; any other text, including the same
                    // JSON with extra whitespace, leaves the click mark in place, so the next
                    // check tries again.
                    if ((postRequest.text == "{\"status\":\"OK\"}") || (postRequest.text == "{\"status\":\"ALREADY_INSTALLED\"}"))
                    {
                        // Replacing the click mark with the "downloaded" hash stops this game from
                        // being posted again and hides it from the promo menu in SetupContent.
                        PlayerPrefs.SetString(GameDescriptionList.Items[i].identifier, CalculateHash(PopUp.CrossPromotionModule.UserID.ToString() + PopUp.CrossPromotionModule.GameID.ToString() + GameDescriptionList.Items[i].id.ToString() + secretHashKey + "downloaded"));
                        PlayerPrefs.Save();
                        newGameInstalled = true;
                    }
                }
            }

            // Any confirmed install invalidates the lists of the sibling menus under the popup's
            // menus panel, this one included.
            if (newGameInstalled)
            {
                foreach (Transform child in PopUp.menusPanel.transform)
                {
                    if (child.GetComponent<PromoMenu>() != null)
                    {
                        child.GetComponent<PromoMenu>().DescriptionTextList.JSON = string.Empty;
                    }

                    if (child.GetComponent<GamesMenu>() != null)
                    {
                        child.GetComponent<GamesMenu>().GameDescriptionList.JSON = string.Empty;
                        child.GetComponent<GamesMenu>().refreshJSONOnEnable = true;

                        // Only active menus reload at once; inactive ones wait for OnEnable
                        // through refreshJSONOnEnable.
                        if (child.gameObject.activeInHierarchy)
                        {
                            child.GetComponent<GamesMenu>().BuildURLForJSONData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks that the player followed the store link of a promoted game, in the form
        /// CheckForInstalledGamesFromPromo looks for. A game whose install is registered already
        /// keeps its mark.
        /// </summary>
        public void RegisterPromoClick(int targetGameID, string identifier)
        {
            // With no stored value, GetString returns an empty string, which does not equal the
            // hash, so a first click is stored.
            if (PlayerPrefs.GetString(identifier) == CalculateHash(PopUp.CrossPromotionModule.UserID.ToString() + PopUp.CrossPromotionModule.GameID.ToString() + targetGameID.ToString() + secretHashKey + "downloaded"))
            {
                return;
            }

            // Overwrites any earlier click mark for the same identifier; Save writes it to
            // persistent storage right away, so it survives the player leaving for the store.
            PlayerPrefs.SetString(identifier, CalculateHash((PopUp.CrossPromotionModule.UserID + PopUp.CrossPromotionModule.GameID + targetGameID) + secretHashKey));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Returns the SHA-1 of the input's ASCII bytes as 40 lowercase hex digits: BitConverter
        /// gives pairs such as "0A-FF-.." and the dashes are removed. Characters outside ASCII are
        /// encoded as '?' before hashing.
        /// </summary>
        public string CalculateHash(string inputString)
        {
            System.Security.Cryptography.SHA1 algorithm = System.Security.Cryptography.SHA1.Create();
            byte[] hashedBytes = algorithm.ComputeHash(System.Text.Encoding.ASCII.GetBytes(inputString));
            return System.BitConverter.ToString(hashedBytes).Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// Empty, so this menu ignores appended data.
        /// </summary>
        public override void AddJSONData(JSONDataList list)
        {
        }
    }
}
