/*
 * Rating popup with star buttons: Open empties every star and disables the rate button, ClickStar
 * fills the stars up to the clicked one, and OnClickRate counts gold stars from the sprite names
 * to choose between the store page and a feedback page. Close always advances the main popup stack
 * before closing itself.
 */
using System;
using System.Linq;
using UnityEngine;

public class GUIRating : GUIBase
{
    [SerializeField]
    private UIToggle toggleNeverAgain;

    [SerializeField]
    private UIButton _btnRateNow;

    [SerializeField]
    private UISprite[] _sprStars;

    public override void Close()
    {
        GameManager.GetPopupStack(GameManager.PopupStacks.Main).Next();
        base.Close();
    }

    public override void Open()
    {
        _btnRateNow.isEnabled = false;
        _btnRateNow.gameObject.SetActive(false);
        _btnRateNow.gameObject.SetActive(true);

        foreach (UISprite star in _sprStars)
        {
            star.spriteName = "icon_star_empty";
        }

        base.Open();
    }

    public void ClickStar(int index)
    {
        if (index >= _sprStars.Length || index < 0)
        {
            return;
        }

        // For index 2, stars 0 to 2 turn gold and the loop below empties stars 4 and 3.
        for (int i = 0; i <= index; i++)
        {
            _sprStars[i].spriteName = "goldstar";
        }

        for (int i = 4; i > index; i--)
        {
            _sprStars[i].spriteName = "icon_star_empty";
        }

        _btnRateNow.isEnabled = true;
        _btnRateNow.gameObject.SetActive(false);
        _btnRateNow.gameObject.SetActive(true);
    }

    public void OnClickRate()
    {
        // Count amount of stars.
        int starCount = _sprStars.Count(star => string.Equals(star.spriteName, "goldstar"));
        // Four or five gold stars open the store page; three or fewer open the feedback page using
        // the system language's code in lower case.
        if (starCount > 3)
        {
            GameManager.OpenGameStorePage();
        }
        else
        {
            Application.OpenURL("https://support.gamehelp.example/" + Languages.LanguageHelper.GetLanguageCode(Application.systemLanguage).ToLower() + "/app_feedback/" + 101);
        }

        Close();
    }

    public void OnClickClose()
    {
        // Set preferences to no more unwanted ratings
        if (toggleNeverAgain.value)
        {
            RatingManager.ShowRatingWindow = false;
        }

        Close();
    }
}
