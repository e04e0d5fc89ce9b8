using System.Collections.Generic;

/// <summary>
/// Holds the player's achievements. Each achievement name has several levels, each with its own
/// goal and reward; the profile tab shows them filtered as active, next or finished.
/// </summary>
public static class AchievementManager
{
    #region Variables

    /// <summary>
    /// All levels of all achievements, in the order the server sent them.
    /// </summary>
    public static List<Achievement> Achievements { get; private set; }

    #endregion

    #region Functions

    public static void Initialize()
    {
        NetworkRequests.GetAchievements();
    }

    /// <summary>
    /// Stores the list and shows it in the achievements tab, opening the profile menu first when
    /// it is not open.
    /// </summary>
    public static void InitializeCallback(List<Achievement> achievements)
    {
        if (GameManager.ActualGameState != GameManager.GameState.Profile)
        {
            GameManager.OpenProfileMenu();
        }

        Achievements = achievements;
        ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).OpenTabAchievements();
    }

    /// <summary>
    /// Per achievement name the level being worked on: the lowest level not reached yet, or the
    /// highest level when all are reached.
    /// </summary>
    public static List<Achievement> GetOnlyActiveAchievements()
    {
        var result = new List<Achievement>();
        foreach (List<Achievement> levels in GetLevelsByName())
        {
            Achievement active = levels.Find(obj => !obj.IsFinished);
            result.Add(active ?? levels[levels.Count - 1]);
        }
        return result;
    }

    /// <summary>
    /// Per achievement name the level after the one being worked on; names without such a level
    /// are left out.
    /// </summary>
    public static List<Achievement> GetOnlyNextAchievements()
    {
        var result = new List<Achievement>();
        foreach (List<Achievement> levels in GetLevelsByName())
        {
            int activeIndex = levels.FindIndex(obj => !obj.IsFinished);
            if (activeIndex >= 0 && activeIndex + 1 < levels.Count)
            {
                result.Add(levels[activeIndex + 1]);
            }
        }
        return result;
    }

    /// <summary>
    /// Every level whose goal is reached, grouped by name, lowest level first.
    /// </summary>
    public static List<Achievement> GetOnlyFinishedAchievements()
    {
        var result = new List<Achievement>();
        foreach (List<Achievement> levels in GetLevelsByName())
        {
            result.AddRange(levels.FindAll(obj => obj.IsFinished));
        }
        return result;
    }

    /// <summary>
    /// The icon is the same for every level of an achievement, e.g. "achievement_visitors".
    /// </summary>
    public static string GetSpriteFromName(Achievement achievement)
    {
        return "achievement_" + achievement.Name.ToLower();
    }

    /// <summary>
    /// The levels of each name sorted from the lowest up; names keep the order of their first
    /// appearance. Empty before the first list arrives.
    /// </summary>
    private static List<List<Achievement>> GetLevelsByName()
    {
        var groups = new List<List<Achievement>>();
        if (Achievements == null)
        {
            return groups;
        }

        var byName = new Dictionary<string, List<Achievement>>();
        foreach (Achievement achievement in Achievements)
        {
            List<Achievement> levels;
            if (!byName.TryGetValue(achievement.Name, out levels))
            {
                levels = new List<Achievement>();
                byName.Add(achievement.Name, levels);
                groups.Add(levels);
            }
            levels.Add(achievement);
        }

        groups.ForEach(levels => levels.Sort((x, y) => x.Level.CompareTo(y.Level)));
        return groups;
    }

    #endregion

    #region Classes

    /// <summary>
    /// One level of an achievement: Name is the translation suffix of "Achievement_head_",
    /// "Achievement_desc_" and Level of "Achievement_suffix_".
    /// </summary>
    public class Achievement
    {
        public string Name;
        public int Level;
        public int CurrentAmount;
        public int GoalAmount;
        public int EXPReward;
        public int MoneyReward;
        public int DiamondReward;

        public bool IsFinished
        {
            get { return CurrentAmount >= GoalAmount; }
        }
    }

    #endregion
}
