using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows popups one after another: a popup waits in the stack until the one shown before it
/// calls Next (or UnRegister). GameManager keeps one stack per PopupStacks value and runs them
/// once loading has finished.
/// </summary>
public class GuiPopupStack : MonoBehaviour
{
	private readonly List<GUIBase> waiting = new List<GUIBase>();
	private GUIBase shown;

	/// <summary>
	/// Queues the popup; with show set it opens at once when no other popup of this stack is up.
	/// </summary>
	public void Add(GUIBase popup, bool show)
	{
		if (popup == null || popup == shown || waiting.Contains(popup))
		{
			return;
		}
		waiting.Add(popup);
		if (show)
		{
			Run();
		}
	}

	/// <summary>
	/// Opens the next waiting popup unless one is shown already.
	/// </summary>
	public void Run()
	{
		if (shown == null || !shown.IsOpen)
		{
			Next();
		}
	}

	/// <summary>
	/// The shown popup is done: opens the next waiting one, if any.
	/// </summary>
	public void Next()
	{
		shown = null;
		if (waiting.Count > 0)
		{
			shown = waiting[0];
			waiting.RemoveAt(0);
			shown.Open();
		}
	}

	/// <summary>
	/// A popup that opened itself counts as shown, so the waiting ones stay back.
	/// </summary>
	public void Register(GUIBase popup)
	{
		waiting.Remove(popup);
		shown = popup;
	}

	public void UnRegister()
	{
		Next();
	}
}
