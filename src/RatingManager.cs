/*
 * Puts one popup on the main popup stack. The rating window is shown on even levels while a
 * PlayerPrefs flag allows it; the flag defaults to 1, meaning shown. Otherwise a diamond-purchase
 * info popup is shown.
 */
using UnityEngine;

public class RatingManager : MonoBehaviour {
    public static bool ShowRatingWindow {
        get {
            return PlayerPrefs.GetInt("ShowRatingWindow", 1) == 1;
        }

        set {
            PlayerPrefs.SetInt("ShowRatingWindow", value ? 1 : 0);
        }
    }

    public static void Initialize() {
        // Nothing is queued below level 11, or at the level stored as the one where the trader
        // trailer becomes usable.
        if (GameManager.Player.Level < 11 || TradingManager.LevelTraderTrailerUsable == GameManager.Player.Level)
            return;

        if (ShowRatingWindow && GameManager.Player.Level % 2 == 0)
            GameManager.GetPopupStack(GameManager.PopupStacks.Main).Add(GameManager.GetGUIElement<GUIRating>(), true);
        else
            GameManager.GetPopupStack(GameManager.PopupStacks.Main).Add(GameManager.GetGUIElement<GUIBuyDiamondsInfo>(), true);
    }
}
