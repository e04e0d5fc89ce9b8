using UnityEngine;

/// <summary>
/// Base of every screen and popup: a window is open while its game object is active.
/// GameManager finds each one in its GUIElements list by type.
/// </summary>
public class GUIBase : MonoBehaviour
{
	public bool IsOpen
	{
		get { return gameObject.activeSelf; }
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}
}
