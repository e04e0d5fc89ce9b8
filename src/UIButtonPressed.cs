/*
 * Button that fires onPress when pressed and keeps firing while held: first after
 * timeUntilSecondEvent, then at intervals divided by timeReduction until they reach timeMin.
 * pressTimer is negative while idle or disabled and counts up during a hold.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIButtonPressed : UIButton
{
	public List<EventDelegate> onPress = new List<EventDelegate>();

	public float timeUntilSecondEvent;

	public float timeReduction;

	public float timeMin;

	private float pressTimer = -0.5f;

	private float pressValue;

	protected override void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			base.OnPress(isPressed);
			if (isPressed && pressTimer < 0f)
			{
				pressTimer = 0f;
				pressValue = timeUntilSecondEvent;
				current = this;
				EventDelegate.Execute(onPress);
			}
			else
			{
				pressTimer = -0.5f;
				current = null;
			}
		}
		else
		{
			pressTimer = -1f;
			current = null;
		}
	}

	private void Update()
	{
		if (isEnabled && pressTimer >= 0f)
		{
			pressTimer += Time.deltaTime;
			if (pressTimer >= pressValue)
			{
				// With 0.5, 2 and 0.1, the waits are 0.5, 0.25 and 0.125, then 0.1 from then on.
				if (Mathf.Abs(timeReduction) > 0f && pressValue > timeMin)
				{
					pressValue /= timeReduction;
					if (pressValue < timeMin)
					{
						pressValue = timeMin;
					}
				}
				pressTimer = 0f;
				EventDelegate.Execute(onPress);
			}
		}
	}
}
