/*
 * Opens one tab of the profile menu. It records the chosen tab, closes every tab and refreshes the
 * coupon button on the profile menu GUI. It then starts the manager that feeds that tab and
 * switches the GUI to it.
 */
using UnityEngine;

public class ProfileManager : MonoBehaviour {
    public enum ProfileTab {
        Stats,
        Highscore,
        Achievement,
        Notices
    }

    public static ProfileTab ActualTab { get; private set; }

    public static void Initialize(ProfileTab tab) {
        ActualTab = tab;

        ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).CloseAllTabs();
        ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).SetCouponButton();

        // In each case the tab's manager is started before the GUI switches to that tab. Notices
        // is the exception: it calls NoticeManager.OpenSettings instead of an Initialize method.
        switch (ActualTab) {
            case ProfileTab.Stats:
                StatsManager.Initialize();
                ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).ChangeTabToStats();
                break;

            case ProfileTab.Highscore:
                HighscoreManager.Initialize();
                ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).ChangeTabToHighscore();
                break;

            case ProfileTab.Achievement:
                AchievementManager.Initialize();
                ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).ChangeTabToAchievements();
                break;

            case ProfileTab.Notices:
                NoticeManager.OpenSettings();
                ((GUIProfileMenu)GameManager.GetGUIElement(typeof(GUIProfileMenu))).ChangeTabToNotices();
                break;
        }
    }
}
