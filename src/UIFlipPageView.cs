/*
 * Pages a list of objects across fixed slots. Each page parents up to one element per
 * PositionPoints entry at its slot and hides the rest, and the forward and backward buttons step
 * through pages and are disabled at the ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIFlipPageView : MonoBehaviour {

    public List<Transform> PositionPoints;
    public UIButton ButtonForward;
    public UIButton ButtonBackward;

    private List<GameObject> allElements;
    private int currentPage;
    /// <summary>
    /// Rounds up, so 7 elements on 3 points give 3 pages.
    /// </summary>
    public int GetMaxPages { get { return Mathf.CeilToInt((float)allElements.Count / (float)PositionPoints.Count); } }


    public void Initialize(List<GameObject> elements) {
        this.allElements = elements;
        // -1 ensures SwitchPage(0) is not skipped as the current page. With no elements there are
        // zero pages and nothing is shown.
        this.currentPage = -1;

        this.SwitchPage(0);

        // Handlers are added only to buttons that have none, so repeated Initialize calls do not
        // stack them.
        if (this.ButtonForward != null && this.ButtonForward.onClick.Count == 0)
            this.ButtonForward.onClick.Add(new EventDelegate(this, "PageUp"));
        if (this.ButtonBackward != null && this.ButtonBackward.onClick.Count == 0)
            this.ButtonBackward.onClick.Add(new EventDelegate(this, "PageDown"));
    }

    public void SwitchPage(int page) {
        // Requests for the current page, or for a page at or beyond the page count, are ignored.
        if (page != this.currentPage && page < this.GetMaxPages) {
            for (int i = 0; i < this.allElements.Count; i++) {
                int pageStart = page * this.PositionPoints.Count;
                // Page 2 with 3 points covers indices 6 to 8, so element 6 goes to point 0.
                if (i >= pageStart && i < (page + 1) * this.PositionPoints.Count) {
                    this.allElements[i].gameObject.SetActive(true);
                    this.allElements[i].transform.parent = this.PositionPoints[i - pageStart];
                    this.allElements[i].transform.localPosition = Vector3.zero;
                } else {
                    this.allElements[i].gameObject.SetActive(false);
                }
            }
            this.currentPage = page;
            this.SetButtonStates();
        }
    }

    public void PageUp() {
        this.SwitchPage(this.currentPage + 1);
    }

    public void PageDown() {
        this.SwitchPage(this.currentPage - 1);
    }

    private void SetButtonStates() {
        if (this.ButtonForward != null)
            this.ButtonForward.isEnabled = (this.currentPage == this.GetMaxPages - 1) ? false : true;
        if (this.ButtonBackward != null)
            this.ButtonBackward.isEnabled = (this.currentPage == 0) ? false : true;
    }

}
