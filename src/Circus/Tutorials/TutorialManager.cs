using System;

namespace Circus.Tutorials
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Drives the tutorials in list order; all progress state is static, so only one tutorial and
    /// one step run at a time.
    /// </summary>
    public class TutorialManager : MonoBehaviourSingleton<TutorialManager>
    {
        internal static TutorialStep CurrentStep { get { return _actTutorialStep; } }

        // --------------------------------------------------------------------

        public static Transform ArrowRootTransform { get { return Instance.ArrowRoot; } }
        [System.Obsolete]
        public AudioClip NextStepSound;
        public Transform ArrowRoot;

        [SerializeField]
        internal List<Tutorial> Tutorials = new List<Tutorial>();

        [SerializeField]
        internal TutorialCondition EndCondition;

        // --------------------------------------------------------------------
        private static IEnumerator _actCheckCoroutine, _actNextStepCoroutine;

        private static Tutorial _actTutorial;
        private static int _actTutorialNumber;

        private static TutorialStep _actTutorialStep;
        private static int _actTutorialStepNumber;

        private static ConditionStep _actualCondition;

        private static bool _callbackReceived = false;

        public static bool InTutorial
        {
            get { return _actTutorial != null; }
        }

        private void FixedUpdate()
        {
        }

        /// <summary>
        /// Searches backwards for the latest tutorial whose start conditions hold and the latest
        /// met condition step within it. Returns false with both outputs at -1 when nothing fits.
        /// </summary>
        public static bool LoadTutorial(out int tutorialNum, out int stepNum)
        {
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

                    // Step 0 is accepted even when its condition is false, so a started tutorial
                    // always resumes at its first condition step at worst.
                    if (!cond.CheckCondition() && iStep > 0)
                        continue;

                    // A met condition on the last step means that tutorial has no step left to
                    // run, so the search moves on to the previous tutorial.
                    if (iStep + 1 >= Instance.Tutorials[iTut].Steps.Count)
                        break;

                    stepNum = iStep;
                    tutorialNum = iTut;
                    return true;
                }
            }
            return false;
        }

        public static void StartCurrentTutorial()
        {
            int tutorialNum, stepNum;

            // When the end condition already holds, step 0 is sent so the server records the
            // tutorial as finished.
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
                        // When nothing can start yet, the hook polls every second until some
                        // tutorial's start conditions are met.
                        Instance.StartCoroutine(Instance.CheckTutorialHook());
                    }
                }
            }
        }

        public void PlayerPrefsSetKey(string key)
        {
            PlayerPrefs.SetInt(key + "_" + GameManager.Player.ID, 1);
        }

        public void HideBuildingPin(int buildingType)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == buildingType);
            if (building == null)
                return;
            building.EnablePins = false;
            if (building.ActualDisplay != null)
                building.ActualDisplay.gameObject.SetActive(false);
        }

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

            // Colliders are turned off as well as the IsEnabled flag, so characters cannot receive
            // clicks while the tutorial runs.
            TaskManager.Characters.ForEach(delegate (BuildingCharacter obj)
            {
                obj.GetComponent<Collider>().enabled = false;
            });
        }

        public void ShowBuildingPin(int buildingType)
        {
            var building = BuildingManager.Buildings.Find(b => b.Data.Type == buildingType);
            if (building == null)
                return;
            building.EnablePins = true;
            if (building.ActualDisplay != null)
                building.ActualDisplay.gameObject.SetActive(true);
        }

        public void StartTutorial(int number, int step)
        {
            if (number >= Instance.Tutorials.Count || number < 0)
                return;
            _actTutorial = Instance.Tutorials[number];

            _actTutorialNumber = number;

            if (_actTutorial.Steps.Count < 1)
                return;

            _actTutorial.StartTutorial();

            StartStep(_actTutorial, step);
        }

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

            // Only the unset path re-enables info display buttons; the set path never disables
            // them.
            ObjectInfoDisplayManager.ObjectInfoDisplays.ForEach(delegate (UIObjectInfoDisplay obj)
            {
                obj.SetButtonEnabled(true);
            });
        }

        public void CloseBuildMenu()
        {
            GameManager.GetGUIElement<GUIBuild>().OnClickClose();
        }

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
        /// A building is either interactive or tutorial-locked; the two flags are always set as
        /// opposites.
        /// </summary>
        private void SetBuildingInteractive(Building building, bool active)
        {
            building.IsEnabled = active;
            building.InTutorial = !active;
        }

        public static void ClickedOnStepTarget()
        {
            Instance.StartNextStep();
        }

        /// <summary>
        /// Polls the current condition every 0.5 s and advances once it becomes true.
        /// </summary>
        private IEnumerator CheckforStepExpression()
        {
            while (!_actualCondition.CheckCondition())
            {
                yield return new WaitForSeconds(0.5f);
            }

            Instance.StartNextStep();
        }

        private void EndStep(Tutorial tutorial, int number)
        {
            if (number >= tutorial.Steps.Count || number < 0)
                return;

            // Sends a global step index counted across all tutorials, one-based. Example: tutorial
            // 1 at local step 2, with tutorial 0 having 5 steps, sends 2 + 1 + 5 = 8.
            int tutorialStep = _actTutorialStepNumber + 1;

            for (int i = 0; i < _actTutorialNumber; i++)
                tutorialStep += Tutorials[i].Steps.Count;

            NetworkRequests.SetTutorialStep(tutorialStep);

            tutorial.Steps[number].EndStep();

            // The counter is raised after EndStep, so NextStep's check against Steps.Count sees
            // the following step.
            _actTutorialStepNumber++;
        }

        /// <summary>
        /// Waits for the server reply when the step needs one, and while the level-up menu is open,
        /// before closing the step.
        /// </summary>
        private IEnumerator NextStep()
        {
            while ((!_callbackReceived && _actTutorialStep.DependsOnCallback) || (GameManager.GetGUIElement<GUILevelupMenu>().IsOpen))
                yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            EndStep(_actTutorial, _actTutorialStepNumber);
            yield return new WaitForEndOfFrame();

            // Clearing the handle lets StartNextStep accept the next advance; before this point
            // repeated clicks or conditions are ignored.
            _callbackReceived = false;
            _actNextStepCoroutine = null;

            if (_actTutorial.Steps.Count > _actTutorialStepNumber)
                StartStep(_actTutorial, _actTutorialStepNumber);
            else
                EndTutorial(_actTutorial);
        }

        private void StartNextStep()
        {
            // Guard against a second advance while one is still in progress; without it a step
            // could be skipped.
            if (_actNextStepCoroutine != null)
                return;

            _actNextStepCoroutine = Instance.NextStep();
            Instance.StartCoroutine(_actNextStepCoroutine);
        }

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
                // A condition that already holds advances at once and shows no dialog for this
                // step.
                if (conditionStep.CheckCondition())
                {
                    // Expression already true, start next step!
                    if (_actCheckCoroutine != null)
                        StopCoroutine(_actCheckCoroutine);

                    Instance.StartNextStep();
                    return;
                }

                _actualCondition = conditionStep;

                // Only one condition poll may run; a leftover one would advance the wrong step.
                if (_actCheckCoroutine != null)
                    StopCoroutine(_actCheckCoroutine);

                _actCheckCoroutine = CheckforStepExpression();
                StartCoroutine(_actCheckCoroutine);
            }

            DialogManager.ShowDialog(_actTutorialStep.StepDialog,
                _actTutorialStep.StepDialog.DialogMode == Dialog.InteractionMode.TapToContinue);
        }

        public void DisableBuilding(int id)
        {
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

            NetworkManager.OnCallback += OnNetworkCallback;
        }
        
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
        /// A step with no callback key accepts any network reply; otherwise only a reply with the
        /// matching key counts.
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
    }
}
