/*
 * Exposes two UnityEvents wired in the inspector as click and hold entry points, and skips either
 * one when it is unassigned.
 */
using UnityEngine;
using Circus.Dialogs;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class InputTrigger : MonoBehaviour
{
	[FormerlySerializedAs("Trigger")]
	public UnityEvent OnClickTrigger;
	public UnityEvent OnHoldTrigger;

	public void OnClick()
	{
		if (OnClickTrigger == null)
		{
			return;
		}
		OnClickTrigger.Invoke();
	}
	
	public void OnHold()
	{
		if (OnHoldTrigger == null)
		{
			return;
		}
		OnHoldTrigger.Invoke();
	}

	/// <summary>
	/// Deletes this instance
	/// </summary>
	public void DeleteSelf()
	{
		// Destroys only this component and leaves its GameObject in place.
		Destroy(this);
	}
}
