/*
 * Shows a caption in a legacy UI Text and opens its stored URL when pressed, doing nothing while
 * the URL is null or empty.
 */
namespace Alvario.Modules.CrossPromotion
{
    using UnityEngine;
    using TMPro;
    using UnityEngine.UI;

    public class NewsLinkButton : MonoBehaviour
    {
        public GameObject textGO;

        public void SetText(string text)
        {
            textGO.GetComponent<Text>().text = text;
        }

        public string Url { get; set; }

        public void SetURL(string url)
        {
            Url = url;
        }

        public void _NewsLinkButtonPressed()
        {
            if (!string.IsNullOrEmpty(Url))
            {
                Application.OpenURL(Url);
            }
        }
    }
}
