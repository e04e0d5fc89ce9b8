namespace Alvario.Modules.CrossPromotion
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using UnityEngine.UI;
    using UnityEngine.Networking;
    using UnityEngine.Rendering;

    [System.Serializable]
    public class ImageDescription
    {
        public string app_id;
        public string subdomain;
        public string lang;
        public string orientation;
        public string filename;
        public string link_img;
    }

    [System.Serializable]
    public class DescriptionText : JSONData
    {
        public string crosspromo_welcome;
        public string crosspromo_empty;
    }

    [System.Serializable]
    public class DescriptionTextList : JSONDataList
    {
        public List<DescriptionText> Items;
    }

    [System.Serializable]
    public class NewsArticle : JSONData
    {
        [SerializeField] public string date;
        [SerializeField] public string icon;
        [SerializeField] public string title;
        [SerializeField] public string teaser;
        [SerializeField] public string html;
    }

    [System.Serializable]
    public class NewsArticleList : JSONDataList
    {
        [SerializeField] public List<NewsArticle> Items;
    }
}
