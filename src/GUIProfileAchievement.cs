/*
 * Profile page that lists achievements in pages of a set size, filtered to all active, next or
 * finished achievements. Opening, page flips and filter changes each destroy the current elements
 * and restart the InitializeAchievements coroutine. That coroutine fetches the filtered list,
 * updates the page controls and creates the elements for the current page. The two filter toggles
 * act as exclusive choices, and turning both off falls back to all active achievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Profile sub-popup displaying the achievments.
/// </summary>
public class GUIProfileAchievement : GUIBase
{
    [SerializeField] private GUIProfileAchievementElement achievementElementPrefab;

    [SerializeField] private UITable table;

    [SerializeField] private UIButton buttonFlipForward;
    [SerializeField] private UIButton buttonFlipBackward;
    [SerializeField] private UILabel labelPageDisplay;
    [SerializeField] private int elementsPerPage;
    // Toggle for displaying additional next achievements
    [SerializeField] private UIToggle toggleDisplayNextAchievements;
    // Toggle for displaying all already finished achievements
    [SerializeField] private UIToggle toggleDisplayFinishedAchievements;
    [SerializeField] private UILabel labelWarning;
    private enum AchievementToggleState
    {
        All,
        Next,
        Finished

    }
    private AchievementToggleState achievementToggleState;


    private readonly List<GUIProfileAchievementElement> achievementElements =
        new List<GUIProfileAchievementElement>();

    private int actualPage = 1;
    private int maxPages = 0;

    public override void Open()
    {
        base.Open();
        // Unity cannot start a coroutine on an inactive object, which is why each rebuild checks
        // activeInHierarchy first.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(InitializeAchievements());
        }
    }

    public override void Close()
    {
        // Elements are destroyed on close, so every open builds them again from the current data.
        achievementElements.ForEach(obj => Destroy(obj.gameObject));
        achievementElements.Clear();
        base.Close();
    }

    public void OnClickForward()
    {
        if (gameObject.activeInHierarchy)
        {
            actualPage++;
            achievementElements.ForEach(obj => Destroy(obj.gameObject));
            achievementElements.Clear();
            StartCoroutine(InitializeAchievements());
        }
    }

    public void OnClickBackward()
    {
        if (gameObject.activeInHierarchy)
        {
            actualPage--;
            achievementElements.ForEach(obj => Destroy(obj.gameObject));
            achievementElements.Clear();
            StartCoroutine(InitializeAchievements());
        }
    }

    public void OnClickToggleDisplay()
    {
        // Turning one filter on switches the other off; the state returns to All only when both
        // toggles end up off and the state was not All already.
        if (UIToggle.current.value)
        {
            if (UIToggle.current == toggleDisplayFinishedAchievements)
            {
                toggleDisplayNextAchievements.value = false;
                ToggleDisplay(AchievementToggleState.Finished);
            }
            else if (UIToggle.current == toggleDisplayNextAchievements)
            {
                toggleDisplayFinishedAchievements.value = false;
                ToggleDisplay(AchievementToggleState.Next);
            }
        }
        else if (achievementToggleState != AchievementToggleState.All
            && !toggleDisplayFinishedAchievements.value && !toggleDisplayNextAchievements.value)
        {
            ToggleDisplay(AchievementToggleState.All);
        }
    }

    private void ToggleDisplay(AchievementToggleState state)
    {
        if (gameObject.activeInHierarchy)
        {
            achievementToggleState = state;
            // A filter change starts again on page 1, since the new list may have fewer pages.
            actualPage = 1;
            achievementElements.ForEach(obj => Destroy(obj.gameObject));
            achievementElements.Clear();
            StartCoroutine(InitializeAchievements());
        }
    }

    private IEnumerator InitializeAchievements()
    {
        List<AchievementManager.Achievement> achievements;
        switch (achievementToggleState)
        {
            case AchievementToggleState.All:
                achievements = AchievementManager.GetOnlyActiveAchievements();
                break;
            case AchievementToggleState.Next:
                achievements = AchievementManager.GetOnlyNextAchievements();
                break;
            case AchievementToggleState.Finished:
                achievements = AchievementManager.GetOnlyFinishedAchievements();
                break;
            default:
                achievements = AchievementManager.GetOnlyActiveAchievements();
                break;
        }

        // The warning shows when the filtered list is empty; the list is then still used below to
        // count pages.
        labelWarning.gameObject.SetActive(achievements == null || achievements.Count == 0);

        // For example, 23 achievements with 10 per page give 3 pages; an empty list gives 0 pages,
        // the label "1 / 0" and both buttons disabled.
        maxPages = (int) Mathf.Ceil((float) achievements.Count/elementsPerPage);

        buttonFlipBackward.isEnabled = actualPage > 1;
        buttonFlipForward.isEnabled = actualPage < maxPages;
        labelPageDisplay.text = actualPage + " / " + maxPages;

        // Destroy takes effect at the end of the frame, so waiting one frame keeps the old
        // elements out of the table's next layout.
        yield return null;

        // The page covers indices from (page-1)*size up to page*size; for page 3 with 10 per page
        // and 23 items only 20, 21 and 22 exist.
        for (int i = (actualPage - 1)*elementsPerPage; i < actualPage*elementsPerPage; i++)
        {
            if (i < achievements.Count)
            {
                GUIProfileAchievementElement element = Instantiate(achievementElementPrefab);
                element.transform.parent = table.transform;
                element.transform.localScale = Vector3.one;
                element.Initialize(achievements[i]);
                achievementElements.Add(element);
            }
        }

        table.repositionNow = true;
    }
}
