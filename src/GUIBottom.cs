using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared bottom panel of the shop and the relations menu: a header, a warning line for empty
/// lists and several scroll views, one of which is shown at a time and gets the list rows.
/// </summary>
public class GUIBottom : GUIBase
{
	[SerializeField]
	private UILabel labelHeader;

	[SerializeField]
	private UILabel labelWarning;

	/// <summary>
	/// Scroll views by index: 0 the plain list (shop, ignores, invites), 1 the friends list.
	/// </summary>
	[SerializeField]
	private List<UIScrollView> scrollViews = new List<UIScrollView>();

	/// <summary>
	/// The table inside each scroll view, at the same index.
	/// </summary>
	[SerializeField]
	private List<UITable> tables = new List<UITable>();

	private int actualScrollView;

	private Transform elementToCenterOn;

	public override void Close()
	{
		labelWarning.gameObject.SetActive(false);
		elementToCenterOn = null;
		base.Close();
	}

	public void OnClickClose()
	{
		GameManager.CloseOpenWindow();
	}

	public void ChangeHeader(string text)
	{
		labelHeader.text = text;
	}

	/// <summary>
	/// Shows the warning line, e.g. when a list has no rows.
	/// </summary>
	public void ChangeWarning(string text)
	{
		labelWarning.gameObject.SetActive(true);
		labelWarning.text = text;
	}

	/// <summary>
	/// Shows the scroll view at index and hides the others; the warning line is hidden again.
	/// </summary>
	public void ChangeScrollView(int index)
	{
		actualScrollView = index;
		elementToCenterOn = null;
		labelWarning.gameObject.SetActive(false);

		for (int i = 0; i < scrollViews.Count; i++)
		{
			scrollViews[i].gameObject.SetActive(i == index);
		}

		scrollViews[index].ResetPosition();
	}

	/// <summary>
	/// Adds a row made from prefab to the table of the shown scroll view and returns it. With
	/// centerOn set, the next ResetScrollView scrolls to this row instead of the list start.
	/// </summary>
	public GameObject AddElementsToTable(GameObject prefab, bool centerOn)
	{
		UITable table = tables[actualScrollView];
		GameObject element = NGUITools.AddChild(table.gameObject, prefab);
		element.SetActive(true);

		if (centerOn)
		{
			elementToCenterOn = element.transform;
		}

		table.repositionNow = true;
		return element;
	}

	/// <summary>
	/// Lays the rows out again and moves the list to its start, or to the row marked in
	/// AddElementsToTable. Rows destroyed in the same frame are only gone at its end, so this is
	/// done once more after it.
	/// </summary>
	public void ResetScrollView()
	{
		PlaceElements();

		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ResetScrollViewAtEndOfFrame());
		}
		else
		{
			elementToCenterOn = null;
		}
	}

	private IEnumerator ResetScrollViewAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		yield return null;

		PlaceElements();
		elementToCenterOn = null;
	}

	private void PlaceElements()
	{
		tables[actualScrollView].Reposition();
		UIScrollView scrollView = scrollViews[actualScrollView];
		scrollView.ResetPosition();

		if (elementToCenterOn != null)
		{
			UICenterOnChild centerOnChild = tables[actualScrollView].GetComponent<UICenterOnChild>();
			if (centerOnChild != null)
			{
				centerOnChild.CenterOn(elementToCenterOn);
				scrollView.RestrictWithinBounds(true);
			}
		}
	}
}
