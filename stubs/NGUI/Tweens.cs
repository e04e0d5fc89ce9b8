// Stand-in for NGUI (the UI library): UITweener and its tweens of alpha, colour, position,
// rotation, scale and transform. A tween does not animate over its duration: on its next Update
// while enabled it jumps to its end value, switches itself off and runs onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;

	/// <summary>Kept as set; the jump does not wait for it.</summary>
	public float delay;

	/// <summary>Kept as set; the jump does not wait for it.</summary>
	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	[NonSerialized]
	private bool forward = true;

	/// <summary>Plays towards the end value (to).</summary>
	public void PlayForward()
	{
		Play(true);
	}

	/// <summary>Plays back towards the start value (from).</summary>
	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Plays in the direction opposite to the last one.</summary>
	public void Toggle()
	{
		Play(!forward);
	}

	private void Play(bool towardsEnd)
	{
		forward = towardsEnd;
		enabled = true;
	}

	/// <summary>Puts the target back at the value the current direction starts from.</summary>
	public void ResetToBeginning()
	{
		Sample(forward ? 0f : 1f);
	}

	/// <summary>Adds the delegate to onFinished unless an equal one is there.</summary>
	public void AddOnFinished(EventDelegate del)
	{
		if (!onFinished.Contains(del))
		{
			onFinished.Add(del);
		}
	}

	/// <summary>Jumps to the value the direction ends at, switches off, then runs onFinished with current set to this tween.</summary>
	private void Update()
	{
		Sample(forward ? 1f : 0f);
		enabled = false;
		UITweener previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
		}
		finally
		{
			current = previous;
		}
	}

	/// <summary>Applies the value at factor (0 is from, 1 is to) to the target.</summary>
	protected abstract void Sample(float factor);
}

/// <summary>Tweens the alpha of the widget or panel on the same object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null)
		{
			rect.alpha = Mathf.Lerp(from, to, factor);
		}
	}
}

/// <summary>Tweens the colour of the widget on the same object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float factor)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.color = Color.Lerp(from, to, factor);
		}
	}
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>Tweens the local rotation, given as Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float factor)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>Tweens position, rotation and scale from where the object was when first sampled to those of the transform "to".</summary>
public class TweenTransform : UITweener
{
	public Transform to;

	[NonSerialized]
	private bool hasStart;

	[NonSerialized]
	private Vector3 startPosition;

	[NonSerialized]
	private Quaternion startRotation;

	[NonSerialized]
	private Vector3 startScale;

	protected override void Sample(float factor)
	{
		Transform t = transform;
		if (!hasStart)
		{
			hasStart = true;
			startPosition = t.position;
			startRotation = t.rotation;
			startScale = t.localScale;
		}
		if (to == null)
		{
			return;
		}
		t.position = Vector3.Lerp(startPosition, to.position, factor);
		t.rotation = Quaternion.Slerp(startRotation, to.rotation, factor);
		t.localScale = Vector3.Lerp(startScale, to.localScale, factor);
	}
}
