// Stand-in for NGUI (the UI library): the layout scripts UIGrid and UITable, which place their
// children in cells or rows, and UIScrollView and UICenterOnChild, which move a clipped panel over
// its content. Positions are kept in the transforms; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Measures widgets: the rectangle they cover, seen from a transform.</summary>
internal static class WidgetBounds
{
	/// <summary>The rectangle (x, y in relativeTo's local space) covered by the active widgets under root; false when there are none.</summary>
	public static bool Measure(Transform relativeTo, Transform root, bool skipRoot, out Rect bounds)
	{
		bool found = false;
		Vector2 min = Vector2.zero;
		Vector2 max = Vector2.zero;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			if (skipRoot && w.transform == root)
			{
				continue;
			}
			Rect r = w.localRect;
			foreach (Vector2 corner in new[] { r.min, r.max, new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMin) })
			{
				Vector2 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				min = found ? Vector2.Min(min, p) : p;
				max = found ? Vector2.Max(max, p) : p;
				found = true;
			}
		}
		bounds = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		return found;
	}
}

/// <summary>Places its children in cells of cellWidth by cellHeight, maxPerLine to a line, from the top left.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;

	/// <summary>Cells in a line before the next line starts; 0 puts all in one line.</summary>
	public int maxPerLine;

	public float cellWidth = 200f;

	public float cellHeight = 200f;

	/// <summary>When true, inactive children are skipped and take no cell.</summary>
	public bool hideInactive;

	/// <summary>Set to lay the children out again on the next Update.</summary>
	public bool repositionNow;

	/// <summary>
	/// Lays the children out in sibling order: Horizontal fills lines left to right and stacks them
	/// downwards, Vertical fills columns top to bottom and stacks them rightwards. z is kept.
	/// </summary>
	public virtual void Reposition()
	{
		repositionNow = false;
		int index = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			int along = maxPerLine > 0 ? index % maxPerLine : index;
			int across = maxPerLine > 0 ? index / maxPerLine : 0;
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * along, -cellHeight * across, z)
				: new Vector3(cellWidth * across, -cellHeight * along, z);
			index++;
		}
	}

	private void Start()
	{
		Reposition();
	}

	private void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}

/// <summary>Places its active children by their widgets' size: left to right, columns to a row, rows downwards.</summary>
public class UITable : MonoBehaviour
{
	/// <summary>Children in a row before the next row starts; 0 puts all in one row.</summary>
	public int columns;

	/// <summary>Set to lay the children out again on the next Update.</summary>
	public bool repositionNow;

	/// <summary>Puts each active child's widget rectangle next to the previous one, tops aligned in a row.</summary>
	public void Reposition()
	{
		repositionNow = false;
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int column = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeSelf)
			{
				continue;
			}
			Rect b;
			WidgetBounds.Measure(child, child, false, out b);
			child.localPosition = new Vector3(x - b.xMin, y - b.yMax, child.localPosition.z);
			x += b.width;
			rowHeight = Mathf.Max(rowHeight, b.height);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}

	private void Start()
	{
		Reposition();
	}

	private void Update()
	{
		if (repositionNow)
		{
			Reposition();
		}
	}
}

/// <summary>
/// Scrolls the content of a clipped panel by moving the panel's transform. The clip region stays
/// where the panel first was, as in NGUI, so the view is the clip region (baseClipRegion around
/// that first position) and the content is the widgets under this object.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;

	public UIProgressBar horizontalScrollBar;

	/// <summary>The speed a drag left; nothing drags here, so it only keeps what is set.</summary>
	public Vector3 currentMomentum;

	[NonSerialized]
	private bool hasHome;

	[NonSerialized]
	private Vector3 home;

	private void Awake()
	{
		RememberHome();
	}

	private void RememberHome()
	{
		if (!hasHome)
		{
			hasHome = true;
			home = transform.localPosition;
		}
	}

	private bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	private bool canMoveVertically
	{
		get { return movement != Movement.Horizontal; }
	}

	/// <summary>The view in the parent's space; false when the panel does not clip.</summary>
	private bool GetView(out Rect view)
	{
		RememberHome();
		UIPanel panel = GetComponent<UIPanel>();
		Vector4 clip = panel != null ? panel.baseClipRegion : Vector4.zero;
		view = new Rect(home.x + clip.x - clip.z * 0.5f, home.y + clip.y - clip.w * 0.5f, clip.z, clip.w);
		return panel != null && panel.isClipped;
	}

	/// <summary>The content in the parent's space, at the current position; false when there is none.</summary>
	private bool GetContent(out Rect content)
	{
		Rect local;
		bool found = WidgetBounds.Measure(transform, transform, true, out local);
		Vector3 p = transform.localPosition;
		content = new Rect(local.x + p.x, local.y + p.y, local.width, local.height);
		return found;
	}

	/// <summary>Moves the content back so its top left meets the view's top left; without clipping or content, back to where the panel first was.</summary>
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		Rect view;
		Rect content;
		if (!GetView(out view) || !GetContent(out content))
		{
			transform.localPosition = home;
			return;
		}
		Vector3 offset = Vector3.zero;
		if (canMoveHorizontally)
		{
			offset.x = view.xMin - content.xMin;
		}
		if (canMoveVertically)
		{
			offset.y = view.yMax - content.yMax;
		}
		transform.localPosition += offset;
	}

	/// <summary>
	/// Moves the content so it leaves no gap in the view along the axes it scrolls on; content
	/// smaller than the view goes to the top left. True when it had to move.
	/// </summary>
	public bool RestrictWithinBounds(bool instant)
	{
		Rect view;
		Rect content;
		if (!GetView(out view) || !GetContent(out content))
		{
			return false;
		}
		Vector3 offset = Vector3.zero;
		if (canMoveHorizontally)
		{
			offset.x = Constrain(content.xMin, content.xMax, view.xMin, view.xMax, true);
		}
		if (canMoveVertically)
		{
			offset.y = Constrain(content.yMin, content.yMax, view.yMin, view.yMax, false);
		}
		if (offset == Vector3.zero)
		{
			return false;
		}
		transform.localPosition += offset;
		currentMomentum = Vector3.zero;
		return true;
	}

	/// <summary>The shift that keeps [min, max] over [viewMin, viewMax]; a shorter span keeps its low end (x) or high end (y) at the view's.</summary>
	private static float Constrain(float min, float max, float viewMin, float viewMax, bool lowEnd)
	{
		if (max - min <= viewMax - viewMin)
		{
			return lowEnd ? viewMin - min : viewMax - max;
		}
		if (min > viewMin)
		{
			return viewMin - min;
		}
		if (max < viewMax)
		{
			return viewMax - max;
		}
		return 0f;
	}

	/// <summary>Moves the content so target sits at the centre of the view, along the axes it scrolls on.</summary>
	internal void CenterOn(Transform target)
	{
		Rect view;
		if (!GetView(out view))
		{
			view = new Rect(home.x, home.y, 0f, 0f);
		}
		Transform parent = transform.parent;
		Vector3 at = parent != null ? parent.InverseTransformPoint(target.position) : target.position;
		Vector3 offset = Vector3.zero;
		if (canMoveHorizontally)
		{
			offset.x = view.center.x - at.x;
		}
		if (canMoveVertically)
		{
			offset.y = view.center.y - at.y;
		}
		transform.localPosition += offset;
		currentMomentum = Vector3.zero;
	}
}

/// <summary>Centres the scroll view above it on one of its children.</summary>
public class UICenterOnChild : MonoBehaviour
{
	/// <summary>The object last centred on.</summary>
	public GameObject centeredObject { get; private set; }

	/// <summary>Remembers target as the centred object and moves the scroll view in the parents so target is at the middle of its view.</summary>
	public void CenterOn(Transform target)
	{
		centeredObject = target != null ? target.gameObject : null;
		UIScrollView[] views = GetComponentsInParent<UIScrollView>(true);
		if (target != null && views.Length > 0)
		{
			views[0].CenterOn(target);
		}
	}
}
