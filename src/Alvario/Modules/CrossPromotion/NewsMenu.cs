/*
 * Declares the serializable JSON shapes for cross-promotion descriptions and news, and a NewsMenu
 * that turns downloaded news articles into NewsContainer entries. BuildURLForJSONData asks for a
 * first page of ten articles or, when the player holds a drag at the bottom of the list, for one
 * more; ApplyJSONData rebuilds the list through SetupContent, and AddJSONData appends. Each
 * article's html is parsed as XML and walked node by node into TextMeshPro rich text, images and
 * video thumbnails. The shared tempContainer field names the container that AddText and AddImage
 * write to, so it must be set before a document is walked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Xml;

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

namespace Alvario.Modules.CrossPromotion
{
	public class NewsMenu : CrossPromotionMenu, IBeginDragHandler, IEndDragHandler, IDragHandler
	{
        /// <summary>
        /// Page size of a full load; a load-more request always asks for one article.
        /// </summary>
        private static int NewsLimit = 10;

        /// <summary>
        /// Zero means a full reload; otherwise it is the offset of the next article to fetch.
        /// AddJSONData sets it back to zero.
        /// </summary>
        private int newsStartIndex = 0;

        /// <summary>
        /// Passed to DownloadJSONData once and then cleared, so only the request started from
        /// OnEndDrag carries it.
        /// </summary>
        private bool getAdditionalNewsData = false;

        protected NewsArticleList newsArticleList = new NewsArticleList();

        /// <summary>
        /// Containers whose html failed to parse. Only SetupContent destroys them, so entries
        /// queued during AddJSONData stay until the next full setup.
        /// </summary>
        protected List<NewsContainer> corruptedNewsContainers = new List<NewsContainer>();

        protected XmlDocument xmlDoc;

        protected XmlNodeList rootNodeList;

        protected XmlNodeList childNodeList;

        /// <summary>
        /// Container that AddText and AddImage write to; set by SetupNewsArticle and
        /// ProcessXMLCode.
        /// </summary>
        protected NewsContainer tempContainer;

        /// <summary>
        /// Set when a layout update is requested while inactive; consumed in OnEnable.
        /// </summary>
        protected bool updateContainerLayoutOnEnable = false;

        private ScrollRect scrollRect;

        /// <summary>
        /// True while a drag rests at the bottom; OnDrag uses it to start the hold timer only once
        /// per arrival.
        /// </summary>
        private bool showLoadMoreIndicator = false;
        private float beginHoldTime       = 0.0f;


		/// <summary>
		/// Looks up the popup's ScrollRect here; the drag handlers below rely on it having been
		/// found.
		/// </summary>
		void OnEnable()
		{
            if (updateContainerLayoutOnEnable)
            {
                UpdateContainerLayout(true);
                updateContainerLayoutOnEnable = false;
            }

            if (scrollRect == null && PopUp != null)
            {
                scrollRect = PopUp.GetComponentInChildren<ScrollRect>();
            }
        }


        /// <summary>
        /// Drags on the menu are passed on to the popup's ScrollRect so the list still scrolls.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            scrollRect.OnBeginDrag(eventData);
        }


        /// <summary>
        /// A load-more request needs all of the following: a hold at the bottom of at least 0.25
        /// seconds, this menu active, the list still at the bottom, no refresh running, and setup
        /// finished. With 10 articles shown, the request uses start 10 and limit 1.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            scrollRect.OnEndDrag(eventData);

            float holdDuration = Time.time - beginHoldTime;
            Debug.Log( $"verticalNormalizedPosition {scrollRect.verticalNormalizedPosition}" );
            Debug.Log( $"click duration {holdDuration}" );

            if (holdDuration < 0.25f)
                return;
            if (!isActiveAndEnabled)
                return;
            if (scrollRect.verticalNormalizedPosition > 0.0f)
                return;
            if (Refreshing)
                return;
            if (!IsSetupRoutineComplete)
                return;
            showLoadMoreIndicator = false;
            getAdditionalNewsData = true;
            newsStartIndex = newsArticleList.Items.Count;
            BuildURLForJSONData();
        }


        public void OnDrag(PointerEventData eventData)
        {
            scrollRect.OnDrag(eventData);
            // The hold timer starts when the bottom is reached while the indicator flag is off,
            // and the flag is only cleared once the list leaves the bottom.
            if (scrollRect.verticalNormalizedPosition <= 0.0f && !showLoadMoreIndicator)
            {
                beginHoldTime = Time.time;
                showLoadMoreIndicator = true;
            }
            else if (scrollRect.verticalNormalizedPosition > 0.0f)
            {
                showLoadMoreIndicator = false;
            }
        }


		void Update()
		{
		}

        /// <summary>
        /// For a first load with Language "en", the URL ends in
        /// mobilenews?lang=en&amp;limit=10&amp;start=0. A full load clears IsSetupRoutineComplete
        /// while a load-more leaves it true; both set Refreshing, which blocks another load-more
        /// until the data is applied.
        /// </summary>
        public override void BuildURLForJSONData()
        {
            int jsonDataLimit = newsStartIndex == 0 ? NewsLimit : 1;
            IsSetupRoutineComplete = newsStartIndex == 0 ? false : true;
            Refreshing = true;
            URL = BaseURL + "mobilenews?lang="+ Language + "&limit=" + jsonDataLimit + "&start=" + newsStartIndex;
            StartCoroutine(DownloadJSONData(this, newsArticleList, URL, getAdditionalNewsData));
            getAdditionalNewsData = false;
        }

        /// <summary>
        /// Builds one article per frame from newsArticleList, then destroys the containers whose
        /// html could not be parsed and clears the busy flags.
        /// </summary>
        protected override IEnumerator SetupContent()
        {
            for (int i = 0; i < newsArticleList.Items.Count; i++)
            {
                SetupNewsArticle(newsArticleList.Items [i]);
                yield return null;
            }

            // Destroyed only after every article is built, since ProcessXMLCode queues a container
            // partway through building it.
            while(corruptedNewsContainers.Count > 0)
            {
                tempContainer = corruptedNewsContainers[0];
                corruptedNewsContainers.Remove(corruptedNewsContainers[0]);
                Destroy(tempContainer.gameObject);
            }

            Refreshing = false;
            IsSetupRoutineComplete = true;
        }

        /// <summary>
        /// Icon, date, bold title and bold teaser line are set before the html, so the teaser is
        /// the first text in the body.
        /// </summary>
        void SetupNewsArticle(NewsArticle article)
        {
            tempContainer = SpawnContainer().GetComponent<NewsContainer>();
            StartCoroutine(LoadImageFromCacheOrDownload(tempContainer.ImageCom, article.icon));

            try
            {
                // DateTime.Parse uses the thread culture, and a date it cannot read is shown as
                // the raw string. The "f" format gives the long date with short time in
                // CurrentCulture.
                DateTime dateTime   = DateTime.Parse(article.date);
                tempContainer.DateString    = dateTime.ToString("f", CurrentCulture);
            }
            catch
            {
                tempContainer.DateString = article.date;
            }

            tempContainer.TitleString   = "<b>" + article.title + "</b>";
            AddText("<b>" + article.teaser + "</b>" + "\n");

            ProcessXMLCode(tempContainer, article.html);
        }

        /// <summary>
        /// Ignores the passed list and rebuilds everything from newsArticleList after removing the
        /// old containers.
        /// </summary>
        public override void ApplyJSONData(JSONDataList list)
		{
            foreach (Transform child in GridGO.transform)
                Destroy(child.gameObject);
            SetupRoutine = SetupContent();
            StartCoroutine(SetupRoutine);
        }

        /// <summary>
        /// list must be a NewsArticleList. Articles are built within one frame; the canvas is then
        /// forced to lay out before and after scrolling to the bottom (position 0), so the new
        /// entries are measured and stay in view.
        /// </summary>
        public override void AddJSONData(JSONDataList list)
        {
            Refreshing = true;
            for (int i = 0; i < (list as NewsArticleList).Items.Count; i++)
            {
                NewsArticle newsArticle = (list as NewsArticleList).Items[i];
                SetupNewsArticle(newsArticle);
            }
            newsStartIndex = 0;
            Refreshing = false;
            IsSetupRoutineComplete = true;

            Canvas.ForceUpdateCanvases();
            scrollRect.verticalNormalizedPosition = 0;
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// The html must be well-formed XML: "&lt;article&gt;A&lt;br/&gt;&lt;/article&gt;" loads,
        /// while an unclosed br throws and the container is queued for removal. Only content under
        /// article elements is rendered.
        /// </summary>
        public void ProcessXMLCode(NewsContainer newsContainer, string xmlString)
        {
            tempContainer = newsContainer;
            xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(xmlString);
                rootNodeList = xmlDoc.GetElementsByTagName("article");
            }
            catch (Exception)
            {
                corruptedNewsContainers.Add(newsContainer);
                return;
            }
            foreach (XmlNode node in rootNodeList)
                ProcessXMLCodeRecursively(node);
        }

        /// <summary>
        /// Elements with children are walked in order, and input, o and w elements are dropped with
        /// their content. Among leaves, text nodes become rich text wrapped in their ancestors'
        /// tags, br becomes a newline, iframe a video thumbnail, and img an image linked to the
        /// nearest a ancestor; other empty elements and comments add nothing.
        /// </summary>
        public void ProcessXMLCodeRecursively(XmlNode node)
        {
            if (node.HasChildNodes)
            {
                switch (node.Name)
                {
                    default:
                        foreach (XmlNode tempNode in node.ChildNodes)
                            ProcessXMLCodeRecursively(tempNode);
                        break;
                    case "input":
                    case "o":
                        break;
                    case "td":
                        if (node.HasChildNodes)
                            foreach (XmlNode tempNode in node.ChildNodes)
                                ProcessXMLCodeRecursively(tempNode);
                        break;
                    case "w":
                        break;
                }
            }
            else if (!node.Name.Contains("#comment"))
            {
                switch (node.Name)
                {
                    case "#text":
                        // Each text node carries its own opening and closing tags, since an image
                        // between two texts splits them into separate text objects.
                        AddText(GetAncestorTagsHalf(node, true, 0) + node.InnerText + GetAncestorTagsHalf(node, false, 0));
                        break;
                    case "br":
                        AddText("\n");
                        break;
                    case "iframe":
                        AddVideo(node);
                        break;
                    case "img":
                        if (GetAncestorXMLNodeWithName(node.ParentNode, "a") != null)
                            AddImage(GetImageUrl(node),
                                     GetLinkUrl(GetAncestorXMLNodeWithName(node.ParentNode, "a")), false);
                        else
                            AddImage(GetImageUrl(node), string.Empty, false);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the opening prefix or closing suffix for a node by climbing ancestors while the
        /// node is the first (or last) child, or while the sibling on that side is an image. For
        /// &lt;article&gt;&lt;p&gt;&lt;b&gt;Hi&lt;/b&gt;&lt;/p&gt;&lt;/article&gt;, Hi is wrapped
        /// as a newline, &lt;b&gt;, Hi, &lt;/b&gt;, newline: b and p are first and last children,
        /// so both are climbed, and p, reached with level 2, adds the newlines.
        /// </summary>
        public string GetAncestorTagsHalf(XmlNode node, bool opening, int level)
        {
            string end = GetTagHalf(node, opening, (opening && IsFirstXMLNode(node) || !opening && IsLastXMLNode(node)) ? 2 : level);
            return (opening && HasParentXMLNode(node) && (IsFirstXMLNode(node) || (!IsFirstXMLNode(node) && IsImage(node.PreviousSibling))) ? GetAncestorTagsHalf(node.ParentNode, opening, level+1) : string.Empty) +
                   end +
                   (!opening && HasParentXMLNode(node) && (IsLastXMLNode(node) || (!IsLastXMLNode(node) && IsImage(node.NextSibling))) ? GetAncestorTagsHalf(node.ParentNode, opening, level+1) : string.Empty);
        }

        /// <summary>
        /// Maps one element to the TextMeshPro rich-text half it opens or closes; elements not
        /// listed here, and structural ones such as article, span and tbody, add nothing. The block
        /// elements p, div, code and blockquote add a newline only when level is above zero.
        /// </summary>
        public string GetTagHalf(XmlNode node, bool opening, int level)
        {
            switch (node.Name)
			{
                case "#document":
                case "#text":
                    return string.Empty;

                case "a":
                    return opening? "<link=" + GetLinkUrl(node) + "><color=\"blue\">" : "</color></link>";

                case "article":
                    return string.Empty;
                    
                case "b":
                    return opening ? "<b>" : "</b>";
                    
                case "blockquote":
                    return level > 0 ? "\n" : string.Empty;
                    
                case "center":
                    return opening ? "<align=\"center\">" : "</align>";
                    
                case "code":
                    return level > 0 ? "\n" : string.Empty;
                    
                case "dd":
                    return (opening) ? "<space=15em>" : string.Empty;
                    
                case "div":
                    return level > 0 ? "\n" : string.Empty;

                case "dl":
                    return opening ? "\n" : string.Empty;

                case "dt":
                    return opening? (IsFirstXMLNode(node)? string.Empty: "\n") : string.Empty;

                case "em":
                    return opening? "<i>" : "</i>";

                case "font":
                    return opening ? (node.Attributes["color"] != null ? "<color=\"" + node.Attributes["color"].Value + "\">" : string.Empty) : (node.Attributes["color"] != null ? "</color>" : string.Empty);

				case "h1":
					return opening? "<size=26><b>" : "</b></size>";

				case "h2":
					return opening? "<size=25><b>" : "</b></size>";

				case "h3":
					return opening? "<size=24><b>" : "</b></size>";

				case "h4":
					return opening? "<size=23><b>" : "</b></size>";

				case "h5":
					return opening? "<size=22><b>" : "</b></size>";

				case "h6":
					return opening? "<size=21><b>" : "</b></size>";

                case "i":
					return opening ? "<i>" : "</i>";

				case "li":
					// Numbered items are padded so the numbers line up: with 12 items, item 3 gets
					// a 7.3em space (5 plus 2.3 per missing digit), then "3.", an indent of 10em
					// per list depth, and a further 2em space because the count has two digits.
					// With 9 items no padding is added.
					if (node.ParentNode.Name == "ol")
						return opening ? "<space=" + (5 + 2.3f * (node.ParentNode.ChildNodes.Count.ToString().Length - GetXMLNodeIndex(node).ToString().Length)) + "em><b>" + GetXMLNodeIndex(node) + ".</b><indent=" + 10 * GetXMLNodeListDepth(node) + "em>" +
						                 (2 * node.ParentNode.ChildNodes.Count.ToString().Length - 2 > 0 ? "<space=" + (2 * node.ParentNode.ChildNodes.Count.ToString().Length - 2) + "em>" : string.Empty) :
                                           "</indent>" + (IsLastXMLNode(node) ? string.Empty : "\n");
					else if (node.ParentNode.Name == "ul")
						return opening ? "<space=5em><b>-</b><indent=" + 10 * GetXMLNodeListDepth(node) + "em>" : "</indent>" + (IsLastXMLNode(node) ? string.Empty : "\n");
					else
						return string.Empty;

				case "ol":
					return opening ? "\n" : string.Empty;

				case "p":
					return level > 0 ? "\n" : string.Empty;

                case "pre":
					return string.Empty;

				case "span":
					return string.Empty;
                    
                case "strike":
                    return opening? "<s>" : "</s>";

				case "strong":
                    return opening ? "<b>" : "</b>";

                case "table":
					// An empty table adds nothing; a row or cell starts a new line unless it is
					// the first or is empty.
					return (opening && node.HasChildNodes) ? "\n" : string.Empty;

				case "tbody":
					return string.Empty;
                    
                case "td":
					return opening? ((IsFirstXMLNode(node)||!node.HasChildNodes)? string.Empty: "\n") : string.Empty;

				case "thead":
					return string.Empty;
                    
                case "tr":
					return opening? ((IsFirstXMLNode(node)||!node.HasChildNodes)? string.Empty: "\n") : string.Empty;

                case "u":
                    return opening ? "<u>" : "</u>";

				case "ul":
                    return opening ? "\n" : string.Empty;

				default:
					return string.Empty;
			}
        }

        /// <summary>
        /// Appends to the container's current text object, which is created on first use; does
        /// nothing when no container is set.
        /// </summary>
        public void AddText(string text)
		{
			if (tempContainer != null)
                tempContainer.CurrentText += text;
        }

        /// <summary>
        /// The newline closes the current text before the image, and the image then starts a new
        /// text object for the text that follows.
        /// </summary>
        public void AddImage(string imageURL, string url, bool showOverlay)
        {
			if (tempContainer != null)
			{
                AddText("\n");
                tempContainer.CreateImage(this, imageURL, url, showOverlay);   
			}
        }

        public void AddVideo(XmlNode node)
        {
            if (node.Attributes["src"] != null)
            {
                string url = node.Attributes["src"].Value;
                if (!url.Contains("https"))
                {
                    if (url.Contains("http"))
                        url.Replace("http", "https");
                    else
                    {
                        if (url.Contains("//www."))
                            url = "https:" + url;
                        else if (url.Contains("www."))
                            url = "https://" + url;
                        else
                            url = "https://www." + url;
                    }
                }
                // A src that is no valid address adds no image.
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host))
                {
                    string[] domainNames = uri.Host.Split('.');
                    Array.Reverse(domainNames);
                    if (domainNames[1] == "youtube" || (domainNames[1] == "youtu" && domainNames[0] == "be"))
                    {
                        // For watch?v=abc&t=5, the pair v=abc gives the id abc; the thumbnail
                        // links to the original src and shows the overlay.
                        if (!string.IsNullOrEmpty(uri.Query))
                        {
                            var querys = uri.Query.Substring(uri.Query.IndexOf('?') + 1);
                            var querystrings = querys.Split('&');
                            foreach (var querystring in querystrings)
                            {
                                var querykeyValue = querystring.Split('=');
                                if (querykeyValue.Length == 2 && querykeyValue[0] == "v")
                                {
                                    AddImage("https://img.youtube.com/vi/" + querykeyValue[1] + "/maxresdefault.jpg", node.Attributes["src"].Value, true);
                                    return;
                                }
                            }
                        }
                        // Without a v query value, the last path segment is taken as the id, as
                        // in /embed/ID.
                        AddImage("https://img.youtube.com/vi/" + uri.Segments[uri.Segments.Length - 1] + "/maxresdefault.jpg", node.Attributes["src"].Value, true);
                    }
                }
            }
        }

        /// <summary>
        /// The orientation is not used; an inactive menu defers the work to OnEnable, because a
        /// coroutine cannot start on an inactive object.
        /// </summary>
        public override void UpdateContainerLayout(bool orientationIsLandscape)
		{
            if (gameObject.activeInHierarchy)
                StartCoroutine(UpdateContainerLayoutHelper());
            else
                updateContainerLayoutOnEnable = true;
        }

        /// <summary>
        /// Waits one frame so the layout is rebuilt before FixAspectRatio reads each image's rect
        /// width. It runs only with a VerticalLayoutGroup on the grid and only for bodies that are
        /// shown, and it expects every grid child to have a NewsContainer.
        /// </summary>
        protected IEnumerator UpdateContainerLayoutHelper()
        {
            yield return null;

            if (GridGO.GetComponent<VerticalLayoutGroup>() != null)
                foreach (Transform tempContainer in GridGO.transform)
                    if (tempContainer.GetComponent<NewsContainer>().BodyPanelGO.activeInHierarchy)
                        foreach (Transform child in tempContainer.GetComponent<NewsContainer>().BodyPanelGO.transform)
                            if (child.GetComponent<NewsImage>() != null)
                                child.GetComponent<NewsImage>().FixAspectRatio();
        }

        /// <summary>
        /// Checks the node itself first, then each ancestor; returns null after the document root.
        /// </summary>
        public XmlNode GetAncestorXMLNodeWithName(XmlNode node, string name)
        {
            if (node.Name == name)
                return node;
            else if (HasParentXMLNode(node))
                return GetAncestorXMLNodeWithName(node.ParentNode, name);
            else
                return null;
        }

        /// <summary>
        /// Counts list levels by stepping up two nodes at a time (from li, past its list, to the
        /// enclosing item): an li in a top-level list inside a p gives 1, and an li in a list
        /// nested inside such an li gives 2.
        /// </summary>
        public int GetXMLNodeListDepth(XmlNode node)
        {
            return (GetAncestorXMLNodeWithName(node, "ol") == null && GetAncestorXMLNodeWithName(node, "ul") == null) ? 0 : ((HasParentXMLNode(node) && HasParentXMLNode(node.ParentNode)) ? 1 + GetXMLNodeListDepth(node.ParentNode.ParentNode) : 0);
        }

        public bool IsFirstXMLNode(XmlNode node)
        {
            return node.PreviousSibling == null;
        }

        public bool IsLastXMLNode(XmlNode node)
        {
            return node.NextSibling == null;
        }

        /// <summary>
        /// One-based position among all siblings, counting any node before it: the third li gives
        /// 3.
        /// </summary>
        public int GetXMLNodeIndex(XmlNode node)
        {
            return IsFirstXMLNode(node) ? 1 : 1 + GetXMLNodeIndex(node.PreviousSibling);
        }

        public bool HasParentXMLNode(XmlNode node)
        {
            return node.ParentNode != null;
        }

        public bool IsImage(XmlNode node)
        {
            return node.Name == "img";
        }

        public string GetImageUrl(XmlNode node)
        {
            return node.Attributes["src"] != null ? node.Attributes["src"].Value : string.Empty;
        }

        public string GetLinkUrl(XmlNode node)
        {
            return node.Attributes["href"] != null ? node.Attributes["href"].Value : string.Empty;
        }
	}
}
