/*
 * Runs two tutorial flows on one singleton, with progress kept in static fields. The step flow
 * picks a resume point with LoadTutorial, shows each step's dialog in StartStep, and moves on
 * through a target click, a polling coroutine for a ConditionStep, or a network callback. All
 * three advance through StartNextStep, which lets only one NextStep coroutine run, and each
 * finished step reports a running step total to the server. The screen flow moves through
 * tutorialSteps by step and screen index: it disables objects, wires the shared ActionDelegate
 * onto action objects, and tears each screen down in StopActualTutorialStep before starting the
 * next.
 */
using System;

namespace Circus.Tutorials
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Circus.Dialogs;
    using UnityEngine;

    public class TutorialManager : MonoBehaviourSingleton<TutorialManager>
    {
        /// <summary>
        /// The step most recently started by StartStep; it stays null until a step has been
        /// started.
        /// </summary>
        internal static TutorialStep CurrentStep { get { return _actTutorialStep; } }

        // --------------------------------------------------------------------

        public static Transform ArrowRootTransform { get { return Instance.ArrowRoot; } }
        [System.Obsolete]
        public AudioClip NextStepSound;
        /// <summary>
        /// Parent transform for indicator arrows made from prefabs that have no
        /// UIObjectInfoDisplay.
        /// </summary>
        public Transform ArrowRoot;

        /// <summary>
        /// Ordered list: a tutorial's index is its number in StartTutorial, EndStep sums the step
        /// counts of earlier entries, and EndTutorial treats the last index as the final tutorial.
        /// </summary>
        [SerializeField]
        internal List<Tutorial> Tutorials = new List<Tutorial>();

        /// <summary>
        /// When this holds, StartCurrentTutorial starts nothing and reports server step 0, the same
        /// value EndTutorial sends after the last tutorial.
        /// </summary>
        [SerializeField]
        internal TutorialCondition EndCondition;

        // --------------------------------------------------------------------
        private static IEnumerator _actCheckCoroutine, _actNextStepCoroutine;

        /// <summary>
        /// Set by StartTutorial; InTutorial reports true from then on.
        /// </summary>
        private static Tutorial _actTutorial;
        private static int _actTutorialNumber;

        private static TutorialStep _actTutorialStep;
        /// <summary>
        /// Index within the current tutorial. EndStep increments it, and NextStep compares it with
        /// the step count to choose between the next step and ending the tutorial.
        /// </summary>
        private static int _actTutorialStepNumber;

        /// <summary>
        /// The ConditionStep that CheckforStepExpression polls.
        /// </summary>
        private static ConditionStep _actualCondition;

        /// <summary>
        /// Set by OnNetworkCallback and reset by NextStep; it only holds a step back when that step
        /// has DependsOnCallback set.
        /// </summary>
        private static bool _callbackReceived = false;

        public static bool InTutorial
        {
            get { return _actTutorial != null; }
        }

        private void FixedUpdate()
        {
        }

        /// <summary>
        /// Scans tutorials from last to first, skipping those whose start conditions fail. Within a
        /// tutorial it scans steps from last to first and returns the latest ConditionStep whose
        /// condition holds, if another step follows it. Example: steps 0–3, step 3 not a
        /// ConditionStep, step 2 a met ConditionStep: step 3 is skipped and the method returns
        /// tutorial iTut, step 2.
        /// </summary>
        public static bool LoadTutorial(out int tutorialNum, out int stepNum)
        {
            // -1 in both outputs means nothing resumable was found.
            stepNum = tutorialNum = -1;

            for (int iTut = Instance.Tutorials.Count - 1; iTut >= 0; iTut--)
            {
                if (!Instance.Tutorials[iTut].CheckStartConditions())
                    continue;

                for (int iStep = Instance.Tutorials[iTut].Steps.Count - 1; iStep >= 0; iStep--)
                {
                    ConditionStep cond = Instance.Tutorials[iTut].Steps[iStep] as ConditionStep;

                    if (cond == null)
                        continue;

                    // A ConditionStep at index 0 is accepted even when unmet, so a tutorial whose
                    // start conditions hold resumes at least at its first condition step.
                    if (!cond.CheckCondition() && iStep > 0)
                        continue;

                    // A met condition on the final step marks this tutorial as done, so the scan
                    // moves on to the next earlier tutorial.
                    if (iStep + 1 >= Instance.Tutorials[iTut].Steps.Count)
                        break;

                    stepNum = iStep;
                    tutorialNum = iTut;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Entry point for the step flow. It reports completion when EndCondition already holds,
        /// otherwise resumes at the point LoadTutorial finds, and otherwise polls until some
        /// tutorial's start conditions hold.
        /// </summary>
        public static void StartCurrentTutorial()
        {
            int tutorialNum, stepNum;

            if (Instance.EndCondition.CheckCondition())
            {
                NetworkRequests.SetTutorialStep(0);
            }
            else
            {
                if (LoadTutorial(out tutorialNum, out stepNum))
                {
                    Instance.StartTutorial(tutorialNum, stepNum);
                }
                else
                {
                    if (Instance.EndCondition.CheckCondition())
                    {
                        NetworkRequests.SetTutorialStep(0);
                    }
                    else
                    {
                        // CheckTutorialHook re-checks once per second and starts the matching
                        // tutorial at step 0.
                        Instance.StartCoroutine(Instance.CheckTutorialHook());
                    }
                }
            }
        }

        public void PlayerPrefsSetKey(string key)
        {
            // The flag is stored per player, e.g. key "x" for player ID 42 is stored as "x_42"
            // with value 1.
            PlayerPrefs.SetInt(key + "_" + GameManager.Player.ID, 1);
        }

        public void HideBuildingPin(int buildingType)
        {
            // Matches the first building whose Data.Type equals buildingType; does nothing when
            // there is none.
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == buildingType);
            if (building == null)
                return;
            building.EnablePins = false;
            if (building.ActualDisplay != null)
                building.ActualDisplay.gameObject.SetActive(false);
        }

        /// <summary>
        /// Locks the world for a tutorial. Every building and booth teaser is disabled and marked
        /// InTutorial, the special buildings are disabled, extensions are hidden, and characters
        /// lose both IsEnabled and their collider. UnsetTutorialSpecialties reverses each of these.
        /// </summary>
        public void SetTutorialSpecialties()
        {
            BuildingManager.Buildings.ForEach(delegate (Building b)
            {
                SetBuildingInteractive(b, false);
            });

            BuildingManager.instance.BoothTeaser.ForEach(delegate (BuildingBoothTeaser b)
            {
                SetBuildingInteractive(b, false);
            });

            // The trading post is only touched while active and enabled; otherwise its flag and
            // loop tween stay as they are.
            if (BuildingTradingPost.Instance.isActiveAndEnabled)
            {
                BuildingTradingPost.Instance.IsEnabled = false;
                BuildingTradingPost.Instance.StopLoopTween();
            }

            BuildingWholesaleCustomer.Instance.IsEnabled = false;
            BuildingTrader.Instance.IsEnabled = false;
            BuildingCircus.Instance.IsEnabled = false;
            ExtensionManager.ShowExtensions(false);

            TaskManager.Characters.ForEach(delegate (BuildingCharacter obj)
            {
                obj.IsEnabled = false;
            });

            TaskManager.Characters.ForEach(delegate (BuildingCharacter obj)
            {
                obj.GetComponent<Collider>().enabled = false;
            });
        }

        /// <summary>
        /// Counterpart of HideBuildingPin, matched the same way by Data.Type.
        /// </summary>
        public void ShowBuildingPin(int buildingType)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == buildingType);
            if (building == null)
                return;
            building.EnablePins = true;
            if (building.ActualDisplay != null)
                building.ActualDisplay.gameObject.SetActive(true);
        }

        /// <summary>
        /// An out-of-range number is ignored. A tutorial with no steps is still recorded as
        /// current, but neither it nor a step is started.
        /// </summary>
        public void StartTutorial(int number, int step)
        {
            if (number >= Instance.Tutorials.Count || number < 0)
                return;
            _actTutorial = Instance.Tutorials[number];

            _actTutorialNumber = number;

            if (_actTutorial.Steps.Count < 1)
                return;

            _actTutorial.StartTutorial();

            // An out-of-range step is ignored by StartStep after Tutorial.StartTutorial has
            // already run.
            StartStep(_actTutorial, step);
        }

        /// <summary>
        /// Reverses SetTutorialSpecialties, and also re-enables the buttons of all object info
        /// displays, which SetTutorialSpecialties does not change.
        /// </summary>
        public void UnsetTutorialSpecialties()
        {
            BuildingManager.Buildings.ForEach(delegate (Building b)
            {
                SetBuildingInteractive(b, true);
            });

            BuildingManager.instance.BoothTeaser.ForEach(delegate (BuildingBoothTeaser b)
            {
                SetBuildingInteractive(b, true);
            });

            if (BuildingTradingPost.Instance.isActiveAndEnabled)
            {
                BuildingTradingPost.Instance.IsEnabled = true;
                BuildingTradingPost.Instance.PlayLoopTween();
            }

            BuildingWholesaleCustomer.Instance.IsEnabled = true;
            BuildingTrader.Instance.IsEnabled = true;
            BuildingCircus.Instance.IsEnabled = true;
            ExtensionManager.ShowExtensions(true);


            TaskManager.Characters.ForEach(delegate (BuildingCharacter obj)
            {
                obj.IsEnabled = true;
            });

            TaskManager.Characters.ForEach(delegate (BuildingCharacter obj)
            {
                obj.GetComponent<Collider>().enabled = true;
            });

            ObjectInfoDisplayManager.ObjectInfoDisplays.ForEach(delegate (UIObjectInfoDisplay obj)
            {
                obj.SetButtonEnabled(true);
            });
        }

        public void CloseBuildMenu()
        {
            GameManager.GetGUIElement<GUIBuild>().OnClickClose();
        }

        /// <summary>
        /// Ends the tutorial and closes its dialog. If this was not the last tutorial by index, it
        /// polls for the next one to start; otherwise it fires the finished-tracking event and
        /// reports server step 0.
        /// </summary>
        private void EndTutorial(Tutorial actTutorial)
        {
            actTutorial.EndTutorial();

            DialogManager.CloseDialog();

            // Startpunkt des nächsten Tutorials prüfen!
            if (_actTutorialNumber != Tutorials.Count - 1)
                StartCoroutine(CheckTutorialHook());
            else
            {
                MobileAppTrackingManager.TriggerEventTutorialFinished();
                NetworkRequests.SetTutorialStep(0);
            }
        }

        /// <summary>
        /// InTutorial is always set to the inverse of IsEnabled.
        /// </summary>
        private void SetBuildingInteractive(Building building, bool active)
        {
            building.IsEnabled = active;
            building.InTutorial = !active;
        }

        /// <summary>
        /// External hook for a click on the step's target; StartNextStep ignores it while a
        /// NextStep coroutine is already running.
        /// </summary>
        public static void ClickedOnStepTarget()
        {
            Instance.StartNextStep();
        }

        /// <summary>
        /// Polls the current condition every 0.5 s of real time and advances once it becomes true.
        /// </summary>
        private IEnumerator CheckforStepExpression()
        {
            // StartStep stops this coroutine through _actCheckCoroutine before starting a new one,
            // so only the latest step's condition is polled.
            while (!_actualCondition.CheckCondition())
            {
                yield return new WaitForSecondsRealtime(0.5f);
            }

            Instance.StartNextStep();
        }

        /// <summary>
        /// Reports a global step number: the local index plus one, plus the step counts of all
        /// earlier tutorials. Example: tutorials of 3 and 5 steps, ending local step 2 of tutorial
        /// 1 gives 2 + 1 + 3 = 6. An out-of-range number returns without reporting or incrementing.
        /// </summary>
        private void EndStep(Tutorial tutorial, int number)
        {
            if (number >= tutorial.Steps.Count || number < 0)
                return;

            int tutorialStep = _actTutorialStepNumber + 1;

            for (int i = 0; i < _actTutorialNumber; i++)
                tutorialStep += Tutorials[i].Steps.Count;

            NetworkRequests.SetTutorialStep(tutorialStep);

            tutorial.Steps[number].EndStep();

            _actTutorialStepNumber++;
        }

        private IEnumerator NextStep()
        {
            // Holds the step while a callback it depends on has not arrived, or while the level-up
            // menu is open.
            while ((!_callbackReceived && _actTutorialStep.DependsOnCallback) || (GameManager.GetGUIElement<GUILevelupMenu>().IsOpen))
                yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            EndStep(_actTutorial, _actTutorialStepNumber);
            yield return new WaitForEndOfFrame();

            // Clearing the handle before StartStep matters: StartStep calls StartNextStep at once
            // when the next ConditionStep is already met, and that call would be dropped if the
            // handle were still set.
            _callbackReceived = false;
            _actNextStepCoroutine = null;

            // EndStep has already incremented the index, so this starts the following step, or
            // ends the tutorial once the index reaches the step count.
            if (_actTutorial.Steps.Count > _actTutorialStepNumber)
                StartStep(_actTutorial, _actTutorialStepNumber);
            else
                EndTutorial(_actTutorial);
        }

        /// <summary>
        /// Lets only one NextStep run at a time; further calls return until NextStep clears
        /// _actNextStepCoroutine.
        /// </summary>
        private void StartNextStep()
        {
            if (_actNextStepCoroutine != null)
                return;

            _actNextStepCoroutine = Instance.NextStep();
            Instance.StartCoroutine(_actNextStepCoroutine);
        }

        /// <summary>
        /// Records and starts the step. A ConditionStep that already holds advances at once and
        /// returns before its dialog is shown; otherwise its condition is polled. Out-of-range
        /// numbers are ignored.
        /// </summary>
        private void StartStep(Tutorial tutorial, int number)
        {
            if (number >= tutorial.Steps.Count || number < 0)
                return;

            _actTutorialStepNumber = number;

            _actTutorialStep = tutorial.Steps[number];

            _actTutorialStep.StartStep();

            ConditionStep conditionStep = _actTutorialStep as ConditionStep;

            if (conditionStep != null)
            {
                if (conditionStep.CheckCondition())
                {
                    // Expression already true, start next step!
                    if (_actCheckCoroutine != null)
                        StopCoroutine(_actCheckCoroutine);

                    Instance.StartNextStep();
                    return;
                }

                _actualCondition = conditionStep;

                if (_actCheckCoroutine != null)
                    StopCoroutine(_actCheckCoroutine);

                _actCheckCoroutine = CheckforStepExpression();
                StartCoroutine(_actCheckCoroutine);
            }

            // The second argument is true only for steps whose dialog mode is TapToContinue.
            DialogManager.ShowDialog(_actTutorialStep.StepDialog,
                _actTutorialStep.StepDialog.DialogMode == Dialog.InteractionMode.TapToContinue);
        }

        public void DisableBuilding(int id)
        {
            // The id parameter is compared with Data.Type, so it selects the first building of
            // that type.
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == id);
            if (building == null)
                return;
            SetBuildingInteractive(building, false);
        }

        public void EnableBuilding(int id)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == id);
            if (building == null)
                return;
            SetBuildingInteractive(building, true);
        }

        public override void Awake()
        {
            base.Awake();

            // One shared delegate is used for every action object of the screen tutorial, so the
            // same instance can be removed again in StopActualTutorialStep.
            ActionDelegate = new EventDelegate(this, "ContinueTutorial");

            // Network callbacks feed _callbackReceived for steps that depend on a callback.
            NetworkManager.OnCallback += OnNetworkCallback;
        }
        
        /// <summary>
        /// Checks once per second, from the last tutorial to the first, and starts the
        /// highest-index tutorial whose start conditions hold at step 0, then stops.
        /// </summary>
        private IEnumerator CheckTutorialHook()
        {
            while (true)
            {
                for (int i = Tutorials.Count - 1; i >= 0; i--)
                {
                    if (Tutorials[i].CheckStartConditions())
                    {
                        StartTutorial(i, 0);
                        yield break;
                    }
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Ignored while no step has started. A step without a callback key accepts any callback; a
        /// step with a key accepts only an exact match.
        /// </summary>
        private void OnNetworkCallback(JsonWorkaround.IJsonResult data, string callBackKey)
        {
            if (_actTutorialStep == null)
                return;

            if (string.IsNullOrEmpty(_actTutorialStep.RequestCallbackKey))
                _callbackReceived = true;
            else if (string.Equals(_actTutorialStep.RequestCallbackKey, callBackKey))
                _callbackReceived = true;
        }

        public static void ClickedBlockedBuilding()
        {
            DialogManager.ShowBlockedUserActionDialog(false);
        }

        // --------------------------------------------------------------------
        // Screen tutorial: the tutorial as a list of steps, each a list of screens; only one
        // screen is live at a time, and it is torn down before the next one starts. It keeps the
        // backend tutorial step that the server reports.

        [System.Serializable]
        public class TutorialScreen
        {
            public string InspectorIdentifierSubstate;
            /// <summary>
            /// When true, the screen wires no action objects and calls ContinueTutorial as soon as
            /// its start sequence ends.
            /// </summary>
            public bool PreventExecution;
            /// <summary>
            /// Disabled by type when the screen starts and re-enabled in StopActualTutorialStep.
            /// </summary>
            public List<MonoBehaviour> DisabledObjects;
            /// <summary>
            /// Each one gets ActionDelegate as its click or release handler, plus an indicator.
            /// </summary>
            public List<MonoBehaviour> ActionObjects;
            /// <summary>
            /// A prefab with UIObjectInfoDisplay becomes an info display on the target; any other
            /// prefab is placed under ArrowRoot.
            /// </summary>
            public UIWidget IndicatorPrefab;
            /// <summary>
            /// Index into tutorialGUIElements; a value out of range means the screen shows no
            /// popup.
            /// </summary>
            public int TutorialScreenNumber;
            public string NamePopupGraphic;
            /// <summary>
            /// Translation key; the popup also uses this key with "_top" appended.
            /// </summary>
            public string TextHeader;
            public string TextDescription;
            /// <summary>
            /// Executed only when valid, after pending network requests have finished.
            /// </summary>
            public EventDelegate StartEvent;
        }

        [System.Serializable]
        public class TutorialScreenStep
        {
            public string InspectorIdentifierStep;
            public List<TutorialScreen> Screens;
        }

        /// <summary>
        /// True only while the server-reported step is positive.
        /// </summary>
        public static bool TutorialActive
        {
            get { return backendTutorialStep > 0; }
        }

        /// <summary>
        /// Which screen step is current, and which screen within that step (substate).
        /// </summary>
        public static int ActualTutorialStepIndex { get; private set; }
        public static int ActualTutorialSubstateIndex { get; private set; }

        /// <summary>
        /// Returns the current screen, or null when either index is past the end of its list.
        /// </summary>
        public static TutorialScreen ActualTutorialStep
        {
            get
            {
                if (ActualTutorialStepIndex >= Instance.tutorialSteps.Count || ActualTutorialSubstateIndex >= Instance.tutorialSteps[ActualTutorialStepIndex].Screens.Count)
                {
                    return null;
                }
                return Instance.tutorialSteps[ActualTutorialStepIndex].Screens[ActualTutorialSubstateIndex];
            }
        }

        private static int backendTutorialStep { get; set; }

        /// <summary>
        /// A value lower than the stored one (e.g. 5 then 0) fires the finished-tracking event;
        /// equal or higher values are only stored.
        /// </summary>
        public static void SetTutorial(int tutorialStep)
        {
            if (backendTutorialStep > tutorialStep)
            {
                MobileAppTrackingManager.TriggerEventTutorialFinished();
            }

            backendTutorialStep = tutorialStep;
        }

        /// <summary>
        /// Appended to each screen's DisabledObjects when that screen starts.
        /// </summary>
        [SerializeField]
        private List<MonoBehaviour> tutorialDisabledObjects = new List<MonoBehaviour>();

        /// <summary>
        /// Popups, indexed by TutorialScreen.TutorialScreenNumber.
        /// </summary>
        [SerializeField]
        private List<GUIBase> tutorialGUIElements = new List<GUIBase>();

        [SerializeField]
        private List<TutorialScreenStep> tutorialSteps = new List<TutorialScreenStep>();

        /// <summary>
        /// Set when a GUITutorialScreen popup is shown, so that ClosePopup advances the tutorial.
        /// </summary>
        private bool continueAfterPopup;

        public static EventDelegate ActionDelegate { get; private set; }

        /// <summary>
        /// Does nothing unless the backend step is positive. It resumes at the step index from
        /// TutorialFunctions at screen 0, and starts only when that step exists and has at least
        /// one screen.
        /// </summary>
        public static void StartTutorial()
        {
            if (TutorialActive)
            {
                UIChangeTutorialButtonDisable.DisableText = "tutorial_disable";

                ActualTutorialStepIndex = TutorialFunctions.GetActualTutorialStep();
                ActualTutorialSubstateIndex = 0;

                if (ActualTutorialStepIndex >= 0 && ActualTutorialStepIndex < Instance.tutorialSteps.Count && ActualTutorialSubstateIndex < Instance.tutorialSteps[ActualTutorialStepIndex].Screens.Count)
                {
                    Instance.StartCoroutine(Instance.StartActualTutorialStepCoroutine());
                }
            }
        }

        public static void ClosePopup()
        {
            if (Instance.continueAfterPopup)
            {
                Instance.ContinueTutorial();
            }
        }

        /// <summary>
        /// Tears down the current screen first, while the indices still point at it, then advances.
        /// With 3 steps and the current step at its last screen, step 1 moves to step 2, screen 0.
        /// After the last screen of the last step nothing new starts.
        /// </summary>
        public void ContinueTutorial()
        {
            StopActualTutorialStep();

            if (ActualTutorialStepIndex >= tutorialSteps.Count)
            {
                return;
            }

            if (ActualTutorialSubstateIndex + 1 < tutorialSteps[ActualTutorialStepIndex].Screens.Count)
            {
                ActualTutorialSubstateIndex++;
            }
            else if (ActualTutorialStepIndex + 1 < tutorialSteps.Count)
            {
                ActualTutorialStepIndex++;
                ActualTutorialSubstateIndex = 0;
            }
            else { return; }

            StartCoroutine(StartActualTutorialStepCoroutine());
        }

        /// <summary>
        /// Screen start sequence: lock the world, disable objects, show the popup, cover the game
        /// with the wait screen while StartEvent and a possible step increment wait for the
        /// network, then wire action objects or skip the screen.
        /// </summary>
        private IEnumerator StartActualTutorialStepCoroutine()
        {
            TutorialScreen actualTutorialScreen = tutorialSteps[ActualTutorialStepIndex].Screens[ActualTutorialSubstateIndex];

            TutorialFunctions.SetTutorialSpecialties();

            actualTutorialScreen.DisabledObjects.AddRange(tutorialDisabledObjects);

            if (actualTutorialScreen.DisabledObjects != null)
            {
                foreach (MonoBehaviour uiObj in actualTutorialScreen.DisabledObjects)
                {
                    if (uiObj != null)
                    {
                        // Checks run from specific types to the generic fallback, which
                        // deactivates the whole GameObject; StopActualTutorialStep mirrors each
                        // branch.
                        if (uiObj is UIButton)
                        {
                            uiObj.gameObject.AddComponent<UIChangeTutorialButtonDisable>();
                        }
                        else if (uiObj is Building)
                        {
                            ((Building)uiObj).IsEnabled = false;
                        }
                        else if (uiObj is UIScrollView)
                        {
                            ((UIScrollView)uiObj).enabled = false;
                        }
                        else if (uiObj is GUIRingMenuProduction)
                        {
                            ((GUIRingMenuProduction)uiObj).SetActive(false);
                        }
                        else if (uiObj is GUIJumpToBuilding)
                        {
                            ((GUIJumpToBuilding)uiObj).GetComponent<BoxCollider>().enabled = false;
                        }
                        else
                        {
                            uiObj.gameObject.SetActive(false);
                        }
                    }
                }
            }

            // A GUITutorialScreen popup advances the tutorial when closed; a GUITutorialInfo popup
            // gets only the description.
            if (actualTutorialScreen.TutorialScreenNumber >= 0 && actualTutorialScreen.TutorialScreenNumber < tutorialGUIElements.Count)
            {
                if (tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] is GUITutorialScreen)
                {
                    continueAfterPopup = true;
                    (tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] as GUITutorialScreen).Initialize(actualTutorialScreen.NamePopupGraphic,
                                                                                                                     TranslationManager.GetTranslation(actualTutorialScreen.TextHeader),
                                                                                                                     TranslationManager.GetTranslation(actualTutorialScreen.TextDescription),
                                                                                                                     TranslationManager.GetTranslation(actualTutorialScreen.TextHeader + "_top"));

                }
                else if (tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] is GUITutorialInfo)
                {
                    (tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber] as GUITutorialInfo).Initialize(TranslationManager.GetTranslation(actualTutorialScreen.TextDescription));
                }
            }

            GameManager.ShowWaitForNetworkScreen(true, true);

            if (actualTutorialScreen.StartEvent.isValid)
            {
                // Waits two frames, then until no request is in progress, then two more frames
                // before firing the event.
                yield return null;
                yield return null;
                while (NetworkManager.RequestInProgress)
                {
                    yield return null;
                }

                yield return null;
                yield return null;

                actualTutorialScreen.StartEvent.Execute();

            }

            // The backend step runs one ahead of the zero-based index: index 2 needs a backend
            // step of at least 3. If it is lower, a single increment is requested.
            if (backendTutorialStep < ActualTutorialStepIndex + 1)
            {
                NetworkRequests.IncrementTutorialStep();
            }

            yield return null;
            yield return null;

            while (NetworkManager.RequestInProgress)
            {
                yield return null;
            }

            yield return null;
            yield return null;

            GameManager.ShowWaitForNetworkScreen(false, false);

            // Screens with PreventExecution pass straight on without user interaction.
            if (!actualTutorialScreen.PreventExecution)
            {
                if (actualTutorialScreen.ActionObjects != null)
                {
                    foreach (MonoBehaviour uiObj in actualTutorialScreen.ActionObjects)
                    {
                        if (uiObj != null)
                        {
                            if (uiObj is UIButton)
                            {
                                (uiObj as UIButton).onClick.Add(ActionDelegate);
                            }
                            else if (uiObj is Building)
                            {
                                // The building gets its collider and IsEnabled back and reports
                                // clicks through ActionDelegate.
                                uiObj.GetComponent<Collider>().enabled = true;
                                ((Building)uiObj).IsEnabled = true;
                                ((Building)uiObj).ClickEvent = ActionDelegate;
                            }
                            else if (uiObj is GUIRingMenuRecipe)
                            {
                                ((GUIRingMenuRecipe)uiObj).ReleasedInAreaAction = ActionDelegate;
                            }

                            // Every non-null action object gets an indicator, whatever its type.
                            InstantiateTutorialIndicator(uiObj.transform);
                        }
                    }
                }
            }
            else
            {
                ContinueTutorial();
            }
        }

        /// <summary>
        /// Undoes StartActualTutorialStepCoroutine for the screen at the current indices: closes
        /// its popup, unlocks the world, removes ActionDelegate, re-enables disabled objects and
        /// destroys indicators.
        /// </summary>
        private void StopActualTutorialStep()
        {
            TutorialScreen actualTutorialScreen = tutorialSteps[ActualTutorialStepIndex].Screens[ActualTutorialSubstateIndex];

            if (actualTutorialScreen.TutorialScreenNumber >= 0 && actualTutorialScreen.TutorialScreenNumber < tutorialGUIElements.Count)
            {
                tutorialGUIElements[actualTutorialScreen.TutorialScreenNumber].Close();
            }

            TutorialFunctions.UnsetTutorialSpecialties();

            if (actualTutorialScreen.ActionObjects != null)
            {
                foreach (MonoBehaviour uiObj in actualTutorialScreen.ActionObjects)
                {
                    if (uiObj != null)
                    {
                        if (uiObj is UIButton)
                        {
                            (uiObj as UIButton).onClick.Remove(ActionDelegate);
                        }
                        else if (uiObj is Building)
                        {
                            ((Building)uiObj).ClickEvent = null;
                        }
                        else if (uiObj is GUIRingMenuRecipe)
                        {
                            ((GUIRingMenuRecipe)uiObj).ReleasedInAreaAction = null;
                        }
                    }
                }
            }

            if (actualTutorialScreen.DisabledObjects != null)
            {
                foreach (MonoBehaviour uiObj in actualTutorialScreen.DisabledObjects)
                {
                    if (uiObj != null)
                    {
                        if (uiObj is UIButton)
                        {
                            // Only buttons that carry the tutorial disable component have it
                            // removed.
                            UIChangeTutorialButtonDisable tempChangeDisable = uiObj.GetComponent<UIChangeTutorialButtonDisable>();

                            if (tempChangeDisable != null)
                            {
                                tempChangeDisable.Delete();
                            }
                        }
                        else if (uiObj is Building)
                        {
                            ((Building)uiObj).IsEnabled = true;
                        }
                        else if (uiObj is UIScrollView)
                        {
                            ((UIScrollView)uiObj).enabled = true;
                        }
                        else if (uiObj is GUIRingMenuProduction)
                        {
                            ((GUIRingMenuProduction)uiObj).SetActive(true);
                        }
                        else if (uiObj is GUIJumpToBuilding)
                        {
                            ((GUIJumpToBuilding)uiObj).GetComponent<BoxCollider>().enabled = true;
                        }
                        else
                        {
                            uiObj.gameObject.SetActive(true);
                        }
                    }
                }
            }

            DestroyTutorialIndicators();
        }

        public static void InstantiateTutorialIndicator(Transform transParent)
        {
            Instance.StartCoroutine(Instance.InstantiateTutorialIndicatorCoroutine(transParent));
        }

        /// <summary>
        /// Waits for the network, records the current screen, then waits one second and creates the
        /// indicator only if that screen is still current, so a screen already left gets no
        /// indicator.
        /// </summary>
        private IEnumerator InstantiateTutorialIndicatorCoroutine(Transform transParent)
        {
            yield return null;
            yield return null;

            while (NetworkManager.RequestInProgress)
            {
                yield return null;
            }

            int tutIndex = ActualTutorialStepIndex;
            int tutSubstateIndex = ActualTutorialSubstateIndex;

            if (transParent != null && ActualTutorialStep.IndicatorPrefab != null)
            {
                yield return new WaitForSeconds(1.0f);

                if (tutIndex == ActualTutorialStepIndex && tutSubstateIndex == ActualTutorialSubstateIndex)
                {
                    UIObjectInfoDisplay tmpInfoDisplay = ActualTutorialStep.IndicatorPrefab.GetComponent<UIObjectInfoDisplay>();

                    if (tmpInfoDisplay == null)
                    {
                        // A prefab without UIObjectInfoDisplay is placed under the arrow root, and
                        // the prefab's world position is used as an offset from the target.
                        GameObject prefabInstantiation = Instantiate(ActualTutorialStep.IndicatorPrefab.gameObject, ActualTutorialStep.IndicatorPrefab.transform.localPosition, ActualTutorialStep.IndicatorPrefab.transform.rotation);
                        prefabInstantiation.transform.parent = ArrowRoot;
                        prefabInstantiation.transform.localScale = Vector3.one;

                        prefabInstantiation.transform.position = transParent.position;
                        prefabInstantiation.transform.localPosition += ActualTutorialStep.IndicatorPrefab.transform.position;

                        tutorialStepObjects.Add(prefabInstantiation);
                    }
                    else
                    {
                        tmpInfoDisplay = UIObjectInfoDisplay.CreateNewInfoDisplay(tmpInfoDisplay, transParent, false, new Vector2(), 0);
                        tmpInfoDisplay.SetMoveAction(new Vector3(0.0f, 1.5f, 0.0f), 0.1f, false);

                        tutorialStepObjects.Add(tmpInfoDisplay.gameObject);
                    }

                }
            }
        }

        /// <summary>
        /// Indicators of the current screen; DestroyTutorialIndicators destroys and clears them
        /// when the screen is torn down.
        /// </summary>
        private List<GameObject> tutorialStepObjects = new List<GameObject>();

        private void DestroyTutorialIndicators()
        {
            tutorialStepObjects.ForEach(Destroy);
            tutorialStepObjects.Clear();
        }
    }
}
