/*
 * One promoted-game tile. It shows an image, a description, and either a start or a download
 * button, and it animates swapping the image and text areas. _SwitchImageAndText toggles between
 * two layouts and can switch sibling tiles back. In the normal layout a large image sits on top
 * with text below; in the switched layout a small image sits bottom-left with text filling the
 * top. LerpBetweenAnchors then moves both anchors over about a quarter second while fading the
 * text out and back in. The buttons open StoreURL or launch the app named by GameIdentifier.
 */
namespace Alvario.Modules.CrossPromotion
{
    using System.Collections;
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;

    public class GameContainer : MonoBehaviour
    {
        /// <summary>
        /// true while the switched layout, with text on top, is shown.
        /// </summary>
        protected bool switchImageAndTextAnchors;

        protected Color tempColor;

        public Vector2 imageStartAnchorsMin;
        public Vector2 imageStartAnchorsMax;
        public Vector2 imageTargetAnchorsMin;
        public Vector2 imageTargetAnchorsMax;

        protected Vector2 textStartAnchorsMin;
        protected Vector2 textStartAnchorsMax;
        protected Vector2 textTargetAnchorsMin;
        protected Vector2 textTargetAnchorsMax;
        
        [SerializeField]
        protected RawImage imageCom;
        [SerializeField]
        protected TMPro.TextMeshProUGUI textCom;
        protected string descriptionTextString;

        public GameObject StartGameButtonGO;
        public GameObject DownloadGameButtonGO;

        /// <summary>
        /// Animation progress from 0 to 1; 1 means no animation is running.
        /// </summary>
        public float switchPercent = 1f;
        /// <summary>
        /// At 4 per second a full swap takes about 0.25 seconds.
        /// </summary>
        protected float switchPercentPerSecond = 4f;

        protected Vector2 imageNormalAnchorsMin = new Vector2(0.03f, 0.27f);
        protected Vector2 imageNormalAnchorsMax = new Vector2(0.97f, 0.97f);

        protected Vector2 imageSwitchedAnchorsMin = new Vector2(0.03f, 0.05f);
        protected Vector2 imageSwitchedAnchorsMax = new Vector2(0.3f, 0.25f);

        protected Vector2 textNormalAnchorsMin = new Vector2(0.03f, 0.03f);
        protected Vector2 textNormalAnchorsMax = new Vector2(0.76f, 0.26f);

        protected Vector2 textSwitchedAnchorsMin = new Vector2(0.03f, 0.27f);
        protected Vector2 textSwitchedAnchorsMax = new Vector2(0.97f, 0.97f);

        protected string storeURL = string.Empty;

        public enum ButtonType { start, download}

        public void _SwitchImageAndText(bool switchBackOtherContainers)
        {
            switchImageAndTextAnchors = !switchImageAndTextAnchors;

            // Start anchors are the layout being left and target anchors the one being entered.
            // For example, toggling to switched moves the image from the large normal rectangle to
            // the small bottom-left one.
            imageStartAnchorsMin = !switchImageAndTextAnchors ? imageSwitchedAnchorsMin : imageNormalAnchorsMin;
            imageStartAnchorsMax = !switchImageAndTextAnchors ? imageSwitchedAnchorsMax : imageNormalAnchorsMax;
            imageTargetAnchorsMin = switchImageAndTextAnchors ? imageSwitchedAnchorsMin : imageNormalAnchorsMin;
            imageTargetAnchorsMax = switchImageAndTextAnchors ? imageSwitchedAnchorsMax : imageNormalAnchorsMax;

            textStartAnchorsMin = !switchImageAndTextAnchors ? textSwitchedAnchorsMin : textNormalAnchorsMin;
            textStartAnchorsMax = !switchImageAndTextAnchors ? textSwitchedAnchorsMax : textNormalAnchorsMax;
            textTargetAnchorsMin = switchImageAndTextAnchors ? textSwitchedAnchorsMin : textNormalAnchorsMin;
            textTargetAnchorsMax = switchImageAndTextAnchors ? textSwitchedAnchorsMax : textNormalAnchorsMax;

            if (switchBackOtherContainers == true)
            {
                // Keeps at most one sibling switched. Each switched sibling is toggled back with
                // false so it doesn't run this loop itself. Every sibling must carry a
                // GameContainer.
                for (int i = 0; i < this.transform.parent.childCount; i++)
                {
                    if (this.transform.parent.GetChild(i) != this.transform)
                    {
                        if (this.transform.parent.GetChild(i).GetComponent<GameContainer>().switchImageAndTextAnchors == true)
                        {
                            this.transform.parent.GetChild(i).GetComponent<GameContainer>()._SwitchImageAndText(false);
                        }
                    }
                }
            }

            // From idle (1) this becomes 0 and a full animation runs. Pressed mid-animation at
            // 0.3, it becomes 0.7, and the reversed lerp starts from the same position.
            switchPercent = Mathf.Abs(1f - switchPercent);
            StartCoroutine(LerpBetweenAnchors());
        }

        public IEnumerator LerpBetweenAnchors()
        {
            // Keeps the text's RGB; only alpha is changed below.
            tempColor = TextCom.color;

            // Progress can overshoot 1 on the last frame; Vector2.Lerp clamps t, so the anchors
            // land exactly on the target.
            while (switchPercent < 1f)
            {
                switchPercent += Time.deltaTime * switchPercentPerSecond;

                ImageCom.rectTransform.anchorMin = Vector2.Lerp(imageStartAnchorsMin, imageTargetAnchorsMin, switchPercent);
                ImageCom.rectTransform.anchorMax = Vector2.Lerp(imageStartAnchorsMax, imageTargetAnchorsMax, switchPercent);

                TextCom.rectTransform.anchorMin = Vector2.Lerp(textStartAnchorsMin, textTargetAnchorsMin, switchPercent);
                TextCom.rectTransform.anchorMax = Vector2.Lerp(textStartAnchorsMax, textTargetAnchorsMax, switchPercent);

                // Alpha falls from 1 to 0 over the first half and climbs back to 1 over the
                // second: 0.5 at a quarter, 0 at half, 0.5 at three quarters.
                if (switchPercent < 0.5f)
                {
                    tempColor.a = Mathf.Lerp(1f, 0f, switchPercent*2); 
                    TextCom.color = tempColor;
                }
                else
                {
                    tempColor.a = Mathf.Lerp(1f, 0f, (1f - switchPercent) * 2);
                    TextCom.color = tempColor;
                }
                yield return null;
            }
        }

        public RawImage ImageCom
        {
            get
            {
                return imageCom;
            }
        }

        public TMPro.TextMeshProUGUI TextCom
        {
            get
            {
                return textCom;
            }
        }

        /// <summary>
        /// Write-only; setting it also updates the displayed text.
        /// </summary>
        public string DescriptionTextString
        {
            set
            {
                descriptionTextString = value;
                TextCom.text = descriptionTextString;
            }
        }

        /// <summary>
        /// true shows the start button, false the download button.
        /// </summary>
        public void SetButtonType(bool installed)
        {
            StartGameButtonGO.SetActive(installed);
            DownloadGameButtonGO.SetActive(!installed);
        }

        public string StoreURL
        {
            get
            {
                return storeURL;
            }

            set
            {
                storeURL = value;
            }
        }

        public void SetURL(string url)
        {
            StoreURL = url;
        }

        public string GameIdentifier { get; set; }

        public virtual void _DownloadButtonPressed()
        {
            OpenStorePage();
        }

        public void _StartButtonPressed()
        {
            // Requires the plugin component on this same object; GameIdentifier tells it which app
            // to launch.
            GetComponent<WhatsUpPlugin>().LaunchApp(GameIdentifier);
        }

        public void OpenStorePage()
        {
            Application.OpenURL(StoreURL);
        }
    }
}
