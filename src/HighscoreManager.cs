/*
 * Requests highscore lists from the server under a chosen sorting, either one page or a search by
 * player name, and keeps the returned rows and paging values in static state. The Initialize
 * overloads record the sorting and the searched name, then send the request. InitializeCallback
 * stores the result, switches to the profile menu if needed and opens its highscore tab, which
 * reads this state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HighscoreManager : MonoBehaviour
{
    public enum HighscoreSorting
    {
        Score, Quests, Tasks
    }

    public class HighscoreData
    {
        public string Name;

        public int Rank;

        public int Level;

        public int Points;

        public int Quests;

        public int Tasks;

        public bool BlockedForPlayer;
    }

    /// <summary>
    /// Stays Score, the enum's zero value, until a request sets it; the overloads without a sorting
    /// argument reuse the last value.
    /// </summary>
    public static HighscoreSorting Sorting
    {
        get;
        private set;
    }

    public static List<HighscoreData> Highscore
    {
        get;
        private set;
    }

    public static int CurrentPage
    {
        get;
        private set;
    }

    public static int MaxPages
    {
        get;
        private set;
    }

    public static string PlayerNameSearched
    {
        get;
        private set;
    }

    public static void Initialize()
    {
        Initialize(Sorting, 0);
    }

    public static void Initialize(int page)
    {
        PlayerNameSearched = string.Empty;
        Initialize(Sorting, page);
    }

    public static void Initialize(string playerName)
    {
        Initialize(Sorting, playerName);
    }

    public static void Initialize(HighscoreSorting sorting, int page)
    {
        PlayerNameSearched = string.Empty;
        Sorting = sorting;
        // The server receives the enum name in lower case, so Quests is sent as "quests".
        NetworkRequests.GetHighscore(sorting.ToString().ToLower(), page);
    }

    public static void Initialize(HighscoreSorting sorting, string playerName)
    {
        Sorting = sorting;
        PlayerNameSearched = playerName;
        NetworkRequests.GetHighscore(sorting.ToString().ToLower(), playerName);
    }

    public static void InitializeCallback(List<HighscoreData> highscoreData, int maxPages, int currentPage)
    {
        if (GameManager.ActualGameState != GameManager.GameState.Profile)
        {
            GameManager.OpenProfileMenu();
        }
        // These values are stored before OpenTabHighscore runs, so the tab shows the new rows and
        // page numbers.
        CurrentPage = currentPage;
        MaxPages = maxPages;
        Highscore = highscoreData;
        ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabHighscore();
    }

    public static void SearchPlayer()
    {
        SearchManager.Initialize(SearchManager.SearchMode.Highscore);
    }
}
