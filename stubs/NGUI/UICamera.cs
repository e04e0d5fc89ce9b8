// Stand-in for NGUI (the UI library): UICamera, which in NGUI turns touches into messages (OnPress,
// OnClick, OnDrag, OnDrop...) sent to the touched object, and the drag scripts UIDragObject and
// UIDragDropItem that answer them. No device is read: nothing is pressed unless the code or a test
// sends a message, e.g. through UICamera.Notify.
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>One touch or the mouse: current is the object under it.</summary>
	public class MouseOrTouch
	{
		public GameObject current;
	}

	public delegate void BoolDelegate(GameObject go, bool state);

	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	private static readonly List<UICamera> cameras = new List<UICamera>();

	/// <summary>Told of every press and release, before the pressed object gets OnPress.</summary>
	public static BoolDelegate onPress;

	/// <summary>Told of every drag step, before the dragged object gets OnDrag.</summary>
	public static VectorDelegate onDrag;

	/// <summary>The touch being handled; null when none is.</summary>
	public static MouseOrTouch currentTouch;

	/// <summary>The object under the pointer; fallThrough (null unless set) when it is over no UI.</summary>
	public static GameObject hoveredObject;

	/// <summary>What a touch that hits no UI goes to.</summary>
	public static GameObject fallThrough;

	/// <summary>Where the last touch hit a collider.</summary>
	public static RaycastHit lastHit;

	/// <summary>The camera of the first enabled UICamera; null when there is none.</summary>
	public static Camera mainCamera
	{
		get
		{
			cameras.RemoveAll(c => c == null);
			return cameras.Count > 0 ? cameras[0].GetComponent<Camera>() : null;
		}
	}

	private void OnEnable()
	{
		cameras.Add(this);
	}

	private void OnDisable()
	{
		cameras.Remove(this);
	}

	/// <summary>
	/// Sends an NGUI message (funcName with obj as its argument, or none) to the scripts on go, as
	/// UICamera does for a touch. OnPress (obj a bool) first goes to onPress and OnDrag (obj a
	/// Vector2) to onDrag. Nothing happens for a null or inactive go.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
		{
			return;
		}
		if (funcName == "OnPress" && onPress != null && obj is bool)
		{
			onPress(go, (bool)obj);
		}
		else if (funcName == "OnDrag" && onDrag != null && obj is Vector2)
		{
			onDrag(go, (Vector2)obj);
		}
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Moves a target object by the drag; tells listeners of presses and drags.</summary>
public class UIDragObject : MonoBehaviour
{
	public delegate void DragAction();

	public delegate void PressAction(bool pressed);

	/// <summary>What the drag moves.</summary>
	public Transform target;

	public event DragAction OnDragEvent;

	public event PressAction OnPressEvent;

	private void OnPress(bool pressed)
	{
		if (enabled && OnPressEvent != null)
		{
			OnPressEvent(pressed);
		}
	}

	/// <summary>The OnDrag message: moves the target by delta in its parent's plane (UI pixels), then tells OnDragEvent.</summary>
	private void OnDrag(Vector2 delta)
	{
		if (!enabled)
		{
			return;
		}
		if (target != null)
		{
			target.localPosition += new Vector3(delta.x, delta.y, 0f);
		}
		if (OnDragEvent != null)
		{
			OnDragEvent();
		}
	}
}

/// <summary>
/// An item that can be dragged and dropped. It answers the messages OnDragStart, OnDrag(delta) and
/// OnDragEnd; while dragged it follows the drag, and when released on a surface
/// (UICamera.hoveredObject) it goes back to where it started. As in NGUI, the surface itself gets
/// OnDrop from UICamera, not from the item.
/// </summary>
public class UIDragDropItem : MonoBehaviour
{
	[NonSerialized]
	private bool dragging;

	[NonSerialized]
	private Vector3 startPosition;

	/// <summary>The OnPress message; the item does nothing on a bare press.</summary>
	protected virtual void OnPress(bool isPressed)
	{
	}

	private void OnDragStart()
	{
		if (enabled && !dragging)
		{
			OnDragDropStart();
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (dragging)
		{
			OnDragDropMove(delta);
		}
	}

	private void OnDragEnd()
	{
		if (dragging)
		{
			OnDragDropRelease(UICamera.hoveredObject);
		}
	}

	/// <summary>Starts a drag from the current position.</summary>
	protected virtual void OnDragDropStart()
	{
		dragging = true;
		startPosition = transform.localPosition;
	}

	/// <summary>Follows the drag by delta, in UI pixels.</summary>
	protected virtual void OnDragDropMove(Vector2 delta)
	{
		transform.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	/// <summary>Ends the drag and puts the item back where it started.</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (dragging)
		{
			dragging = false;
			transform.localPosition = startPosition;
		}
	}
}
