// Stand-in for NGUI (the UI library): the widgets (UIRect, UIWidget, UILabel, UISprite, UITexture),
// the atlas that names sprites, and the panel and root that hold them. Nothing is drawn: each widget
// keeps what the code sets (text, sprite, colour, alpha, depth, size, anchors) and gives it back.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>Where one edge is attached: the target transform and the pixel offset from it. Kept, not laid out.</summary>
	[Serializable]
	public struct AnchorPoint
	{
		public Transform target;
		public int absolute;
	}

	public AnchorPoint leftAnchor;
	public AnchorPoint rightAnchor;
	public AnchorPoint topAnchor;
	public AnchorPoint bottomAnchor;

	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField]
	private Color widgetColor = Color.white;

	[SerializeField]
	private Pivot widgetPivot = Pivot.Center;

	[SerializeField]
	private int widgetWidth = 100;

	[SerializeField]
	private int widgetHeight = 100;

	[SerializeField]
	private int widgetDepth;

	public Color color
	{
		get { return widgetColor; }
		set { widgetColor = value; }
	}

	public override float alpha
	{
		get { return widgetColor.a; }
		set { widgetColor.a = value; }
	}

	public Pivot pivot
	{
		get { return widgetPivot; }
		set { widgetPivot = value; }
	}

	public int width
	{
		get { return widgetWidth; }
		set { widgetWidth = Math.Max(0, value); }
	}

	public int height
	{
		get { return widgetHeight; }
		set { widgetHeight = Math.Max(0, value); }
	}

	public int depth
	{
		get { return widgetDepth; }
		set { widgetDepth = value; }
	}

	/// <summary>True when the widget is active and enabled and its alpha times the alpha of the panels above it is above zero.</summary>
	public bool isVisible
	{
		get
		{
			if (!isActiveAndEnabled)
			{
				return false;
			}
			float a = alpha;
			foreach (UIPanel panel in GetComponentsInParent<UIPanel>())
			{
				a *= panel.alpha;
			}
			return a > 0.001f;
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Fits a BoxCollider on the widget to the widget's rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box != null)
		{
			Rect r = localRect;
			box.center = new Vector3(r.center.x, r.center.y, box.center.z);
			box.size = new Vector3(r.width, r.height, box.size.z);
		}
	}

	/// <summary>The widget's rectangle in its own local space: its size placed around the pivot.</summary>
	internal Rect localRect
	{
		get
		{
			int p = (int)widgetPivot;
			float px = (p % 3) * 0.5f;
			float py = 1f - (p / 3) * 0.5f;
			return new Rect(-px * widgetWidth, -py * widgetHeight, widgetWidth, widgetHeight);
		}
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	[SerializeField]
	private string labelText;

	[SerializeField]
	private Effect labelEffectStyle;

	[SerializeField]
	private Color labelEffectColor = Color.black;

	[SerializeField]
	private int labelFontSize = 16;

	public string text
	{
		get { return labelText; }
		set { labelText = value ?? string.Empty; }
	}

	public Effect effectStyle
	{
		get { return labelEffectStyle; }
		set { labelEffectStyle = value; }
	}

	public Color effectColor
	{
		get { return labelEffectColor; }
		set { labelEffectColor = value; }
	}

	public int fontSize
	{
		get { return labelFontSize; }
		set { labelFontSize = value; }
	}

	/// <summary>
	/// The link under a point: the URL of a [url=...] tag in the text. No glyphs are laid out, so
	/// the point is not used and the first link in the text is given; null when there is none.
	/// </summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		if (string.IsNullOrEmpty(labelText))
		{
			return null;
		}
		int start = labelText.IndexOf("[url=", StringComparison.Ordinal);
		if (start < 0)
		{
			return null;
		}
		start += 5;
		int end = labelText.IndexOf(']', start);
		return end < 0 ? null : labelText.Substring(start, end - start);
	}
}

public class UISprite : UIWidget
{
	[SerializeField]
	private UIAtlas spriteAtlas;

	[SerializeField]
	private string spriteNameValue;

	[SerializeField]
	private float spriteFillAmount = 1f;

	[SerializeField]
	private bool spriteInvert;

	public UIAtlas atlas
	{
		get { return spriteAtlas; }
		set { spriteAtlas = value; }
	}

	public string spriteName
	{
		get { return spriteNameValue; }
		set { spriteNameValue = value; }
	}

	/// <summary>How much of a filled sprite shows, from 0 to 1.</summary>
	public float fillAmount
	{
		get { return spriteFillAmount; }
		set { spriteFillAmount = Mathf.Clamp01(value); }
	}

	public bool invert
	{
		get { return spriteInvert; }
		set { spriteInvert = value; }
	}

	/// <summary>Sets the size to the sprite's own pixel size, when the atlas gives one.</summary>
	public void MakePixelPerfect()
	{
		if (spriteAtlas == null)
		{
			return;
		}
		UISpriteData data = spriteAtlas.spriteList.Find(s => s.name == spriteNameValue);
		if (data != null && data.width > 0 && data.height > 0)
		{
			SetDimensions(data.width, data.height);
		}
	}
}

public class UITexture : UIWidget
{
	[SerializeField]
	private Texture texture;

	public Texture mainTexture
	{
		get { return texture; }
		set { texture = value; }
	}
}

/// <summary>One sprite of an atlas: its name and pixel size.</summary>
[Serializable]
public class UISpriteData
{
	public string name;
	public int width;
	public int height;
}

/// <summary>A sprite sheet; only the list of the sprites it holds is kept.</summary>
public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public class UIPanel : UIRect
{
	[SerializeField]
	private float panelAlpha = 1f;

	[SerializeField]
	private Vector4 clipRegion;

	public override float alpha
	{
		get { return panelAlpha; }
		set { panelAlpha = Mathf.Clamp01(value); }
	}

	/// <summary>The clipping rectangle: centre (x, y) and size (z, w) in the panel's local space; zero size means no clipping.</summary>
	public Vector4 baseClipRegion
	{
		get { return clipRegion; }
		set { clipRegion = value; }
	}

	internal bool isClipped
	{
		get { return clipRegion.z > 0f && clipRegion.w > 0f; }
	}

	/// <summary>The clip width, or for an unclipped panel the screen width in the UI root's units.</summary>
	public float width
	{
		get { return isClipped ? clipRegion.z : Screen.width * RootScale(); }
	}

	/// <summary>The clip height, or for an unclipped panel the screen height in the UI root's units.</summary>
	public float height
	{
		get { return isClipped ? clipRegion.w : Screen.height * RootScale(); }
	}

	private float RootScale()
	{
		UIRoot root = GetComponentInParent<UIRoot>();
		return root != null && Screen.height > 0 ? (float)root.activeHeight / Screen.height : 1f;
	}
}

/// <summary>The top of a UI hierarchy: fixes the virtual screen height the UI is laid out in.</summary>
public class UIRoot : MonoBehaviour
{
	private static readonly List<UIRoot> roots = new List<UIRoot>();

	/// <summary>The enabled roots, in the order they were enabled.</summary>
	public static List<UIRoot> list
	{
		get
		{
			roots.RemoveAll(r => r == null);
			return roots;
		}
	}

	public int manualHeight = 720;

	/// <summary>The virtual screen height in use; the root always works at its manual height.</summary>
	public int activeHeight
	{
		get { return manualHeight; }
	}

	private void OnEnable()
	{
		roots.Add(this);
	}

	private void OnDisable()
	{
		roots.Remove(this);
	}
}
