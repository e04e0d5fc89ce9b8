/*
 * Shows one picture inside a news body: it downloads its image through NewsMenu's cache when
 * enabled, sizes itself to the texture's aspect ratio, and opens a link when its button is
 * pressed.
 */
namespace Alvario.Modules.CrossPromotion
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using UnityEngine.Networking;
    using UnityEngine.Rendering;

    public class NewsImage : MonoBehaviour
    {
        [SerializeField] protected LayoutElement layoutEleCom;
        [SerializeField] protected RawImage imageCom;
        public GameObject OverlayPrefab;
        public NewsMenu NewsMenu { get; set; }

        public LayoutElement LayoutEleCom
        {
            get
            {
                return layoutEleCom;
            }
        }

        public RawImage ImageCom
        {
            get
            {
                return imageCom;
            }
        }

        public string ImageUrl { get; set; }

        public Button ButtonCom
        {
            get
            {
                return GetComponent<Button>();
            }
        }

        public string Url { get; set; }

        /// <summary>
        /// Write-only: true adds an overlay instance over the image each time it is set, while
        /// false does nothing.
        /// </summary>
        public bool ShowOverlay
        {
            set
            {
                if (value)
                {
                    GameObject newImage = Instantiate(OverlayPrefab, LayoutEleCom.transform);
                    newImage.transform.localScale = Vector3.one;
                }
            }
        }

        /// <summary>
        /// StartCoroutine runs LoadImage up to its first yield, which reads ImageUrl before the URL
        /// is cleared here; clearing it keeps later enables from downloading again.
        /// </summary>
        void OnEnable()
        {
            if (!string.IsNullOrEmpty(ImageUrl))
            {
                StartCoroutine(LoadImage());
                ImageUrl = string.Empty;
            }
        }

        public void _ButtonPressed()
        {
            // An empty Url still reaches OpenURL; only null is skipped.
            if (Url != null)
            {
                Application.OpenURL(Url);
            }
        }

        public IEnumerator LoadImage()
        {
            yield return StartCoroutine(NewsMenu.LoadImageFromCacheOrDownload(ImageCom, ImageUrl));
            FixAspectRatio();
        }

        /// <summary>
        /// Width is the smaller of the texture width and this object's rect width, and height keeps
        /// the texture's ratio: a 1280 by 720 texture in a 600-wide rect gets 600 by 337.5. Both
        /// the serialized LayoutElement and the one on this object are set.
        /// </summary>
        public void FixAspectRatio()
        {
            if ((ImageCom != null) && (ImageCom.texture != null))
            {
                LayoutElement layoutEle = GetComponent<LayoutElement>();
                float minValue = ImageCom.texture.width;
                float maxValue = GetComponent<RectTransform>().rect.width;
                minValue = Mathf.Min(minValue, maxValue);
                LayoutEleCom.preferredWidth = minValue;
                layoutEle.preferredWidth = minValue;

                layoutEle = GetComponent<LayoutElement>();
                minValue = LayoutEleCom.preferredWidth * (ImageCom.texture.height / (float)ImageCom.texture.width);
                LayoutEleCom.preferredHeight = minValue;
                layoutEle.preferredHeight = minValue;
            }
        }
    }
}
