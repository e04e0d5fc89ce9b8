namespace Alvario.Modules.CrossPromotion
{
    using System.Collections;
    using UnityEngine;
    using TMPro;

    /// <summary>
    /// The games menu in promo mode: it lists only games whose install still earns a reward, above
    /// a welcome text, and shows a notice when no such game is left. Both texts come from the
    /// server in the player's language.
    /// </summary>
    public class PromoMenu : GamesMenu
    {
        public DescriptionTextList DescriptionTextList = new DescriptionTextList();

        [SerializeField]
        protected TextMeshProUGUI welcomeTextCom;
        [SerializeField]
        protected TextMeshProUGUI emptyTextCom;

        protected override void Awake()
        {
            base.Awake();
            MenuMode = CrossPromotionMenuMode.PromoMenu;
        }

        public override void BuildURLForJSONData()
        {
            StartCoroutine(LoadDescriptionTexts());
            base.BuildURLForJSONData();
        }

        /// <summary>
        /// The texts are fetched once and kept until their JSON is cleared, which the games menu
        /// does after it registered a new install.
        /// </summary>
        protected IEnumerator LoadDescriptionTexts()
        {
            if (string.IsNullOrEmpty(DescriptionTextList.JSON))
            {
                WWW www = new WWW(BaseURL + "crosspromo?mode=texts&lang=" + Language, null, headers);
                yield return www;

                // ProcessJSONData hands the parsed list on to ApplyJSONData, which shows it.
                if (string.IsNullOrEmpty(www.error))
                {
                    ProcessJSONData(DescriptionTextList, www.text);
                }
            }
            else
            {
                ShowDescriptionTexts();
            }
        }

        public override void ApplyJSONData(JSONDataList list)
        {
            if (list == DescriptionTextList)
            {
                ShowDescriptionTexts();
            }
            else
            {
                base.ApplyJSONData(list);
            }
        }

        protected override IEnumerator SetupContent()
        {
            return SetupPromoContent(base.SetupContent());
        }

        /// <summary>
        /// Runs the games setup, then waits one frame so the containers it destroyed are gone
        /// before the empty notice counts what is left.
        /// </summary>
        private IEnumerator SetupPromoContent(IEnumerator gamesSetup)
        {
            while (gamesSetup.MoveNext())
            {
                yield return gamesSetup.Current;
            }
            yield return null;
            ShowDescriptionTexts();
        }

        /// <summary>
        /// The welcome text always shows once loaded; the empty notice only once the setup is
        /// complete and the grid holds no game.
        /// </summary>
        protected void ShowDescriptionTexts()
        {
            DescriptionText texts = DescriptionTextList.Items != null && DescriptionTextList.Items.Count > 0 ? DescriptionTextList.Items[0] : null;

            welcomeTextCom.text = texts != null ? texts.crosspromo_welcome : string.Empty;

            bool showEmpty = texts != null && IsSetupRoutineComplete && GridGO.transform.childCount == 0;
            emptyTextCom.text = showEmpty ? texts.crosspromo_empty : string.Empty;
            emptyTextCom.gameObject.SetActive(showEmpty);
        }
    }
}
