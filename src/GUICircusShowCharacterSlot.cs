/*
 * Shows one circus character as a tappable slot in the show window's actor list and keeps it in
 * step with the character model. Initialize stores the model, then FixedUpdate re-runs UpdateSlot
 * every 0.1 seconds to derive Idle, Training or Cooldown from the model's timers, and that state
 * picks both the visuals and what a tap does. A press starts FillCircleSprite: holding still for
 * about 1.25 seconds jumps the camera to the actor, while a short tap is handled by OnClickButton.
 * StartSimulation and StopSimulation, called from the window's help button, run the same fill
 * animation as an endless demo loop.
 */
using System.Collections;
using System.Collections.Generic;
using Characters;
using Characters.Artists;
using Circus.Dialogs;
using Circus.Tutorials;
using UnityEngine;

public class GUICircusShowCharacterSlot : MonoBehaviour
{
    [SerializeField] private UIProgressBar barHappiness;
    [SerializeField] private GameObject buttonMain;
    [SerializeField] private Transform centerRightMarker;
    [SerializeField] private List<UISprite> charSprites;
    [SerializeField] private GameObject containerActive;
    [SerializeField] private GameObject containerHoldOverlay;
    [SerializeField] private GameObject containerNotActive;
    [SerializeField] private GameObject containerTimer;
    [SerializeField] private UILabel labelHappiness;
    [SerializeField] private UILabel labelLevel;
    [SerializeField] private UILabel labelTimer;
    [SerializeField] private GameObject overlaySelected;
    [SerializeField] private UISprite spriteCooldown;
    [SerializeField] private UISprite spriteFill;
    [SerializeField] private UISprite spriteFinger;
    [SerializeField] private UISprite spriteTrain;
    /// <summary>
    /// Set by Initialize; UpdateSlot reads it without a null check.
    /// </summary>
    private CircusCharacterModel character;
    private State currentState;
    /// <summary>
    /// Set once a press has lasted 0.25 seconds, so the click that follows the release is ignored
    /// and a long hold never also toggles selection; OnPressButton clears it at the start of each
    /// press.
    /// </summary>
    private bool noClick;
    /// <summary>
    /// True while the demo loop runs; press and release handlers then leave the fill sprite alone.
    /// </summary>
    private bool simulationInProgress;
    private float updateTimer = 0.1f;

    public Transform CenterRightMarker
    {
        get { return centerRightMarker; }
    }

    public CircusCharacterModel Character
    {
        get { return character; }
    }

    /// <summary>
    /// Set by GUICircusShowNew.DisableActorSlots and EnableActorSlots; while true, taps and holds
    /// do nothing, and during a tutorial a tap shows the blocked-action dialog.
    /// </summary>
    public bool ClicksNotAllowed { get; set; }

    public void Initialize(CircusCharacterModel characterModel)
    {
        character = characterModel;
        containerHoldOverlay.SetActive(false);
        UpdateSlot();
    }

    public void OnClickButton()
    {
        if (ClicksNotAllowed)
        {
            if (TutorialManager.InTutorial)
            {
                DialogManager.ShowBlockedUserActionDialog();
            }
            return;
        }
        if (noClick)
        {
            return;
        }
        // Acts on the state from the last refresh, at most 0.1 seconds old: Idle toggles
        // membership in the show, Cooldown opens the skip-cooldown window, Training closes popups
        // and moves the camera to the actor.
        switch (currentState)
        {
            case State.Cooldown:
                GameManager.GetGUIElement<GUICharacterSkipCooldown>()
                    .Initialize(character, GUICharacterSkipCooldown.Mode.TriggeredWithinCircusShow);
                break;
            case State.Idle:
                if (CircusShowManager.Instance.SelectedCharsForShow.Contains(character))
                {
                    CircusShowManager.RemoveActorFromShow(character);
                }
                else
                {
                    CircusShowManager.AddCharacterToShow(character);
                    // At player level 1 the first selection locks every slot in the window until
                    // EnableActorSlots is called.
                    if (GameManager.Player.Level == 1)
                    {
                        GUICircusShowNew.Instance.DisableActorSlots();
                    }
                }
                break;
            case State.Training:
                GameManager.ForceCloseAllPopups();
                ArtistManager.Instance.MoveCameraToActor(character, true, false, true, false);
                break;
        }
    }

    /// <summary>
    /// Same dispatch as OnClickButton without the noClick check and without an Idle case, so
    /// tapping an idle slot here does nothing; the camera call differs in its fourth argument.
    /// </summary>
    public void OnClickSkip()
    {
        if (ClicksNotAllowed)
        {
            if (TutorialManager.InTutorial)
            {
                DialogManager.ShowBlockedUserActionDialog();
            }
            return;
        }
        switch (currentState)
        {
            case State.Cooldown:
                GameManager.GetGUIElement<GUICharacterSkipCooldown>()
                    .Initialize(character, GUICharacterSkipCooldown.Mode.TriggeredWithinCircusShow);
                break;
            case State.Training:
                GameManager.ForceCloseAllPopups();
                ArtistManager.Instance.MoveCameraToActor(character, true, false, false, false);
                break;
        }
    }

    public void OnPressButton()
    {
        // && binds tighter than ||, so holds are ignored when clicks are blocked, or when both in
        // a tutorial and at player level 1.
        if (ClicksNotAllowed || TutorialManager.InTutorial && GameManager.Player.Level == 1)
        {
            return;
        }
        noClick = false;
        if (!simulationInProgress)
        {
            // The demo loop already drives the fill sprite; a second coroutine would change
            // fillAmount alongside it.
            StartCoroutine(FillCircleSprite(false));
        }
    }

    public void OnReleaseButton()
    {
        if (ClicksNotAllowed || TutorialManager.InTutorial && GameManager.Player.Level == 1)
        {
            return;
        }
        if (!simulationInProgress)
        {
            containerHoldOverlay.SetActive(false);
            // Stopping before the fill reaches 1 cancels the camera jump; noClick keeps its value,
            // so the click after a long hold is still ignored.
            StopAllCoroutines();
            spriteFill.fillAmount = 0f;
        }
    }

    public void StartSimulation()
    {
        // Cancels any user hold in progress so only the demo loop writes to the fill sprite.
        StopAllCoroutines();
        StartCoroutine(FillCircleSprite(true));
    }

    public void StopSimulation()
    {
        containerHoldOverlay.SetActive(false);
        StopAllCoroutines();
        spriteFill.fillAmount = 0f;
        simulationInProgress = false;
    }

    /// <summary>
    /// The slot's world position is captured at the start and compared exactly every frame; any
    /// change, such as the list scrolling under the finger, zeroes the fill and aborts, so dragging
    /// the list never triggers a jump. Fill grows by Time.deltaTime per frame, so reaching 1 takes
    /// about one second, about 60 frames of 0.0167 at 60 fps.
    /// </summary>
    private IEnumerator FillCircleSprite(bool simulationMode)
    {
        simulationInProgress = simulationMode;
        containerHoldOverlay.SetActive(true);
        spriteFinger.gameObject.SetActive(simulationMode);
        spriteFill.invert = true;
        spriteFill.fillAmount = 0f;
        var postition = transform.position;
        // Real presses first wait 0.25 seconds; lasting that long marks the press as a hold
        // through noClick before the visible fill starts.
        if (!simulationMode)
        {
            var time = 0f;
            while (time < 0.25f)
            {
                time += Time.deltaTime;
                if (!transform.position.Equals(postition))
                {
                    spriteFill.fillAmount = 0f;
                    break;
                }
                if (time >= 0.25f)
                {
                    noClick = true;
                }
                yield return new WaitForEndOfFrame();
            }
        }
        while (spriteFill.fillAmount < 1f)
        {
            spriteFill.fillAmount += Time.deltaTime;
            if (!transform.position.Equals(postition))
            {
                spriteFill.fillAmount = 0f;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        // Demo mode drains the circle back to empty with the fill direction flipped, then restarts
        // itself, looping until StopSimulation stops all coroutines.
        if (simulationMode)
        {
            spriteFill.invert = false;
            while (spriteFill.fillAmount > 0f)
            {
                spriteFill.fillAmount -= Time.deltaTime;
                if (!transform.position.Equals(postition))
                {
                    spriteFill.fillAmount = 0f;
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            StopAllCoroutines();
            StartCoroutine(FillCircleSprite(true));
            yield return null;
        }
        // Only a real hold that filled completely jumps to the actor; an aborted fill was reset to
        // 0 and skips this.
        if (!simulationMode && spriteFill.fillAmount >= 1f)
        {
            GameManager.ForceCloseAllPopups();
            NetworkRequests.SaveStat("Jump_to_Show_Actor", 1);
            ArtistManager.Instance.MoveCameraToActor(character, true, false, true, false);
            containerHoldOverlay.SetActive(false);
            spriteFill.fillAmount = 0f;
            StopAllCoroutines();
        }
    }

    private void FixedUpdate()
    {
        updateTimer -= Time.fixedDeltaTime;
        if (updateTimer <= 0)
        {
            UpdateSlot();
            updateTimer = 0.1f;
        }
    }

    private void UpdateSlot()
    {
        // Starts as Idle and is promoted below; Training is checked before Cooldown, so a
        // character with both shows the training timer.
        currentState = State.Idle;
        foreach (var sprite in charSprites)
        {
            sprite.spriteName = "Icon_b_" + character.Building.Data.Type;
        }
        labelLevel.text = character.Level.ToString();
        labelHappiness.text = character.Happiness + "%";
        // Happiness is shown as a percentage, so 75 becomes a bar value of 0.75.
        barHappiness.value = character.Happiness * 0.01f;
        // Seconds of training left against the realtime clock: started at 100 with a timer of 60,
        // at 130 this gives 30. The ModelTrainingState test below also counts the character as
        // training once this has run out.
        var trainingTimeLeft = character.TrainingStarttime + character.TrainingTimer - Time.realtimeSinceStartup;
        spriteTrain.gameObject.SetActive(false);
        spriteCooldown.gameObject.SetActive(false);
        if (trainingTimeLeft > 0 || character.ModelTrainingState != CircusCharacterModel.TrainingState.NotTraining)
        {
            currentState = State.Training;
            spriteTrain.gameObject.SetActive(true);
            // Times over 3600 seconds use the full format, shorter ones the single-digit format.
            labelTimer.text = ((int) trainingTimeLeft).ConvertSecondsToTimeString(
                trainingTimeLeft > 3600 ? TimeAddon.TimeFormatOptions.AutomaticFull : TimeAddon.TimeFormatOptions.AutomaticSingleDigits);
        }
        else if (character.Cooldown > 0)
        {
            currentState = State.Cooldown;
            spriteCooldown.gameObject.SetActive(true);
            labelTimer.text = ((int) character.Cooldown).ConvertSecondsToTimeString(character.Cooldown > 3600
                ? TimeAddon.TimeFormatOptions.AutomaticFull
                : TimeAddon.TimeFormatOptions.AutomaticSingleDigits);
        }
        // Busy or already selected characters get the inactive look; the timer container stays
        // visible only for busy characters that are not in the show.
        if (currentState != State.Idle || CircusShowManager.Instance.SelectedCharsForShow.Contains(character))
        {
            containerTimer.SetActive(true);
            if (CircusShowManager.Instance.SelectedCharsForShow.Contains(character))
            {
                containerTimer.SetActive(false);
            }
            containerActive.SetActive(false);
            containerNotActive.SetActive(true);
        }
        else
        {
            containerActive.SetActive(true);
            containerNotActive.SetActive(false);
        }
    }

    private enum State
    {
        Idle,
        Training,
        Cooldown
    }
}
