/*
 * Runs the circus show window: it builds one GUICircusShowCharacterSlot per character, lays out
 * the list, and previews the rewards for the characters in CircusShowManager's selection. Open
 * sets the static Instance, rebuilds the slots through LoadAllActors, shows the arena and blocks
 * other input; Close reverses this and destroys the slots through Cleanup. Slots call
 * CenterOnActor and DisableActorSlots through Instance, so it must be set before they run.
 * FixedUpdate refreshes the show cooldown display and the start button, and a help press runs a
 * demo animation on every slot until the overlay is tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Characters;
using Circus.Dialogs;
using Circus.Tutorials;
using UnityEngine;

public class GUICircusShowNew : GUIBase
{
    [SerializeField] private List<UITweener> arrowAlphaTween;
    [SerializeField] private List<UIProgressBar> barOverallHappiness;
    [SerializeField] private GameObject buttonOverlay;
    [SerializeField] private GameObject buttonHelp;
    [SerializeField] private UIButton buttonStartShow;
    [SerializeField] private UIButton buttonSkipCooldown;
    [SerializeField] private UIGrid charSlotGrid;
    [SerializeField] private UIScrollBar charSlotScrollBar;
    [SerializeField] private UIScrollView charSlotScrollview;
    /// <summary>
    /// Filled by LoadAllActors in display order, available characters first and busy ones after;
    /// Cleanup destroys and clears them.
    /// </summary>
    private List<GUICircusShowCharacterSlot> charSlot = new List<GUICircusShowCharacterSlot>();
    private bool helpButtonDisabled;
    /// <summary>
    /// Debounce in seconds: reset to 1, counted down in FixedUpdate, and while positive both help
    /// presses and overlay taps are ignored.
    /// </summary>
    private float helpButtonTimer = 1f;
    [SerializeField] private UILabel labelBonus;
    [SerializeField] private UILabel labelOverallHappiness;
    [SerializeField] private UILabel labelRewardExperience;
    [SerializeField] private UILabel labelRewardMoney;
    [SerializeField] private UILabel labelShowTimer;
    [SerializeField] private GameObject prefabCharSlot;
    /// <summary>
    /// Scene-placed slots that mirror the selection; Cleanup only resets them and never destroys
    /// them.
    /// </summary>
    [SerializeField] private List<GUICircusShowSelectedCharacterSlot> selectedCharSlot;

    public static GUICircusShowNew Instance { get; set; }

    /// <summary>
    /// With six or more slots the list scrolls, and this brings the given character's slot into
    /// view. With fewer, an unforced call does nothing and a forced call ignores the character and
    /// places the grid at a fixed x offset per slot count, from 70 for one slot down to -206 for
    /// five; a count of 0 matches no case and leaves the grid where it is.
    /// </summary>
    public static void CenterOnActor(CircusCharacterModel character, bool force = false)
    {
        if (Instance.charSlot.Count < 6 && !force)
        {
            return;
        }
        if (Instance.charSlot.Count < 6 && force)
        {
            switch (Instance.charSlot.Count)
            {
                case 1:
                    Instance.charSlotGrid.transform.localPosition = new Vector3(70, 13, 0);
                    break;
                case 2:
                    Instance.charSlotGrid.transform.localPosition = new Vector3(0, 13, 0);
                    break;
                case 3:
                    Instance.charSlotGrid.transform.localPosition = new Vector3(-70, 13, 0);
                    break;
                case 4:
                    Instance.charSlotGrid.transform.localPosition = new Vector3(-140, 13, 0);
                    break;
                case 5:
                    Instance.charSlotGrid.transform.localPosition = new Vector3(-206, 13, 0);
                    break;
            }
            return;
        }
        var slotToCenterOn = Instance.charSlot.Find(obj => obj.Character.Equals(character));
        if (slotToCenterOn != null)
        {
            var index = 0;
            for (var i = 0; i < Instance.charSlot.Count; i++)
            {
                if (character.Equals(Instance.charSlot[i].Character))
                {
                    break;
                }
                index ++;
            }
            // An unforced request for one of the first four slots only resets the scroll bar to 0;
            // later slots, or any forced call, are centred with UICenterOnChild.
            if (index < 4 && !force)
            {
                Instance.charSlotScrollBar.value = 0;
                return;
            }
            Instance.charSlotGrid.GetComponent<UICenterOnChild>().CenterOn(slotToCenterOn.transform);
        }
    }

    /// <summary>
    /// Null entries are skipped when summing, and happiness is averaged over the counted characters
    /// only; an empty selection gives all zeros and a disabled start button.
    /// </summary>
    public static void UpdateRewards()
    {
        float avgHappiness = 0;
        float rewardMultiplier = 0;
        var characterCount = 0;
        float rewardMoney = 0;
        float rewardExperience = 0;
        foreach (var character in CircusShowManager.Instance.SelectedCharsForShow)
        {
            if (character != null)
            {
                rewardMoney += character.RewardsMoney;
                rewardExperience += character.RewardExperience;
                avgHappiness += character.Happiness;
                characterCount++;
            }
        }
        if (characterCount > 0)
        {
            avgHappiness /= characterCount;
        }
        // Average happiness times the bonus factor is a percentage added to both rewards. Example:
        // money 100 and 50 with happiness 80 and 60 averages 70; with a factor of 0.5 the bonus is
        // 35, so money becomes 150 + 52.5 and the label shows the ceiling, 203.
        rewardMultiplier = avgHappiness*CircusShowManager.Instance.HappinessBonusFactor;
        rewardMoney += rewardMoney*rewardMultiplier*0.01f;
        rewardExperience += rewardExperience*rewardMultiplier*0.01f;
        Instance.labelRewardExperience.text = Mathf.CeilToInt(rewardExperience).ToString();
        Instance.labelRewardMoney.text = Mathf.CeilToInt(rewardMoney).ToString();
        Instance.labelOverallHappiness.text = Mathf.FloorToInt(avgHappiness) + "%";
        // The bonus label uses the floored average, so an average of 70.5 is shown as 70 times the
        // factor.
        Instance.labelBonus.text = "+" + ((Mathf.Floor(avgHappiness))*
            CircusShowManager.Instance.HappinessBonusFactor) + "%";
        foreach (var bar in Instance.barOverallHappiness)
        {
            bar.value = Mathf.FloorToInt(avgHappiness)*0.01f;
        }
        // The arrow fades replay from the beginning on every update.
        foreach (var tween in Instance.arrowAlphaTween)
        {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        // Counts list entries, including null ones skipped in the sums above.
        Instance.SetStartButton(CircusShowManager.Instance.SelectedCharsForShow.Count > 0);
    }

    public override void Close()
    {
        base.Close();
        InputManager.BlockInput = false;
        // Destroys the generated slots so the next Open rebuilds them from current data.
        Cleanup();
        NoticeManager.Instance.UpdateTimer = 0;
    }

    /// <summary>
    /// Locks every slot in both lists; GUICircusShowCharacterSlot calls this after the first
    /// selection at player level 1.
    /// </summary>
    public void DisableActorSlots()
    {
        foreach (var slot in selectedCharSlot)
        {
            slot.ClicksNotAllowed = true;
        }
        foreach (var slot in charSlot)
        {
            slot.ClicksNotAllowed = true;
        }
    }

    public void EnableActorSlots()
    {
        foreach (var slot in selectedCharSlot)
        {
            slot.ClicksNotAllowed = false;
        }
        foreach (var slot in charSlot)
        {
            slot.ClicksNotAllowed = false;
        }
    }

    public void EnableHelpButton(bool enabled)
    {
        helpButtonDisabled = !enabled;
    }

    public void OnClickClose()
    {
        BuildingArena.Hide();
        GameManager.CloseOpenWindow();
    }

    public void OnClickHelp()
    {
    }

    public void OnClickInfo()
    {
        OnClickClose();
        GameManager.GetGUIElement<GUIInfo>().Open();
    }

    /// <summary>
    /// In a tutorial the tap advances the tutorial step; otherwise, while the help button is still
    /// pulsing, it ends the help demo by stopping the pulse, closing the dialog, stopping every
    /// slot's simulation and hiding the overlay.
    /// </summary>
    public void OnClickOverlay()
    {
        if (helpButtonTimer > 0)
        {
            return;
        }
        if (TutorialManager.InTutorial)
        {
            TutorialManager.ClickedOnStepTarget();
        }
        else if (buttonOverlay.activeSelf && buttonHelp.GetComponent<TweenScale>().enabled)
        {
            buttonHelp.GetComponent<TweenScale>().ResetToBeginning();
            buttonHelp.GetComponent<TweenScale>().enabled = false;
            buttonHelp.transform.localScale = new Vector3(1, 1, 1);
            DialogManager.CloseDialog();
            foreach (var slot in charSlot)
            {
                slot.StopSimulation();
            }
            buttonOverlay.SetActive(false);
            // Restarts the debounce, so a help press within the next second is ignored.
            helpButtonTimer = 1f;
        }
    }

    public void OnClickStartShow()
    {
        // The show starts only once its cooldown has run out; otherwise the skip-show-cooldown
        // window opens.
        if (CircusShowManager.Instance.ShowCooldownTimer <= 0)
        {
            OnClickClose();
            CircusShowManager.StartShow();
        }
        else
        {
            GameManager.GetGUIElement<GUISkipShowCooldown>().Initialize();
        }
    }

    public void OnClickSkipCooldown()
    {
        GameManager.GetGUIElement<GUISkipShowCooldown>().Initialize(false);
    }

    /// <summary>
    /// Shows the help dialog, puts every slot into its demo loop with the overlay on top, and
    /// starts the help button pulse; OnClickOverlay undoes these steps.
    /// </summary>
    public void OnPressHelp()
    {
        if (helpButtonDisabled || helpButtonTimer > 0)
        {
            return;
        }
        helpButtonTimer = 1f;
        var tutorialDialog = new Dialog
        {
            DialogType = Dialog.DialogTypes.SmallRight,
            TransKeyMain = "dialog_circusshow",
            DialogMode = Dialog.InteractionMode.TapToContinue
        };
        DialogManager.ShowDialog(tutorialDialog);
        foreach (var slot in charSlot)
        {
            slot.StartSimulation();
        }
        buttonOverlay.SetActive(true);
        // From level 12 the first help press stores a per-player PlayerPrefs key, which stops Open
        // from pulsing the help button on later opens.
        if (GameManager.Player.Level >= 12 &&
            !PlayerPrefs.HasKey("CircusShowHelpButtonIntroduction_" + GameManager.Player.ID))
        {
            PlayerPrefs.SetInt("CircusShowHelpButtonIntroduction_" + GameManager.Player.ID, 1);
        }
        buttonHelp.GetComponent<TweenScale>().enabled = true;
        buttonHelp.GetComponent<TweenScale>().ResetToBeginning();
        buttonHelp.GetComponent<TweenScale>().PlayForward();
    }

    public void OnReleaseHelp()
    {
        if (helpButtonDisabled)
        {
            return;
        }
    }

    public override void Open()
    {
        Instance = this;
        LoadAllActors();
        // With no characters the window returns before base.Open, so it is not shown and input
        // stays unblocked.
        if (Instance.charSlot == null || Instance.charSlot.Count == 0)
        {
            return;
        }
        if (CircusShowManager.Instance.SelectedCharsForShow.Count > 0)
        {
            UpdateRewards();
        }
        if (GameManager.Player.Level >= 12 &&
            !PlayerPrefs.HasKey("CircusShowHelpButtonIntroduction_" + GameManager.Player.ID))
        {
            buttonHelp.GetComponent<TweenScale>().enabled = true;
            buttonHelp.GetComponent<TweenScale>().ResetToBeginning();
            buttonHelp.GetComponent<TweenScale>().PlayForward();
        }
        base.Open();
        InputManager.BlockInput = true;
        BuildingArena.Show();
        Instance.SetStartButton(CircusShowManager.Instance.SelectedCharsForShow.Count > 0);
        // Fewer than six slots fit without scrolling, so scrolling and auto-centering are switched
        // off and the forced CenterOnActor places the grid.
        if (Instance.charSlot.Count < 6)
        {
            Instance.charSlotScrollview.enabled = false;
            Instance.charSlotScrollBar.enabled = false;
            Instance.charSlotGrid.GetComponent<UICenterOnChild>().enabled = false;
            CenterOnActor(Instance.charSlot[0].Character, true);
        }
        else
        {
            Instance.charSlotScrollview.enabled = true;
            Instance.charSlotScrollBar.enabled = true;
            Instance.charSlotGrid.GetComponent<UICenterOnChild>().enabled = true;
        }
        // With six or more slots this sets the scroll bar to 0, since the first slot has index 0;
        // with fewer it returns at once.
        CenterOnActor(Instance.charSlot[0].Character, false);
        // Invoke finds the method by its name string, so renaming DisableCenterOnChildComponent
        // breaks this without a compile error; UICenterOnChild stays enabled for half a second
        // before it is turned off.
        Invoke("DisableCenterOnChildComponent", 0.5f);
    }

    private void Awake()
    {
        // Also set here so static calls made before Open find the window.
        Instance = this;
    }

    private void Cleanup()
    {
        foreach (var slot in charSlot)
        {
            if (slot != null)
            {
                Destroy(slot.gameObject);
            }
        }
        charSlot.Clear();
        // Selected slots only get their empty look back; each picks its character up again on its
        // next refresh.
        foreach (var slot in selectedCharSlot)
        {
            slot.ResetSlot();
        }
    }

    private void DisableCenterOnChildComponent()
    {
        Instance.charSlotGrid.GetComponent<UICenterOnChild>().enabled = false;
    }

    private void FixedUpdate()
    {
        // Keeps falling below zero; only whether it is positive matters.
        helpButtonTimer -= Time.fixedDeltaTime;
        // While the show cooldown runs, the remaining time and the skip button are shown and the
        // start button keeps its last state.
        if (CircusShowManager.Instance.ShowCooldownTimer > 0)
        {
            labelShowTimer.text = Mathf.FloorToInt(CircusShowManager.Instance.ShowCooldownTimer)
                .ConvertSecondsToTimeString(TimeAddon.TimeFormatOptions.AutomaticSingleDigits);
            labelShowTimer.gameObject.SetActive(true);
            SetSkipShowCooldownButton(true);
        }
        else
        {
            SetStartButton(CircusShowManager.Instance.SelectedCharsForShow.Count > 0);
            labelShowTimer.gameObject.SetActive(false);
            SetSkipShowCooldownButton(false);
        }
    }

    private void LoadAllActors()
    {
        // Removes earlier slots first, so repeated opens do not stack duplicates.
        Cleanup();

        // Available characters are ordered by the index of their building type in ModelPriority,
        // then by ~Level, the bitwise complement, which sorts levels in descending order: ~10 is
        // -11 and ~5 is -6, so level 10 comes first. A type missing from ModelPriority gets index
        // -1 and sorts ahead of every listed type.
        var charsAvailable =
            CircusCharacterManager.AllModels.FindAll(
                obj => obj.Cooldown <= 0f && obj.TrainingTimer <= 0).OrderBy(obj => CircusCharacterManager.ModelPriority.IndexOf(obj.Building.Data.Type)).ThenBy(obj => ~obj.Level).ToList();

        // This filter is the negation of the one above; busy characters follow in ascending
        // CooldownOrTrainingTimer.
        var charsTraining =
            CircusCharacterManager.AllModels.FindAll(
                obj => obj.Cooldown > 0f || obj.TrainingTimer > 0).OrderBy(
                    obj => obj.CooldownOrTrainingTimer).ToList();

        // Both names refer to the same list object, so AddRange also extends charsAvailable.
        var allCharList = charsAvailable;
        allCharList.AddRange(charsTraining);
        foreach (var model in allCharList)
        {
            var slotInstance = Instantiate(prefabCharSlot);
            slotInstance.SetActive(true);
            // Assigning parent keeps the world position, so the local position and scale are reset
            // after reparenting.
            slotInstance.transform.parent = charSlotGrid.transform;
            slotInstance.transform.localPosition = Vector3.zero;
            slotInstance.transform.localScale = new Vector3(1, 1, 1);
            // Runs after each added slot, so the grid lays out every slot added so far.
            charSlotGrid.Reposition();
            var charSlotInstance = slotInstance.GetComponent<GUICircusShowCharacterSlot>();
            charSlotInstance.Initialize(model);
            charSlot.Add(charSlotInstance);
        }
    }

    private void SetStartButton(bool enabled)
    {
        if (enabled)
        {
            buttonStartShow.isEnabled = true;
        }
        else
        {
            buttonStartShow.isEnabled = false;
        }
    }

    private void SetSkipShowCooldownButton(bool enabled)
    {
        if (enabled)
        {
            buttonSkipCooldown.gameObject.SetActive(true);
        }
        else
        {
            buttonSkipCooldown.gameObject.SetActive(false);
        }
    }
}
