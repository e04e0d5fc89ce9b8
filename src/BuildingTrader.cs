using System;
using System.Security.Authentication.ExtendedProtection;
using UnityEngine;

/// <summary>
/// Trader building script
/// </summary>
public class BuildingTrader : Building {
    /// <summary>Static reference to building singleton instance</summary>
    public static BuildingTrader Instance;
    /// <summary>Reference to building animator</summary>
    public Animator Animator;
    /// <summary>Display pin for not yet available</summary>
    private UIObjectInfoDisplay notYetActivePin;
    /// <summary>Display pin for timer</summary>
    private UIObjectInfoDisplay timeDisplay;
    /// <summary>Reference to sparkle particle system</summary>
    [SerializeField]
    private ParticleSystem _appearParticleSystem;
    /// <summary>Reference to tween for highlight</summary>
    [SerializeField]
    private UITweener _tweenHightlighted;

    /// <summary>
    /// Gets current pin that is active
    /// </summary>
    public override UIObjectInfoDisplay ActualDisplay {
        get {
            return finishedDisplay != null ? finishedDisplay
                : ConstructionDisplay != null ? ConstructionDisplay
                : EndConstructionDisplay != null ? EndConstructionDisplay
                : notYetActivePin;
        }
    }

    /// <summary>
    /// Show not yet available pin
    /// </summary>
    public void ShowNotYetAvailablePin() {
        if (notYetActivePin == null) {
            // The not-yet-available pin reuses the decoration finished display, without the loupe
            // sound.
            notYetActivePin = ObjectInfoDisplayManager.CreateDecorationFinishedDisplay(transform);
            notYetActivePin.PlayLoupeSound = false;
            notYetActivePin.ChangeButtonEvent(new EventDelegate(Action));
            notYetActivePin.SetMoveAction(new Vector3(0, 1.25f, 0), 1, false);
        }
    }

    /// <summary>
    /// Hide not yet available pin
    /// </summary>
    public void HideNotYetAvailablePin() {
        if (notYetActivePin != null) {
            ObjectInfoDisplayManager.DestroyDisplay(notYetActivePin);
        }
    }

    /// <summary>
    /// Change state of current pin to display new state
    /// </summary>
    public void ChangeState() {
        // Call this whenever the current trade changes so the pins match it.
        ChangeObjectInfoDisplay();
    }

    /// <summary>
    /// Gets true if finished display is active
    /// </summary>
    /// <returns>True if finished pin is active</returns>
    public bool FinishedPinActive() {
        if (finishedDisplay != null) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hide current pin
    /// </summary>
    public void HidePin() {
        SetFinishedDisplay(false);
    }

    /// <summary>
    /// Initializes building with current level data
    /// </summary>
    /// <param name="buildingData"></param>
    public override void Initialize(BuildingManager.BuildingData buildingData) {
        IsEnabled = true;
        data = buildingData;
    }

    /// <summary>
    /// Gets true if timer for next trading is displayed
    /// </summary>
    /// <returns>True if timer pin is displayed</returns>
    public bool TimerPinActive() {
        if (timeDisplay != null) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Show the display wheter parent is inactive or not
    /// </summary>
    /// <param name="setActive">Set true to activate display</param>
    protected override void SetFinishedDisplay(bool setActive) {
        if (GameManager.ActualVisitedFriendID.HasValue) {
            return;
        }

        if (setActive) {
            if (finishedDisplay == null) {
                finishedDisplay = ObjectInfoDisplayManager.CreateTaskFinishedDisplay(transform);
                finishedDisplay.ChangeButtonEvent(new EventDelegate(Action));
                finishedDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1, false);
            }
        }
        else {
            if (finishedDisplay != null) {
                ObjectInfoDisplayManager.DestroyDisplay(finishedDisplay);
            }
        }
    }

    /// <summary>
    /// Called when building is about to be initialized by game
    /// </summary>
    protected override void Awake() {
        // base.Awake is not called here, unlike in the other buildings.
        IsEnabled = true;
        Instance = this;
    }

    /// <summary>
    /// Change type of object info display (timer or finished pin)
    /// </summary>
    private void ChangeObjectInfoDisplay() {
        var trading = TradingManager.CurrentTrading;

        if (trading != null) {
            // The timer pin and the finished pin are exclusive: time left shows the timer, and
            // zero or less shows the finished pin.
            SetTimeDisplay(trading.SecondsLeft > 0);
            SetFinishedDisplay(trading.SecondsLeft <= 0);

            if (timeDisplay != null) {
                // The remaining seconds are truncated to whole seconds.
                timeDisplay.ChangeTimer((int) trading.SecondsLeft, null);
            }
        }
        else {
            // Without a current trade, only the finished pin is removed; the timer pin is left as
            // it is.
            HidePin();
        }
    }

    /// <summary>
    /// Applies the current state of info display
    /// </summary>
    /// <param name="setActive">Set true to activate display</param>
    private void SetTimeDisplay(bool setActive) {
        if (GameManager.ActualVisitedFriendID.HasValue) {
            return;
        }

        if (setActive) {
            if (timeDisplay == null) {
                PlayTween();
                timeDisplay = ObjectInfoDisplayManager.CreateTimeDisplay(transform);
                timeDisplay.SetMoveAction(new Vector3(0, 1.25f, 0), 1, false);
            }
        }
        else {
            if (timeDisplay != null) {
                ObjectInfoDisplayManager.DestroyDisplay(timeDisplay);
            }
        }
    }

    /// <summary>
    /// Stores camera position on click action
    /// </summary>
    /// <param name="overPin">Set true if this action came from pin</param>
    public override void ClickAction(bool overPin) {
        // The camera position is always stored before the click is handled, even when the camera
        // is moving.
        CameraController.StorePosition();
        base.ClickAction(overPin);
    }

    /// <summary>
    /// Highlights trader (enables/disables particle system and tween)
    /// </summary>
    /// <param name="highlight">True if highlighted, False otherwise</param>
    public void Highlight(bool highlight) {
        _appearParticleSystem.gameObject.SetActive(highlight);
        // The particle object and the tween are toggled together; the particles are played again
        // each time the highlight is turned on.
        _tweenHightlighted.enabled = highlight;

        if (highlight) {
            _appearParticleSystem.Play();
        }
    }
}
