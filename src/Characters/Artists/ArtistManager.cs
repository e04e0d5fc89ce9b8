/*
 * Manages the artists' 3D views and their window with the same flow as the animal manager, through
 * a static Instance set in Awake. Views are placed in a trailer and walk its waypoints, and the
 * window can be stepped through with arrow buttons. FocusOnView does more than the animal version:
 * it saves the camera's near clip plane, turns the camera according to the trailer's facing, and
 * hides one building that blocks the view. Two static fields carry that state to WindowCloseDialog
 * and the arrow handlers, which bring the building back and restore the clip plane. Because of
 * this, a focus must come before the matching close.
 */
namespace Characters.Artists
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ArtistManager : CircusCharacterManager
    {
        /// <summary>
        /// Assigned in Awake; every static member depends on it.
        /// </summary>
        public static ArtistManager Instance;

        [SerializeField]
        private static GameObject _levelUpFx;

        /// <summary>
        /// The building that the last FocusOnView hid. It is re-activated on close or arrow
        /// navigation but never cleared, so later calls re-activate the same object again.
        /// </summary>
        private static GameObject _hiddenGameObject;
        /// <summary>
        /// Near clip plane saved before focusing and restored on close. A second FocusOnView before
        /// a close overwrites it with 2.3, the value the first focus set.
        /// </summary>
        private static float _lastNearCameraClipping;


        // Event
        private static ArtistView.ClickOnPin _pinHandler1;
        private static ArtistView.ClickOnPin _pinHandler2;
        private static ArtistView.ClickOnPin _pinHandler3;
        private static ArtistView.ClickOnPin _pinHandler4;
        private static ArtistView.ClickOnPin _pinHandler5;

        internal static List<CircusCharacterView> CharacterViews => Instance.Views;

        internal static ParticleSystem JoyParticleFx => Instance.JoyParticleSystem;

        public static void OpenDialog(int viewId)
        {
            // Returns silently when no artist view has the id, the view has no building, or the
            // building is not enabled.
            var view = Instance.Views.Find(v => v.ID == viewId) as ArtistView;
            if (view == null) return;

            var building = GetViewBuilding(view);
            if (building == null)
                return;
            // Gebäude muss auch gebaut sein
            if (!building.IsEnabled) return;
            OpenDialog(view);
        }

        /// <summary> Opens Window for one Artist </summary>
        /// <param name="view"></param>
        internal static void OpenDialog(ArtistView view)
        {
            // The view must have a building, since the result is dereferenced.
            if (!GetViewBuilding(view).IsEnabled)
                return;
            var model = GetArtistModel(view.ID);
            if (model.ModelTrainingState == CircusCharacterModel.TrainingState.InTraining)
            {
                // Skips the popup when the training ends less than 5 seconds from now or has
                // already ended, as in the animal manager.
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
                // Unlike animals, there is no direct TurnToCamera here; FocusOnView defers it to
                // the end of camera tracking, and the artist is marked as inspected.
                Instance.SelectedView = view;
                Instance.CreateActionButtons(model);
                GameManager.OpenArtistMenu();
                Instance.UpdateWindow(view);
                Instance.Window.BarHappiness.value = model.Happiness/100f;
                Instance.Window.LblHappiness.text = model.Happiness + "%";
                Instance.FocusOnView(view);
                view.ShowAllPins(false);
                view.SetInspected();
            }
        }

        /// <summary> Moves Camera closely to the view and follows it till user changes focus </summary>
        /// <param name="view"></param>
        protected override void FocusOnView(CircusCharacterView view)
        {
            // Height Z-Plane
            _lastNearCameraClipping = CameraController.TheCamera.nearClipPlane;
            // Raised to 2.3 so geometry very close to the camera is clipped while it sits near the
            // artist.
            CameraController.TheCamera.nearClipPlane = 2.3f;

            // Looks up the building whose Data.ID equals the view ID; a missing match makes the
            // next lines throw.
            var building = BuildingManager.Buildings.Find(b =>
            {
                var i = b.Data.ID;
                return i != null && i == view.ID;
            });

            // Camera heading flattened to the XZ plane and normalized.
            var cameraVector = new Vector3(CameraController.CameraTransform.forward.x, 0, CameraController.CameraTransform.forward.z).normalized;
            // 57.2957795 is 180/π, converting the Acos result to degrees: the angle between the
            // trailer's right axis and the heading, 0–180. Example: a heading along the trailer's
            // -right gives a dot of -1 and 180°.
            var angle = 57.2957795f * Mathf.Acos(Vector3.Dot(building.transform.right, cameraVector));

            var tempRotation = CameraController.CameraTransform.rotation;

            // Below 90° the rotation is kept. From 90° on, the camera turns about Y by angle − 90,
            // e.g. 120° gives 30°. The sign comes from the heading's dot with the trailer's
            // forward.
            if (angle >= 90)
            {
                var vectorMultiplication = Vector3.Dot(cameraVector, building.transform.forward);
                if (vectorMultiplication < 0)
                {
                    tempRotation = Quaternion.Euler(0, -(angle - 90), 0) * tempRotation;
                }
                else
                {
                    tempRotation = Quaternion.Euler(0, angle - 90, 0) * tempRotation;
                }
            }
            


            // Zielposition = 2,5 Einheiten vor dem Artist und 2,5 Einheiten nach oben (Augenhöhe des Artists)
            var wantedPosition = Instance.SelectedView.transform.position - tempRotation * Vector3.forward * 2.5f + Vector3.up * 2.5f;
            // wantedPosition uses SelectedView, which OpenDialog sets before calling this, so it
            // matches view there.
            CameraController.MoveToPoint(wantedPosition, tempRotation, ZoomInSpeed, true);
            // A listener is added on every focus, so the artist turns to the camera once tracking
            // ends.
            CameraController.OnTrackingEnd.AddListener(view.TurnToCamera);
            // temporary hide structure
            RaycastHit fluchtRH;
            // Points from the artist toward the camera target; the ray starts at the target and
            // runs 4 units further out along it.
            var fluchtRichtung = Vector3.Normalize(wantedPosition - view.transform.position);
            // Mask with only the "Building" layer bit, e.g. layer 8 gives 256.
            var buildingLayer = 1 << LayerMask.NameToLayer("Building");
            // A hit building is hidden only when ContainsChild does not report the selected artist
            // under it, so the artist's own trailer stays visible.
            if (Physics.Raycast(wantedPosition, fluchtRichtung, out fluchtRH, 4, buildingLayer))
                if (!fluchtRH.collider.transform.ContainsChild(Instance.SelectedView.transform))
                    (_hiddenGameObject = fluchtRH.collider.gameObject).SetActive(false);
        }

        internal static void UpdateButtons()
        {
            if (Instance.SelectedView == null)
                return;
            // Without a selection there is nothing to refresh.
            Instance.UpdateActionButtons(Instance.GetModel(Instance.SelectedView) as ArtistModel);
        }

        internal static void UpdateWindow()
        {
            if (Instance.SelectedView == null)
                return;
            // Labels first, then buttons, for the selected view.
            Instance.UpdateWindow(Instance.SelectedView as ArtistView);
            Instance.UpdateActionButtons(GetArtistModel(Instance.SelectedView.ID));
        }

        protected override void UpdateWindow(CircusCharacterView view)
        {
            base.UpdateWindow(view);
            var model = (ArtistModel)GetModel(view);
            // The window must be a GUIArtistsWindow; ArtistLabels is indexed by model.Type.
            Instance.Window.LblTypeName.text =
                TranslationManager.GetTranslation(((GUIArtistsWindow)Instance.Window).ArtistLabels[model.Type]);
        }

        internal static int InstantiateView(ArtistModel model, BuildingTrailer trailer)
        {
            // Returns 0 for a null model or trailer, the same value as a missing prefab.
            if (model == null || trailer == null) return 0;
            var prefab = (GameObject)Resources.Load("Artists/Artist" + model.Type);
            if (prefab != null)
            {
                var model3D = ((GameObject)Instantiate(prefab)).GetComponent<ArtistView>();
                model3D.transform.parent = trailer.transform;
                // Fixed spot in the trailer. The int overload of Random.Range gives a whole-degree
                // yaw from 180 to 359.
                model3D.transform.localPosition = new Vector3(-.895f, 0f, .044f);
                model3D.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(180, 360), 0);
                model3D.ID = model.Id;

                SetPinsWithoutNeed(model3D, model);

                // The walk route comes from the trailer's waypoints.
                model3D.SetWaypoints(trailer.Waypoints.ToArray());

                // Registering in Views is what makes GetView and OpenDialog find the view.
                Instance.Views.Add(model3D);

                return model3D.ID;
            }
            Debug.LogWarning("No Resource available for Artists/Artist" + model.Type);
            return 0;
        }

        internal static void InstantiateDummy(BuildingTrailer trailer)
        {
            // trailer.ArtistId is read here, before the trailer check below.
            var prefab = (GameObject)Resources.Load("Artists/Artist" + trailer.ArtistId);
            if (prefab != null)
            {
                var model3D = ((GameObject)Instantiate(prefab)).GetComponent<ArtistView>();
                model3D.transform.parent = trailer.transform;
                model3D.transform.localPosition = new Vector3(-.895f, 0f, .044f);
                model3D.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(180, 360), 0);
                // The dummy walks the trailer's waypoints and starts idle, but it gets no ID and
                // is not added to Views.
                if (trailer != null)
                {
                    model3D.SetWaypoints(trailer.Waypoints.ToArray());
                    model3D.SetIdle();
            }
            }
            else
            {
                Debug.LogWarning("No Resource available for Artists/Artist" + trailer.ArtistId);
            }
        }

        public static int GetNumberOfArtists()
        {
            // 0 when Models is null.
            return Instance.Models != null ? Instance.Models.Count : 0;
        }

        internal static CircusCharacterModel GetArtistModel(int id)
        {
            return Instance.GetModel(id);
        }

        internal static CircusCharacterView GetArtistView(int id)
        {
            return Instance.GetView(id);
        }

        protected override void WindowOnArrowRight()
        {
            // Exceptions are logged as warnings and not rethrown; when base navigation throws, the
            // hidden building stays hidden.
            try
            {
                base.WindowOnArrowRight();
                if (_hiddenGameObject != null)
                    _hiddenGameObject.SetActive(true);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        protected override void WindowOnArrowLeft()
        {
            // Mirrors WindowOnArrowRight for the other direction.
            try
            {
                base.WindowOnArrowLeft();
                if (_hiddenGameObject != null)
                    _hiddenGameObject.SetActive(true);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        protected override void WindowTrainCharacter()
        {
            // Training from the window acts on the selection only.
            if (Instance.SelectedView == null)
                return;
            Instance.TrainCharacter(Instance.SelectedView as ArtistView);
        }

        protected override void WindowCloseDialog()
        {
            // Acts only while the window is open, which keeps the stored clip plane from being
            // applied twice.
            if (Window.gameObject.activeInHierarchy)
            {
                base.WindowCloseDialog();
                var view = SelectedView as ArtistView;
                if (view != null)
                    view.SetIdle();
                CameraController.MoveToStoredPosition(ZoomOutSpeed);
                if (_hiddenGameObject != null)
                    _hiddenGameObject.SetActive(true);

                // Restores the value FocusOnView saved.
                CameraController.TheCamera.nearClipPlane = _lastNearCameraClipping;
                GameManager.CloseOpenWindow();
            }
        }

        internal static void CompleteTraining(ArtistView view)
        {
            // Unsubscribing first means a finished training fires this once;
            // SetCharacterFinishTraining subscribes again.
            view.OnTraningCompleted -= CompleteTraining;
            // The model must be an ArtistModel, or the null result throws at model.Level.
            var model = Instance.GetModel(view) as ArtistModel;
            CircusCharacterNetworkRequests.CompleteTraining(model);
            view.PlayAnimation("Special", 0.01f);
            // 75 is passed where the animal manager passes 60f.
            Instance.LevelUpScreen.Show(view.gameObject, view.FilmCameraAnchor, Instance._filmDistance, 75, Instance._filmHeight);
            // Shows the next level, e.g. level 2 shows "3".
            Instance.LevelUpScreen.LblLevel.text = (model.Level + 1).ToString();
            view.DestroyTrainingPin();
            CheckForCameraMovementBackToCircus(4f);
        }

        /// <summary>
        /// Führt eine Action auf Künstlerebene (Artist.cs). 
        /// </summary>
        /// <param name="view"></param>
        private static void FullFillNeeds(ArtistView view)
        {
            var model = FindCharacterModel(view.ID);
            // Runs the stored NextAction on the model's building when the need pin is clicked.
            DoAction(model.NextAction, model.UniqueBuildingId);
        }

        public static void OnBuildingMove(int viewId, BuildingTrailer trailer)
        {
            // While its trailer is being moved, the artist is put into the inspected state.
            var view = Instance.GetView(viewId) as ArtistView;

            if (view != null)
            {
                view.SetInspected();
            }
        }

        public static void OnBuildingMoveCancel(int viewId, BuildingTrailer trailer)
        {
            var view = Instance.GetView(viewId) as ArtistView;
            if (view == null) return;
            // On cancel, the artist resumes walking its trailer's waypoints from idle.
            view.SetWaypoints(trailer.Waypoints.ToArray());
            view.SetIdle();
        }

        internal static void BindModel(ArtistModel model)
        {
            // Only stores the model; InstantiateView creates the view.
            Instance.AddModel(model);
        }

        /// <summary>
        /// Empfängt den Callback bzgl einer Artist Action
        /// </summary>
        /// <param name="characterId"></param>
        /// <param name="xp"></param>
        /// <param name="happiness"></param>
        internal static void OnArtistAction(int characterId, int xp, float happiness)
        {
            var view = Instance.GetView(characterId);
            // The UnityEngine.Object cast makes a destroyed view count as null.
            if ((UnityEngine.Object)view == null)
                return;
            Instance.ShowRewards(view, happiness);
            view.PlayAnimation("Happy", 0.01f);
        }

        protected override void SetCharacterFinishTraining(CircusCharacterModel model)
        {
            var view = GetView(model.Id) as ArtistView;
            if (view == null)
                return;
            // Remove-then-add keeps a single CompleteTraining subscription.
            view.OnTraningCompleted -= CompleteTraining;
            view.OnTraningCompleted += CompleteTraining;

            // The selected view gets no end-training indicator.
            if (Equals(SelectedView, view)) return;
            view.ShowEndTraining();
        }

        protected override void SetCharacterNeedsAction(CircusCharacterModel model, CharacterAction action)
        {
            // Same gates as the animal version: happiness not exactly 100, a non-null action,
            // sufficient player level, and no item that IsLastAgricultureItem(ID, 1) reports.
            if (model.Happiness == 100)
                return;
            if (action == null)
                return;
            if (action.PlayerLevel > GameManager.Player.Level)
                return;
            if (action.Item != null && ProductionManager.IsLastAgricultureItem(action.Item.ID, 1))
                return;
            
            var view = GetView(model.Id) as ArtistView;
            if (view == null)
                return;

            // The pin and NextAction are replaced only when the action changes.
            if (!action.Equals(model.NextAction))
            {
                view.DestroyNeedPin();
                model.NextAction = action;
            }

            // Keeps exactly one FullFillNeeds subscription across repeated calls.
            view.OnShowNeeds -= FullFillNeeds;
            view.OnShowNeeds += FullFillNeeds;

            // E.g. item 7 gives "Icon_7"; actions without an item use the training icon.
            var actionDetails = action.Item != null ? "Icon_" + action.Item.ID : "icon_btn_training";

            if (model.CanTrain)
                view.DestroyCanTrainPin();

            view.ShowNeedPin(actionDetails);
        }

        protected override void Awake()
        {
            // Set before base.Awake so it is available during base initialisation.
            Instance = this;
            base.Awake();
            _levelUpFx = Resources.Load<GameObject>("Particles/StructureLevelUpParticle");
            // AllModels starts empty on every Awake.
            AllModels = new List<CircusCharacterModel>();
        }

        private void TestFilm()
        {
            // Plays the animation before the film, the reverse of the animal manager's order, with
            // 0 as the fourth argument.
            SelectedView.PlayAnimation("Special", 0.01f);
            LevelUpScreen.Show(SelectedView.gameObject, SelectedView.FilmCameraAnchor, _filmDistance, 0, _filmHeight);
        }

        public IEnumerable<CircusCharacterModel> GetAllModels()
        {
            // Returns the live Models collection, not AllModels.
            return Models;
        }
    }
}
