/*
 * Runs the animals' 3D views and their window on top of the shared character-manager base, with
 * static entry points that all go through the one Instance set in Awake, so no static member may
 * be called before Awake. Models arrive through BindModel, and InstantiateView spawns a matching
 * view under a stable and registers it in Views, so later id lookups can find it. A need pin shown
 * by SetCharacterNeedsAction leads, on click, through ShowNeeds to DoAction. Finished training is
 * hooked to CompleteTraining, which reports to the server and plays the level-up film. OpenDialog
 * chooses between the instant-finish popup, the trained-view click and the full menu with camera
 * focus, according to the training state.
 */
namespace Characters.Animals
{
    using System.Collections.Generic;
    using UnityEngine;

    public class AnimalManager : CircusCharacterManager
    {
        /// <summary>
        /// Assigned in Awake; every static member dereferences it, so each of them throws until a
        /// manager has awoken.
        /// </summary>
        public static AnimalManager Instance;

        /// <summary>
        /// Filled from Resources in Awake.
        /// </summary>
        [SerializeField]
        private static GameObject _levelUpFx;

        // Events
        private static CircusCharacterView.ClickOnPin _pinHandler1;
        private static CircusCharacterView.ClickOnPin _pinHandler2;
        private static CircusCharacterView.ClickOnPin _pinHandler3;
        private static CircusCharacterView.ClickOnPin _pinHandler4;
        private static CircusCharacterView.ClickOnPin _pinHandler5;

        static internal List<CircusCharacterView> CharacterViews => Instance.Views;

        static internal ParticleSystem JoyParticleFx => Instance.JoyParticleSystem;

        /// <summary>
        /// Only stores the model; its view is created separately by InstantiateView.
        /// </summary>
        internal static void BindModel(AnimalModel model)
        {
            Instance.AddModel(model);
        }

        /// <summary>
        /// Empfängt den Callback bzgl einer Animal Action
        /// </summary>
        /// <param name="characterId"></param>
        /// <param name="xp"></param>
        /// <param name="happiness"></param>
        internal static void OnAnimalAction(int characterId, int xp, float happiness)
        {
            // The cast to UnityEngine.Object makes the null test use Unity's overloaded ==, which
            // also treats a destroyed view as null.
            var view = Instance.GetView(characterId);
            if ((Object) view == null)
                return;
            // Shows the happiness reward on the view, then plays its "Happy" animation.
            Instance.ShowRewards(view, happiness);
            view.PlayAnimation("Happy", 0.01f);
        }

        /// <summary>
        /// Shows a need pin only when every gate passes: happiness not exactly 100, a non-null
        /// action, a player level of at least the action's level, and no item that
        /// IsLastAgricultureItem(ID, 1) reports.
        /// </summary>
        protected override void SetCharacterNeedsAction(CircusCharacterModel model, CharacterAction action)
        {
            if (model.Happiness == 100)
                return;
            if (action == null)
                return;
            // Example: an action needing level 5 with the player at level 4 returns here, and no
            // pin appears.
            if (action.PlayerLevel > GameManager.Player.Level)
                return;
            if (action.Item != null && ProductionManager.IsLastAgricultureItem(action.Item.ID, 1))
                return;

            var view = GetView(model.Id) as AnimalView;
            if (view == null)
                return;

            // The old pin is destroyed and NextAction replaced only when the action differs; the
            // same action keeps the existing pin and ShowNeedPin is simply called again.
            if (!action.Equals(model.NextAction))
            {
                view.DestroyNeedPin();
                model.NextAction = action;
            }

            // Removing before adding keeps exactly one ShowNeeds subscription, although this
            // method runs repeatedly for the same view.
            view.OnShowNeeds -= ShowNeeds;
            view.OnShowNeeds += ShowNeeds;

            // Item actions use "Icon_" plus the item ID, e.g. item 12 gives "Icon_12"; actions
            // without an item use the training icon.
            var actionDetails = action.Item != null ? "Icon_" + action.Item.ID : "icon_btn_training";

            // The can-train pin is removed so the need pin takes its place.
            if (model.CanTrain)
                view.DestroyCanTrainPin();

            view.ShowNeedPin(actionDetails);
        }

        protected override void SetCharacterFinishTraining(CircusCharacterModel model)
        {
            var view = GetView(model.Id) as AnimalView;
            if (view == null)
                return;
            // Remove-then-add keeps a single CompleteTraining subscription; CompleteTraining
            // itself unsubscribes, so each finished training fires it once.
            view.OnTraningCompleted -= CompleteTraining;
            view.OnTraningCompleted += CompleteTraining;

            // The currently selected view gets no end-training indicator.
            if (Equals(SelectedView, view)) return;
            view.ShowEndTraining();
        }

        protected override void Awake()
        {
            // Set before base.Awake, so it is already available during the base initialisation.
            Instance = this;
            base.Awake();

            _levelUpFx = Resources.Load<GameObject>("Particles/StructureLevelUpParticle");
        }

        private void TestFilm()
        {
            // Plays the level-up film for the selection with 0f as the fourth argument, where
            // CompleteTraining passes 60f.
            LevelUpScreen.Show(SelectedView.gameObject, SelectedView.FilmCameraAnchor, _filmDistance, 0f, _filmHeight);
            SelectedView.PlayAnimation("Special", 0.01f);
        }

        public static void OpenDialog(int viewId)
        {
            // Returns silently when no animal view has the id, the view has no building, or the
            // building is not enabled.
            var view = Instance.Views.Find(v => v.ID == viewId) as AnimalView;
            if (view == null) return;

            var building = GetViewBuilding(view);
            if (building == null)
                return;
            // Gebäude muss auch gebaut sein
            if (!building.IsEnabled) return;
            OpenDialog(view);
        }

        internal static void OpenDialog(AnimalView view)
        {
            // GetViewBuilding is dereferenced without a null check, so a view passed here must
            // have a building.
            if (!GetViewBuilding(view).IsEnabled)
                return;
            var model = GetAnimalModel(view.ID);
            if (model.ModelTrainingState == CircusCharacterModel.TrainingState.InTraining)
            {
                // Example: start 100, timer 60, now 156 gives 160 < 161, so nothing opens; at now
                // 150, 160 < 155 is false and the popup opens.
                if (model.TrainingStarttime + model.TrainingTimer < Time.realtimeSinceStartup + 5f)
                    return;

                CircusCharacterNetworkRequests.OpenInstantFinishTrainingPopup(model);
            }
            else if (model.ModelTrainingState == CircusCharacterModel.TrainingState.Ready)
            {
                view.OnClickTrainedView();
            }
            else
            {
                // Neither in training nor ready: select the view, build its buttons, open the menu
                // and fill the window. Happiness 0–100 maps to the bar as 0–1, e.g. 75 gives 0.75
                // and "75%".
                Instance.SelectedView = view;
                Instance.CreateActionButtons(model);
                GameManager.OpenAnimalMenu();
                Instance.UpdateWindow(view);
                Instance.Window.BarHappiness.value = model.Happiness/100f;
                Instance.Window.LblHappiness.text = model.Happiness + "%";
                Instance.FocusOnView(view);
                view.TurnToCamera();
                view.ShowAllPins(false);
            }
        }

        internal static void UpdateButtons()
        {
            if (Instance.SelectedView == null)
                return;
            // Without a selection there is nothing to refresh.
            Instance.UpdateActionButtons(Instance.GetModel(Instance.SelectedView) as AnimalModel);
        }

        internal static void UpdateWindow()
        {
            if (Instance.SelectedView == null)
                return;
            // Refreshes the labels first, then the buttons, for the selected view.
            Instance.UpdateWindow(Instance.SelectedView as AnimalView);
            Instance.UpdateActionButtons(GetAnimalModel(Instance.SelectedView.ID));
        }

        protected override void UpdateWindow(CircusCharacterView view)
        {
            base.UpdateWindow(view);
            var model = GetModel(view);
            // The window must be a GUIAnimalWindow; AnimalLabels is indexed by model.Type and the
            // entry is translated.
            Window.LblTypeName.text = TranslationManager.GetTranslation(((GUIAnimalWindow)Window).AnimalLabels[model.Type]);
        }

        internal static int InstantiateView(AnimalModel model, BuildingStable stable)
        {
            if (model == null)
                return 0;
            // The prefab path is built from the type, e.g. type 3 loads "Animals/Animal3".
            var prefab = (GameObject) Resources.Load("Animals/Animal" + model.Type);
            if (prefab != null)
            {
                var model3D = Object.Instantiate(prefab).GetComponent<AnimalView>();
                model3D.transform.parent = stable.transform;
                // Random placement within ±0.3 on x and z at height 0.02 relative to the stable,
                // with a random yaw of 0–360 degrees.
                model3D.transform.localPosition = new Vector3(Random.Range(-.3f,.3f), .02f, Random.Range(-.3f,.3f));
                model3D.transform.localEulerAngles = new Vector3(0, Random.value * 360f, 0);
                model3D.ID = model.Id;

                // Returns the model id; 0 is returned both for a null model and for a missing
                // prefab.
                SetPinsWithoutNeed(model3D, model);

                Instance.Views.Add(model3D);

                return model3D.ID;
            }
            Debug.LogWarning("No Resource available for Animals/Animal" + model.Type);
            return 0;
        }

        internal static void InstantiateDummy(BuildingStable stable)
        {
            // Places a dummy the same way, but it gets no ID and pins and is not added to Views,
            // so id lookups never find it.
            var prefab = (GameObject) Resources.Load("Animals/Animal" + stable.AnimalId);
            if (prefab != null)
            {
                var model3D = Object.Instantiate(prefab).GetComponent<AnimalView>();
                model3D.transform.parent = stable.transform;
                model3D.transform.localPosition = new Vector3(Random.Range(-.3f,.3f), .02f, Random.Range(-.3f,.3f));
                model3D.transform.localEulerAngles = new Vector3(0, Random.value * 360f, 0);
            }
            else
                Debug.LogWarning("No Resource available for Animals/Animal" + stable.AnimalId);
        }

        public static int GetNumberOfAnimals()
        {
            // 0 when Models is null.
            return Instance.Models != null ? Instance.Models.Count : 0;
        }

        internal static CircusCharacterModel GetAnimalModel(int id)
        {
            return Instance.GetModel(id);
        }

        internal static CircusCharacterView GetAnimalView(int id)
        {
            return Instance.GetView(id);
        }

        /// <summary> Moves Camera closely to the view and follows it till user changes focus </summary>
        /// <param name="view"></param>
        protected override void FocusOnView(CircusCharacterView view)
        {
            // The current camera rotation is kept. Example: with the camera facing +z and the
            // animal at (10,0,10), the target is (10,3,6.55).
            var tempRotation = CameraController.CameraTransform.rotation;
            // Zielposition = 3,45 Einheiten vor dem Animal und 3 Einheiten nach oben (Augenhöhe des Animals)
            var wantedPosition = view.transform.position - tempRotation * Vector3.forward * 3.45f + Vector3.up * 3;
            CameraController.MoveToPoint(wantedPosition, tempRotation, ZoomInSpeed, true);
        }

        protected override void WindowTrainCharacter()
        {
            // Training from the window acts on the selection only.
            if (Instance.SelectedView == null)
                return;
            Instance.TrainCharacter(Instance.SelectedView as AnimalView);
        }

        protected override void WindowCloseDialog()
        {
            // Acts only while the window is active, so a second close does not move the camera
            // back again.
            if (Window.gameObject.activeInHierarchy)
            {
                base.WindowCloseDialog();
                CameraController.MoveToStoredPosition(ZoomOutSpeed);
                GameManager.CloseOpenWindow();
            }
        }

        internal static void CompleteTraining(CircusCharacterView view)
        {
            (view as AnimalView).OnTraningCompleted -= CompleteTraining;
            var model = Instance.GetModel(view);
            CircusCharacterNetworkRequests.CompleteTraining(model);
            view.PlayAnimation("Special", 0.01f);
            Instance.LevelUpScreen.Show(view.gameObject, view.FilmCameraAnchor, Instance._filmDistance, 60f, Instance._filmHeight);
            // Shows the next level, e.g. model level 2 shows "3".
            Instance.LevelUpScreen.LblLevel.text = (model.Level + 1).ToString();
            view.DestroyTrainingPin();
            // 4f is handed to CheckForCameraMovementBackToCircus.
            CheckForCameraMovementBackToCircus(4f);
        }

        /// <summary>
        /// Führt eine Action auf Tierebene (Zoo.Animal). 
        /// </summary>
        /// <param name="view"></param>
        private static void ShowNeeds(CircusCharacterView view)
        {
            var model = FindCharacterModel(view.ID);
            // Runs the stored NextAction on the model's building; reached by clicking the need
            // pin.
            DoAction(model.NextAction, model.UniqueBuildingId);
        }
        internal IEnumerable<CircusCharacterModel> GetAllModels()
        {
            // Returns the live Models collection itself.
            return Models;
        }
    }
}
