/*
 * Replaces a UIButton's click handlers with one that shows the blocked-action dialog, keeping a
 * copy of the originals; Delete puts that copy back and removes this component.
 */
using Circus.Dialogs;
using System.Collections.Generic;
using UnityEngine;

public class UIChangeTutorialButtonDisable : MonoBehaviour
{
	public static string DisableText;

	private UIButton button;

	private List<EventDelegate> eventDelegate;

	private void Start()
	{
		button = GetComponent<UIButton>();
		if (button != null)
		{
			// Copied before Clear, since Clear empties the list the button holds.
			eventDelegate = new List<EventDelegate>(button.onClick);
			button.onClick.Clear();
			button.onClick.Add(new EventDelegate(this, "Click"));
		}
		else
		{
			Debug.LogWarning("No UIButton on this object");
		}
	}

	public void Click()
	{
		DialogManager.ShowBlockedUserActionDialog(false);
	}

	public void Delete()
	{
		if (button != null)
		{
			button.onClick = eventDelegate;
		}
		Object.Destroy(this);
	}
}
