// Stand-in for Unity's UI and event system (UnityEngine.UI, UnityEngine.EventSystems): components
// that keep what the code sets; a Button's onClick calls its listeners when Press is called.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Imitates Unity's UI and event-system classes as holders of settable values, where a drag
	/// moves a ScrollRect's normalized position and a Button runs its listeners.
	/// </summary>
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class BaseEventData
	{
	}

	public enum PointerInputButton { Left, Right, Middle }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int pointerId { get; set; }
		public bool dragging { get; set; }
		public PointerInputButton button { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData eventData);
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		/// <summary>
		/// Always false in this stub, for every pointer, while Unity reports whether the pointer is
		/// over a UI object.
		/// </summary>
		public bool IsPointerOverGameObject()
		{
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		private void OnEnable()
		{
			current = this;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : EventSystems.UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public Material material { get; set; }

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		public string text { get; set; } = string.Empty;
		public int fontSize { get; set; } = 14;
		/// <summary>
		/// Sized from fontSize alone: the height is fontSize times the line count and the width is
		/// half of fontSize per character, so "ab\ncd" at 14 gives a height of 28 and a width of
		/// 35, whereas Unity measures the text as laid out in its font.
		/// </summary>
		public float preferredHeight { get { return fontSize * (1 + text.Split('\n').Length - 1); } }
		public float preferredWidth { get { return fontSize * 0.5f * text.Length; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : EventSystems.UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>What a tap on the button does: calls the listeners when the button can be used.</summary>
		public void Press()
		{
			if (interactable && isActiveAndEnabled)
			{
				onClick.Invoke();
			}
		}
	}

	public class ScrollRect : EventSystems.UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition { get; set; } = 1f;
		public Vector2 velocity { get; set; }

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}

		public void OnBeginDrag(EventSystems.PointerEventData eventData)
		{
			StopMovement();
		}

		/// <summary>Moves the view by the drag, measured against the content's size.</summary>
		public void OnDrag(EventSystems.PointerEventData eventData)
		{
			Vector2 size = content != null ? content.sizeDelta : Vector2.zero;
			if (horizontal && size.x > 0f)
			{
				horizontalNormalizedPosition = Mathf.Clamp01(horizontalNormalizedPosition - eventData.delta.x / size.x);
			}
			if (vertical && size.y > 0f)
			{
				verticalNormalizedPosition = Mathf.Clamp01(verticalNormalizedPosition - eventData.delta.y / size.y);
			}
		}

		public void OnEndDrag(EventSystems.PointerEventData eventData)
		{
		}
	}

	public class LayoutGroup : EventSystems.UIBehaviour
	{
	}

	public class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{

		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
	}

	public class LayoutElement : EventSystems.UIBehaviour
	{
		public float preferredWidth { get; set; } = -1f;
		public float preferredHeight { get; set; } = -1f;
	}

	public class CanvasScaler : EventSystems.UIBehaviour
	{

		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}

	public class ContentSizeFitter : EventSystems.UIBehaviour
	{
	}

}

namespace UnityEngine
{

}
