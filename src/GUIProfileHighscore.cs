/*
 * Builds the highscore tab from whatever page HighscoreManager currently holds. Open syncs the
 * sort toggles, the page label and the flip buttons with the manager's state, replaces the row
 * objects with fresh ones, and then starts a coroutine that scrolls to a searched player's row.
 * The toggle, flip, search and jump handlers only call into HighscoreManager and never touch the
 * rows, which are rebuilt only in Open. highscoreElements holds the spawned rows, and both Open
 * and Close empty it through DestroyElements before new rows are built or the tab is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIProfileHighscore : GUIBase
{
    [SerializeField]
    private GUIHighscoreElement highscoreElementPrefab;
    [SerializeField]
    private UITable table;
    [SerializeField]
    private GameObject pageView;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private UIScrollBar scrollBar;
    [SerializeField]
    private UILabel labelPageDisplay;
    [SerializeField]
    private UILabel labelPlayerName;
    [SerializeField]
    private UILabel labelButtonJump;
    [SerializeField]
    private UIButton buttonFlipForward;
    [SerializeField]
    private UIButton buttonFlipBackward;
    [SerializeField]
    private UIToggle togglePoints;
    [SerializeField]
    private UIToggle toggleTasks;
    [SerializeField]
    private UIToggle toggleCustomers;
    private bool showPlayerPos = false;
    /// <summary>
    /// Rows spawned by the last Open, kept so they can be destroyed before the next build or on
    /// Close.
    /// </summary>
    private List<GUIHighscoreElement> highscoreElements = new List<GUIHighscoreElement>();

	void DestroyElement(GUIHighscoreElement obj)
    {
        Destroy(obj.gameObject);
	}

	/// <summary>
	/// Waits two frames before searching, which gives the table reposition requested in Open frames
	/// to run before centering. Rows are matched by exact player name; with no search name, or no
	/// matching row on this page, the view scrolls back to its start instead.
	/// </summary>
	IEnumerator CenterOnSearchString()
    {
        yield return null;
        yield return null;

        var element = highscoreElements.Find((GUIHighscoreElement obj) =>
        {
            return obj.PlayerName == HighscoreManager.PlayerNameSearched;
        });

        if (!string.IsNullOrEmpty(HighscoreManager.PlayerNameSearched) && element != null)
        {
            // The centering component sits on the table and stays disabled, so it centers on the
            // matching row once here and does not snap the view after later drags.
            UICenterOnChild centerOnObjects = table.gameObject.GetComponent<UICenterOnChild>();
            if (centerOnObjects == null)
            {
                centerOnObjects = table.gameObject.AddComponent<UICenterOnChild>();
            }
            centerOnObjects.enabled = false;
            centerOnObjects.CenterOn(element.transform);
        }
        else
        {
            scrollView.ResetPosition();
        }
    }
	public override void Open()
    {
        base.Open();

        // Unity can only start a coroutine on an active object, so rows and labels are built only
        // then; an inactive tab just clears showPlayerPos.
        if (gameObject.activeInHierarchy)
        {
            togglePoints.value = HighscoreManager.Sorting == HighscoreManager.HighscoreSorting.Score;
            toggleTasks.value = HighscoreManager.Sorting == HighscoreManager.HighscoreSorting.Tasks;
            toggleCustomers.value = HighscoreManager.Sorting == HighscoreManager.HighscoreSorting.Quests;

            labelPlayerName.text = (string.IsNullOrEmpty(HighscoreManager.PlayerNameSearched)) ? "..." : HighscoreManager.PlayerNameSearched;
            // CurrentPage is zero-based: index 0 of 5 pages shows "1 / 5", and forward stays
            // enabled while index + 1 < 5, so it turns off on index 4.
            labelPageDisplay.text = (HighscoreManager.CurrentPage + 1) + " / " + HighscoreManager.MaxPages;
            buttonFlipForward.isEnabled = (HighscoreManager.CurrentPage + 1 < HighscoreManager.MaxPages);
            buttonFlipBackward.isEnabled = (HighscoreManager.CurrentPage > 0);
            DestroyElements();
            // Flipped after each row so consecutive rows alternate, starting with false on the
            // first row.
            bool colorSwitch = false;
            foreach (var item in HighscoreManager.Highscore)
            {
                var uiObj = Instantiate(highscoreElementPrefab.gameObject).GetComponent<GUIHighscoreElement>();
                // Reparenting keeps the world scale, so local scale is reset to one to let the row
                // take the table's scale.
                uiObj.transform.parent = table.transform;
                uiObj.transform.localScale = Vector3.one;
                uiObj.Initialize(item, colorSwitch);
                colorSwitch = !colorSwitch;
                highscoreElements.Add(uiObj);
            }
            table.repositionNow = true;
            StartCoroutine(CenterOnSearchString());
        }
        else
        {
            showPlayerPos = false;
        }
        // The page view shows only when no player is searched, and the jump button's label names
        // the mode it will switch to.
        pageView.SetActive(string.IsNullOrEmpty(HighscoreManager.PlayerNameSearched));
        labelButtonJump.text = (string.IsNullOrEmpty(HighscoreManager.PlayerNameSearched)) ? TranslationManager.GetTranslation("highscore_jumpToPlayer") : TranslationManager.GetTranslation("highscore_jumpToOverview");
    }

    public void TogglePoints()
    {
        // Initialize runs only when this toggle is on and the sort really changes, so re-selecting
        // the current sort does not reload; a new sort starts at page 0.
        if (togglePoints.value && HighscoreManager.Sorting != HighscoreManager.HighscoreSorting.Score)
        {
            HighscoreManager.Initialize(HighscoreManager.HighscoreSorting.Score, 0);
        }
    }

    public void ToggleCustomers()
    {
        if (toggleCustomers.value && HighscoreManager.Sorting != HighscoreManager.HighscoreSorting.Quests)
        {
            HighscoreManager.Initialize(HighscoreManager.HighscoreSorting.Quests, 0);
        }
    }

    public void ToggleTasks()
    {
        if (toggleTasks.value && HighscoreManager.Sorting != HighscoreManager.HighscoreSorting.Tasks)
        {
            HighscoreManager.Initialize(HighscoreManager.HighscoreSorting.Tasks, 0);
        }
    }

    public void OnClickForward()
    {
        // No bounds check here; Open disables the forward and back buttons at the last and first
        // page.
        HighscoreManager.Initialize(HighscoreManager.CurrentPage + 1);
    }

    public void OnClickBackward()
    {
        HighscoreManager.Initialize(HighscoreManager.CurrentPage - 1);
    }

    public void OnClickSearch()
    {
        HighscoreManager.SearchPlayer();
    }

    public void OnClickJump()
    {
        // With no search active this jumps to the local player's name, otherwise it returns to
        // page 0 of the overview.
        if (string.IsNullOrEmpty(HighscoreManager.PlayerNameSearched))
        {
            HighscoreManager.Initialize(GameManager.Player.Name);
        }
        else
        {
            HighscoreManager.Initialize(0);
        }
        showPlayerPos = !showPlayerPos;
    }

	public override void Close()
    {
        showPlayerPos = false;
        DestroyElements();
        base.Close();
    }

    private void DestroyElements()
    {
        highscoreElements.ForEach(DestroyElement);
        highscoreElements.Clear();
    }
}
