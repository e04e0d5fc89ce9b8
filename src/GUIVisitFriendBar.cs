/*
 * Bar shown while visiting friends' farms. Open plays its tween forward and enables all listed
 * buttons, and Close plays the tween back and disables them, without calling the base class. The
 * click handlers hand off to GameManager and RelationsManager for going home, the relations list
 * and moving between farms.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIVisitFriendBar : GUIBase
{
    [SerializeField]
    private List<UIButton> buttons;

    [SerializeField]
    private UITweener tween;

    [SerializeField]
    private UIButton _btnHome;
    [SerializeField]
    private UITweener _twnHomeButton;

    public override void Open()
    {
        this.tween.PlayForward();
        this.buttons.ForEach((obj) =>
        {
            obj.enabled = true;
        });
    }

    public void HighlightHomeButton()
    {
        // The friend tutorial step is stored per player in PlayerPrefs. Below step 4, the home
        // button gets a copy of the template tween once; the TweenScale check stops a second copy
        // being added.
        if (PlayerPrefs.GetInt("FriendTutorial_" + GameManager.Player.ID, 0) < 4)
        {
            if (_btnHome.GetComponent<TweenScale>() == null)
            {
                _twnHomeButton.CopyComponent(_btnHome.gameObject);
            }
        }
    }

    public override void Close()
    {
        this.tween.PlayReverse();
        this.buttons.ForEach((obj) =>
        {
            obj.enabled = false;
        });
    }

    public void OnClickHome()
    {
        GameManager.GoBackToOwnFarm();
    }

    public void OnClickRelations()
    {
        RelationsManager.Initialize();
    }

    public void OnClickChangeFarmBackwards()
    {
        RelationsManager.VisitPreviousFarm();
    }

    public void OnClickChangeFarmForward()
    {
        RelationsManager.VisitNextFarm();
    }
}
