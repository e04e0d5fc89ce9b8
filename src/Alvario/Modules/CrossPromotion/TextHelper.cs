/*
 * Opens the link ID of the TextMeshPro link under the pointer when this text is clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace Alvario.Modules.CrossPromotion
{
	public class TextHelper : MonoBehaviour, IPointerClickHandler
	{
		private Canvas m_Canvas;
		private Camera m_Camera;
		private TMP_LinkInfo linkInfo;

        public TextMeshProUGUI M_TextMeshPro { get { return GetComponent<TextMeshProUGUI>(); } }

		void Awake()
		{
			m_Canvas = GetComponentInParent<Canvas>();
			// An overlay canvas needs no camera for hit testing, so null is passed; other render
			// modes use the canvas's world camera.
			if (m_Canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                m_Camera = null;
			else
                m_Camera = m_Canvas.worldCamera;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			int linkIndex = TMP_TextUtilities.FindIntersectingLink(M_TextMeshPro, Input.mousePosition, m_Camera);
			// An index of -1 means no link lies under the pointer.
			if (linkIndex != -1)
			{
				linkInfo = M_TextMeshPro.textInfo.linkInfo[linkIndex];
                Application.OpenURL(linkInfo.GetLinkID());
			}
		}
	}
}
