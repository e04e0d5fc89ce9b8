/*
 * Shows one news entry: a header with the date and title under an icon, and a foldable body panel
 * that NewsMenu fills with text and image children in reading order. Text always goes to the
 * current text object; CreateImage adds an image and then starts a new text object, so text added
 * afterwards lands below the image.
 */
namespace Alvario.Modules.CrossPromotion
{
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;

    public class NewsContainer : MonoBehaviour
    {
        // --------------------------------
        // Header
        // --------------------------------

        [SerializeField] protected GameObject iconGO;
        /// <summary>
        /// Filled lazily from iconGO by ImageCom.
        /// </summary>
        protected RawImage imageCom;
        protected string dateString;
        protected string titleString;
        public GameObject HeaderGO;
        protected string headerString;

        // --------------------------------
        // Body
        // --------------------------------

        public GameObject FoldOutButtonGO;
        public GameObject FoldInButtonGO;
        public GameObject BodyPanelGO;
        protected bool isContainerFolded;

        public GameObject TextPrefab;
        /// <summary>
        /// Target of CurrentText; it is created on first access if not set.
        /// </summary>
        protected GameObject currentTextGO;

        public GameObject ImagePrefab;

        // --------------------------------
        // Header
        // --------------------------------

        public RawImage ImageCom
        {
            get
            {
                if (imageCom == null)
                {
                    imageCom = iconGO.GetComponent<RawImage>();
                }
                return imageCom;
            }
        }

        public string DateString
        {
            get
            {
                return dateString;
            }
            set
            {
                dateString = value;
                // Setting the date before the title gives a header with the date and an empty
                // second line; setting the title afterwards completes it.
                HeaderString = DateString + "\n" + TitleString;
            }
        }

        public string TitleString
        {
            get
            {
                return titleString;
            }
            set
            {
                titleString = value;
                HeaderString = DateString + "\n" + TitleString;
            }
        }

        public string HeaderString
        {
            get
            {
                return headerString;
            }
            set
            {
                headerString = value;
                // Requires a TextMeshProUGUI on HeaderGO.
                HeaderGO.GetComponent<TextMeshProUGUI>().text = headerString;
            }
        }

        /// <summary>
        /// The flag starts false and each press flips it; when it is true the body and the fold-in
        /// button are shown, and when it is false only the fold-out button is.
        /// </summary>
        public void _FoldButtonPressed()
        {
            isContainerFolded = !isContainerFolded;
            FoldOutButtonGO.SetActive(!isContainerFolded);
            FoldInButtonGO.SetActive(isContainerFolded);
            BodyPanelGO.SetActive(isContainerFolded);
        }

        // --------------------------------
        // Body
        // --------------------------------

        public void CreateText()
        {
            // New text objects are appended at the end of the body, after every earlier text and
            // image.
            GameObject newText = Instantiate(TextPrefab, BodyPanelGO.transform);

            newText.transform.localScale = Vector3.one;
            CurrentTextGO = newText;
        }

        public GameObject CurrentTextGO
        {
            get
            {
                if (currentTextGO == null)
                {
                    CreateText();
                }
                return currentTextGO;
            }
            protected set
            {
                currentTextGO = value;
            }
        }

        public string CurrentText
        {
            get
            {
                return CurrentTextGO.GetComponent<TextMeshProUGUI>().text;
            }
            set
            {
                CurrentTextGO.GetComponent<TextMeshProUGUI>().text = value;
            }
        }

        /// <summary>
        /// The NewsImage loads its picture in its own OnEnable, so the download starts when the
        /// image is active in the hierarchy. The button is enabled and the overlay set only when a
        /// link url is given.
        /// </summary>
        public void CreateImage(NewsMenu newsMenu, string imageURL, string url, bool showOverlay)
        {
            GameObject newImage = Instantiate(ImagePrefab, BodyPanelGO.transform);

            newImage.transform.localScale = Vector3.one;
            newImage.GetComponent<NewsImage>().NewsMenu = newsMenu;
            newImage.GetComponent<NewsImage>().ImageUrl = imageURL;
            if (!string.IsNullOrEmpty(url))
            {
                newImage.GetComponent<NewsImage>().Url = url;
                newImage.GetComponent<NewsImage>().ButtonCom.enabled = true;
                newImage.GetComponent<NewsImage>().ShowOverlay = showOverlay;
            }
            // Later text goes into this new object, placed below the image.
            CreateText();
        }
    }
}
