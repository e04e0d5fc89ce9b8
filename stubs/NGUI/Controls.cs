// Stand-in for NGUI (the UI library): the controls a player presses or types into (UIButtonColor,
// UIButton, UIImageButton, UIButtonRotation, UIToggle, UIInput, UIPopupList, UIProgressBar,
// UIScrollBar). They receive NGUI's messages (OnPress, OnClick) as UICamera would send them, keep
// their value and call their EventDelegate lists.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Tracks the pressed or disabled state of a button.</summary>
public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	[NonSerialized]
	private State pressState = State.Normal;

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	/// <summary>Disabled whenever isEnabled is false, otherwise Pressed while held and Normal after.</summary>
	public State state
	{
		get { return isEnabled ? pressState : State.Disabled; }
	}

	/// <summary>The OnPress message: pressed or released.</summary>
	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			pressState = isPressed ? State.Pressed : State.Normal;
		}
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	public string normalSprite;

	/// <summary>Enabled means the script is enabled and its collider, if it has one, too; setting it switches the collider when there is one.</summary>
	public override bool isEnabled
	{
		get { return NGUITools.IsEnabledWithCollider(this); }
		set { NGUITools.SetEnabledWithCollider(this, value); }
	}

	/// <summary>
	/// The OnClick message that UICamera sends to the clicked object: runs onClick with current set
	/// to this button, unless the button is disabled. Tests press a button by calling this (or
	/// through UICamera.Notify(go, "OnClick", null)).
	/// </summary>
	public void OnClick()
	{
		if (!isEnabled)
		{
			return;
		}
		UIButton previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}
}

/// <summary>A button drawn with a sprite per state; only its enabled state is kept.</summary>
public class UIImageButton : MonoBehaviour
{
	/// <summary>Enabled means the script is enabled and its collider, if it has one, too; setting it switches the collider when there is one.</summary>
	public bool isEnabled
	{
		get { return NGUITools.IsEnabledWithCollider(this); }
		set { NGUITools.SetEnabledWithCollider(this, value); }
	}
}

/// <summary>Turns a button's graphic on hover and press; nothing is hovered or drawn here, so only its enabled flag is kept.</summary>
public class UIButtonRotation : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
	private static readonly List<UIToggle> active = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles with the same non-zero group are exclusive: checking one unchecks the others that are enabled.</summary>
	public int group;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private bool isChecked;

	/// <summary>
	/// Checked or not. A change unchecks the rest of the group when checking, then runs onChange
	/// with current set to this toggle. Setting the value it already has does nothing.
	/// </summary>
	public bool value
	{
		get { return isChecked; }
		set
		{
			if (isChecked == value)
			{
				return;
			}
			isChecked = value;
			if (value && group != 0)
			{
				foreach (UIToggle other in active.ToArray())
				{
					if (other != this && other != null && other.group == group)
					{
						other.value = false;
					}
				}
			}
			UIToggle previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	/// <summary>The OnClick message: flips the value; a checked toggle in a group stays checked.</summary>
	private void OnClick()
	{
		if (enabled && !(group != 0 && isChecked))
		{
			value = !isChecked;
		}
	}

	private void OnEnable()
	{
		active.RemoveAll(t => t == null);
		active.Add(this);
	}

	private void OnDisable()
	{
		active.Remove(this);
	}
}

public class UIInput : MonoBehaviour
{
	/// <summary>Asked for each typed character: returns the character to insert, or '\0' to drop it.</summary>
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	/// <summary>The input whose onChange is running.</summary>
	public static UIInput current;

	/// <summary>The label that shows the value.</summary>
	public UILabel label;

	/// <summary>Most characters that typing may produce; 0 for no limit.</summary>
	public int characterLimit;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[NonSerialized]
	public OnValidate onValidate;

	[SerializeField]
	private string inputValue;

	public bool isSelected { get; set; }

	/// <summary>The text. A change is shown on the label and runs onChange with current set to this input.</summary>
	public string value
	{
		get { return inputValue; }
		set
		{
			value = value ?? string.Empty;
			if (inputValue == value)
			{
				return;
			}
			inputValue = value;
			if (label != null)
			{
				label.text = value;
			}
			UIInput previous = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = previous;
			}
		}
	}

	/// <summary>
	/// Typing: appends the text one character at a time as the keyboard would, passing each through
	/// onValidate (a '\0' answer drops it) and stopping at characterLimit.
	/// </summary>
	public void Insert(string text)
	{
		string result = inputValue ?? string.Empty;
		foreach (char typed in text)
		{
			if (characterLimit > 0 && result.Length >= characterLimit)
			{
				break;
			}
			char c = onValidate != null ? onValidate(result, result.Length, typed) : typed;
			if (c != '\0')
			{
				result += c;
			}
		}
		value = result;
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField]
	private string selection;

	/// <summary>The chosen item; a change runs onChange.</summary>
	public string value
	{
		get { return selection; }
		set
		{
			if (selection == value)
			{
				return;
			}
			selection = value;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	[SerializeField]
	private float progress = 1f;

	/// <summary>The fill, from 0 to 1.</summary>
	public float value
	{
		get { return progress; }
		set { progress = Mathf.Clamp01(value); }
	}
}

public class UIScrollBar : UIProgressBar
{
	[SerializeField]
	private float size = 1f;

	/// <summary>The share of the track the thumb covers, from 0 to 1.</summary>
	public float barSize
	{
		get { return size; }
		set { size = Mathf.Clamp01(value); }
	}
}
