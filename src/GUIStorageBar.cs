using System.Collections;
using UnityEngine;

/// <summary>
/// Small fill bar that pops up beside the HUD when goods go into the silo, the shelter or a
/// booth: it fills from the old to the new amount, stays a moment and hides again.
/// </summary>
public class GUIStorageBar : GUIBase
{
	/// <summary>
	/// Icon of the storage or of the booth's goods.
	/// </summary>
	public UISprite Icon;

	[SerializeField]
	private UISimpleBar bar;

	[SerializeField]
	private float secondsShown = 2f;

	private Coroutine changeCoroutine;

	/// <summary>
	/// Fills the bar from oldAmount to newAmount of capacity in seconds. When the HUD around it is
	/// hidden, the bar only takes the new value.
	/// </summary>
	public void ChangeValue(int capacity, int oldAmount, int newAmount, float seconds)
	{
		bar.MaxValue = capacity;

		if (changeCoroutine != null)
		{
			StopCoroutine(changeCoroutine);
			changeCoroutine = null;
		}

		Transform parent = transform.parent;
		if (parent != null && !parent.gameObject.activeInHierarchy)
		{
			bar.CurrentValue = newAmount;
			return;
		}

		Open();
		changeCoroutine = StartCoroutine(ChangeValueCoroutine(oldAmount, newAmount, seconds));
	}

	private IEnumerator ChangeValueCoroutine(int oldAmount, int newAmount, float seconds)
	{
		float passed = 0f;
		while (passed < seconds)
		{
			bar.CurrentValue = Mathf.Lerp(oldAmount, newAmount, passed / seconds);
			yield return null;
			passed += Time.deltaTime;
		}
		bar.CurrentValue = newAmount;

		yield return new WaitForSeconds(secondsShown);

		changeCoroutine = null;
		Close();
	}
}
