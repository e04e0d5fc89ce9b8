// Stand-in for TextMeshPro (TMPro): a text component that keeps its text and colour and knows the
// <link> tags in its text. Nothing is laid out or drawn, so no point on screen is over a link.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>A &lt;link="id"&gt;text&lt;/link&gt; found in a text.</summary>
	public struct TMP_LinkInfo
	{
		private readonly string linkId;
		private readonly string linkText;

		internal TMP_LinkInfo(string linkId, string linkText)
		{
			this.linkId = linkId;
			this.linkText = linkText;
		}

		public string GetLinkID()
		{
			return linkId ?? string.Empty;
		}

	}

	/// <summary>What the text holds; here only its links, in the order they stand in the text.</summary>
	public class TMP_TextInfo
	{
		private static readonly Regex LinkTag = new Regex("<link=(?:\"([^\"]*)\"|'([^']*)'|([^>]*))>(.*?)</link>", RegexOptions.Singleline);

		public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

		internal void Parse(string text)
		{
			List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
			if (!string.IsNullOrEmpty(text))
			{
				foreach (Match m in LinkTag.Matches(text))
				{
					string id = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
					links.Add(new TMP_LinkInfo(id, m.Groups[4].Value));
				}
			}
			linkInfo = links.ToArray();
		}
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		private string content = string.Empty;
		private readonly TMP_TextInfo info = new TMP_TextInfo();

		public string text
		{
			get { return content; }
			set
			{
				content = value ?? string.Empty;
				info.Parse(content);
			}
		}

		public TMP_TextInfo textInfo
		{
			get { return info; }
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public static class TMP_TextUtilities
	{
		/// <summary>
		/// Index into textInfo.linkInfo of the link under the screen point, or -1. The text has no
		/// layout here, so no link is under any point and the answer is always -1.
		/// </summary>
		public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
		{
			return -1;
		}
	}
}
