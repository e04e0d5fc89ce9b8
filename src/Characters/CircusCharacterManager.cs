/*
 * Keeps the lists of character models and views for the animal and artist managers, and decides
 * which pin each view shows: care need, premium need, cooldown, training, can-train or balloons.
 * Update calls HandleModels about once per second, and HandleModels counts down each model's feed,
 * groom, cooldown and training timers. Static callbacks such as UpdateModel, OnCharacterAction and
 * LoadInhabitant take server replies, find the model by id in either manager, and refresh its
 * window and pins. Player care actions go through DoAction, which stores the pending action in the
 * static _currentTransaction for the popup callbacks that follow. UpdateWindow,
 * CreateActionButtons and UpdateActionButtons drive the character window, and its arrows walk a
 * priority-sorted list of views.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Characters.Animals;
using Characters.Artists;
using Circus.Dialogs;
using Circus.Tutorials;
using JsonWorkaround;
using UnityEngine;
using UnityEngine.Serialization;

namespace Characters
{
    /// <summary>
    /// Derived managers supply the abstract focus, training and need-pin hooks. Static members such
    /// as ActionButtons, _listIndex, ModelInTraining, AllModels and _currentTransaction live on
    /// this non-generic base, so every derived manager shares one copy of them.
    /// </summary>
    public abstract class CircusCharacterManager : MonoBehaviour
    {
        #region public members

        [SerializeField]
        protected float HappinessForPins = 80f;

        [SerializeField]
        [Tooltip("The speed of the camera to zoom in when the player clicks the building or the character")]
        protected float ZoomInSpeed = 0.8f;

        /// <summary>
        /// Only the zoom-in speed and zoom-out speed are configured here; FocusOnView in the
        /// derived classes is where camera focus happens.
        /// </summary>
        [SerializeField]
        [Tooltip("The speed of the camera to zoom out when the player clicks the building or the character")]
        protected float ZoomOutSpeed = 0.9f;

        /// <summary>
        /// Used by SuperTrain, which reaches it through the concrete manager instance to show the
        /// level-up film of the selected view.
        /// </summary>
        public GUILevelupScreen LevelUpScreen;
        /// <summary>
        /// Set while a character window is open and cleared by WindowCloseDialog; WindowChangeName
        /// and SuperTrain read it as the character being edited or trained.
        /// </summary>
        protected CircusCharacterView SelectedView;

        /// <summary>
        /// Together with _filmHeight, passed to LevelUpScreen.Show in SuperTrain as the distance
        /// and height of the film camera around the character.
        /// </summary>
        [SerializeField]
        protected float _filmDistance = 1.5f;
        [SerializeField]
        protected float _filmHeight = -1.5f;

        /// <summary>
        /// Views and Models belong to this manager only, for example only animals or only artists,
        /// and are created in Awake; AllModels holds the models of both kinds.
        /// </summary>
        protected List<CircusCharacterView> Views;
        protected List<CircusCharacterModel> Models;
        /// <summary>
        /// InitArrows uses the position of a building type in this list as the primary sort key of
        /// the arrow order. Types missing from the list get IndexOf = -1 and so sort before all
        /// listed types.
        /// </summary>
        internal static List<int> ModelPriority = new List<int>
                                                      {
                                                          17, 19, 38, 18, 16, 36, 40, 31, 15, 37, 34,
                                                          21, 13, 39, 35, 20, 32, 14, 114, 33, 12
                                                      };

        /// <summary>
        /// Static, so only one set of action buttons exists at a time across all managers; null
        /// means no buttons exist, as set by DeleteActionButtons.
        /// </summary>
        protected static List<GUICharacterAction> ActionButtons;
        [SerializeField]
        [Tooltip("GUICharacterAction Prefab")]
        [FormerlySerializedAs("_characterActionGuiPrefab")]
        protected GUICharacterAction CharacterActionGuiPrefab;
        #endregion

        /// <summary>
        /// The care or training action in flight between a price request and the popup that
        /// confirms it. It is a struct in a static field, so OnOpenResetAction can assign its Coins
        /// field in place.
        /// </summary>
        private static Transaction _currentTransaction;

        [SerializeField]
        [Tooltip("Window_<CharacterType> in UIRoot")]
        [FormerlySerializedAs("_window")]
        protected GUICharacterWindow Window;
        /// <summary>
        /// When true, UpdateActionButtons disables drag-drop on every action button; set through
        /// BlockActions.
        /// </summary>
        protected internal bool ActionsBlocked;
        /// <summary>
        /// Remembered by OnOpenInstantTrainPopup so the parameterless InstantFinishTraining
        /// callback knows which model to finish.
        /// </summary>
        protected static CircusCharacterModel ModelInTraining;
        /// <summary>
        /// Shared across managers. AddModel fills it, and InitArrows sorts it to build the arrow
        /// list that mixes animals and artists.
        /// </summary>
        internal static List<CircusCharacterModel> AllModels;
        /// <summary>
        /// The arrow-navigation order rebuilt by InitArrows; _listIndex points into it.
        /// </summary>
        protected List<CircusCharacterView> SortedViews;

        #region private members

        [SerializeField]
        protected ParticleSystem JoyParticleSystem;
        /// <summary>
        /// Seconds gathered since HandleModels last ran. HandleModels subtracts this amount from
        /// every timer, and OnApplicationPause briefly stores a timestamp in it.
        /// </summary>
        protected float UpdateTimer;
        protected readonly float UpdateInterval = 1f;

        /// <summary>
        /// These three values are compared with CharacterAction.CharAction to tell feeding,
        /// grooming and training actions apart.
        /// </summary>
        protected const int FeedAction = 1;
        protected const int GroomAction = 2;
        protected const int TrainAction = 3;

        private static int _listIndex; // The index of the currently selected view in the SortedViews list

        #endregion

        #region abstract members

        protected abstract void FocusOnView(CircusCharacterView view);

        #endregion

        #region virtual members

        protected abstract void WindowTrainCharacter();

        protected abstract void SetCharacterFinishTraining(CircusCharacterModel model);

        protected abstract void SetCharacterNeedsAction(CircusCharacterModel model, CharacterAction action);

        #endregion

        #region public methods

        /// <summary>
        /// Artist transforms come first, then animal transforms. The null checks also drop views
        /// whose GameObjects were destroyed, because Unity objects compare equal to null once
        /// destroyed.
        /// </summary>
        public static List<Transform> GetCharacterTransforms()
        {
            var transforms = new List<Transform>();
            foreach (ArtistView view in ArtistManager.CharacterViews)
            {
                if (view == null)
                {
                    continue;
                }
                transforms.Add(view.transform);
            }
            foreach (AnimalView view in AnimalManager.CharacterViews)
            {
                if (view == null)
                {
                    continue;
                }
                transforms.Add(view.transform);
            }
            return transforms;
        }

        public static int GetNumberOfCharacters()
        {
            return AnimalManager.GetNumberOfAnimals() + ArtistManager.GetNumberOfArtists();
        }

        /// <summary>
        /// Sums the happiness of all animal and artist models and divides by the total character
        /// count, so three characters at 60, 80 and 100 give 240 / 3 = 80.
        /// </summary>
        public static float GetOverallHappiness()
        {
            IEnumerable<CircusCharacterModel> characterModels = AnimalManager.Instance.GetAllModels().Concat(ArtistManager.Instance.GetAllModels());
            return characterModels.Aggregate(0f, (current, characterModel) => current + characterModel.Happiness) / GetNumberOfCharacters();
        }

        /// <summary>
        /// Returns 0 when neither manager has a model for the id.
        /// </summary>
        internal static int GetCharacterLevel(int buildingId)
        {
            CircusCharacterModel model = FindCharacterModel(buildingId);
            return model == null ? 0 : model.Level;
        }

        /// <summary>
        /// Overwrites every server-owned field of the model from the JSON. Each key read with
        /// .Value must be present, or the nullable access throws. Unknown ids are ignored.
        /// </summary>
        internal static void UpdateModel(JsonObject data, int modelId)
        {
            CircusCharacterModel model = FindCharacterModel(modelId);
            if (model == null)
            {
                return;
            }
            // Captured before the fields are overwritten, so the code below can detect the change
            // from cannot-train to can-train and play the hint only on that transition.
            bool modelCanTrain = model.CanTrain;

            model.Name = data.GetString("name");
            model.Level = data.GetInt("level").Value;
            model.Happiness = data.GetInt("happiness").Value;
            model.GroomTimer = (float)data.GetDouble("nextGroomingTime").Value;
            model.HungerTimer = (float)data.GetDouble("nextFeedingTime").Value;
            model.TrainingTimer = (float)data.GetDouble("trainingFinish").Value;
            // StartTraining runs whenever the server reports time left. The training state is then
            // set separately from the in_training flag on the next line.
            if (model.TrainingTimer > 0f)
            {
                model.StartTraining();
            }
            model.ModelTrainingState = (data.GetInt("in_training").Value == 1) ? CircusCharacterModel.TrainingState.InTraining : CircusCharacterModel.TrainingState.NotTraining;
            model.NextFeedRecipe = data.GetInt("nextFeedingRecipe").Value;
            model.NextTrainRecipe = data.GetInt("nextTrainingRecipe").Value;
            model.NextGroomRecipe = data.GetInt("nextGroomingRecipe").Value;
            model.TrainingValue = (float)data.GetDouble("trainingValue").Value;
            model.TrainingValueRequired = (float)data.GetDouble("trainingValueRequired").Value;
            model.TrainingMultiplier = (float)data.GetDouble("trainingMultiplier").Value;
            model.ActionsNeededForTraining = data.GetInt("careTillTrain").Value;
            model.TrainingCosts = data.GetInt("trainingCost").Value;
            model.Cooldown = data.GetInt("cooldown").Value;
            model.RewardExperience = (float)data.GetDouble("showPoints").Value;
            model.RewardsMoney = (float)data.GetDouble("showMoney").Value;

            // Only the window of the manager that owns this model type is refreshed.
            if (model is ArtistModel)
            {
                ArtistManager.UpdateWindow();
            }
            else
            {
                AnimalManager.UpdateWindow();
            }

            // Stays silent during the tutorial and when the model could already train before this
            // update, so repeated updates do not replay the sound and dialog.
            if (model.CanTrain && !modelCanTrain && !TutorialManager.InTutorial)
            {
                AudioManager.PlaySound(AudioManager.Instance.SoundCanTrain);

                DialogManager.ShowDialog(new Dialog
                                                {
                                                    DialogInBackground = true,
                                                    DialogType = Dialog.DialogTypes.SmallRight,
                                                    TransKeyMain = "hint_nowYouCanTrain",
                                                    DialogMode = Dialog.InteractionMode.TapToContinue
                                                });
            }

            // Pins are only set when a view exists; the model update above happens even when there
            // is no view.
            var view = FindCharacterView(model.Id);
            if (view == null)
            {
                return;
            }
            SetPinsWithoutNeed(view, model);
        }

        /// <summary>
        /// Places the performer of a server record ("uniqueID" is the id of its stable or
        /// trailer) when that building has none yet: a stable gets its animal, a trailer its
        /// artist. Returns false when the record cannot be placed yet, because the building is not
        /// in the park or the care actions of its type have not been loaded (the pins need them).
        /// </summary>
        public static bool LoadInhabitant(JsonObject data)
        {
            int? buildingId = data.GetInt("uniqueID");
            if (buildingId == null)
            {
                return false;
            }
            // A model already exists for this building, so the record counts as placed and nothing
            // is created twice.
            if (FindCharacterModel(buildingId.Value) != null)
            {
                return true;
            }
            Building building = BuildingManager.GetBuilding(buildingId.Value);
            if (building == null || !CircusCharacterModel.AllActions.ContainsKey(building.Data.Type))
            {
                return false;
            }
            var stable = building as BuildingStable;
            if (stable != null)
            {
                Animals.NetworkCallbacks.OnAnimalLoaded(data, stable);
            }
            var trailer = building as BuildingTrailer;
            if (trailer != null)
            {
                Artists.NetworkCallbacks.OnArtistLoaded(data, trailer);
            }
            // The load callbacks decide whether a model is really created; success is judged by
            // whether a model can now be found for the building id.
            return FindCharacterModel(buildingId.Value) != null;
        }

        /// <summary>
        /// Updates only happiness, for ids known to either manager; other entries are skipped. Each
        /// entry must carry uniqueID.
        /// </summary>
        public static void UpdateHappiness(JsonArray inhabitants)
        {
            foreach (JsonObject inhabitant in inhabitants)
            {
                CircusCharacterModel model = FindCharacterModel(inhabitant.GetInt("uniqueID").Value);
                if (model == null)
                {
                    continue;
                }
                model.Happiness = inhabitant.GetInt("happiness").Value;
            }
        }

        /// <summary>
        /// Looks only in this manager's Models and throws when the view's ID has no model there,
        /// unlike GetModel(int), which returns null.
        /// </summary>
        protected virtual CircusCharacterModel GetModel(CircusCharacterView view)
        {
            CircusCharacterModel model = Models.Find(m => m.Id == view.ID);
            if (model == null)
            {
                throw new Exception("Character ID wrong");
            }
            return model;
        }

        protected virtual CircusCharacterModel GetModel(int id)
        {
            return Models.Find(m => m.Id == id);
        }

        protected virtual CircusCharacterView GetView(int id)
        {
            return Views.Find(m => m.ID == id);
        }

        /// <summary>
        /// Returns -1 when this manager has no model with the id.
        /// </summary>
        protected int GetCharacterIndex(int id)
        {
            return Models.FindIndex(m => m.Id == id);
        }

        /// <summary>
        /// The animal manager is asked first, so an animal match is returned before the artist
        /// manager is asked.
        /// </summary>
        internal static CircusCharacterModel FindCharacterModel(int id)
        {
            CircusCharacterModel characterModel = AnimalManager.GetAnimalModel(id) ?? ArtistManager.GetArtistModel(id);
            return characterModel;
        }

        internal static CircusCharacterView FindCharacterView(int id)
        {
            CircusCharacterView view = AnimalManager.GetAnimalView(id) ?? ArtistManager.GetArtistView(id);
            return view;
        }

        /// <summary>
        /// Resolves the building through the model's UniqueBuildingId. The view's ID must belong to
        /// a known model, since the result of FindCharacterModel is used without a null check.
        /// </summary>
        internal static Building GetViewBuilding(CircusCharacterView view)
        {
            if (view == null)
            {
                return null;
            }
            int? buildingId = FindCharacterModel(view.ID).UniqueBuildingId;
            Building building = BuildingManager.Buildings.Find(b => b.Data.ID == buildingId);
            return building;
        }

        /// <summary>
        /// Uses the dictionary indexer, so the model's StructureType must be a key of AllActions or
        /// this throws. The list returned is the one stored in AllActions, not a copy.
        /// </summary>
        internal static List<CharacterAction> GetCharacterActions(CircusCharacterModel model)
        {
            var actions = new List<CharacterAction>();
            actions = CircusCharacterModel.AllActions[model.StructureType];
            return actions;
        }

        /// <summary>
        /// Returns null both when the structure type has no action list and when no action in it
        /// has the id.
        /// </summary>
        internal static CharacterAction GetCharacterAction(int id, CircusCharacterModel model)
        {
            List<CharacterAction> features;
            if (CircusCharacterModel.AllActions.TryGetValue(model.StructureType, out features))
            {
                return features.Find(a => a.Id == id);
            }
            return null;
        }

        /// <summary>
        /// Renames the model locally at once, then sends the new name keyed by the building id
        /// rather than the model id.
        /// </summary>
        protected virtual void WindowChangeName(string name)
        {
            CircusCharacterModel model = GetModel(SelectedView.ID);
            model.Name = name;
            CircusCharacterNetworkRequests.ChangeCharName(name, model.UniqueBuildingId);
        }

        protected void CanTrainSound()
        {
        }

        /// <summary>
        /// Walks SortedViews backwards with wrap-around. With 5 views, index 0 becomes (0 - 1 + 5)
        /// % 5 = 4. The current window is closed first, which clears SelectedView, and then the
        /// neighbour's window is opened through its own manager.
        /// </summary>
        protected virtual void WindowOnArrowRight()
        {
            try
            {
                WindowCloseDialog();
                // An empty SortedViews makes the modulo divide by zero; the catch below logs that
                // as a warning instead of letting it escape.
                _listIndex = (_listIndex - 1 + SortedViews.Count) % SortedViews.Count;
                if (SortedViews[_listIndex] is AnimalView)
                {
                    AnimalManager.OpenDialog(SortedViews[_listIndex].ID);
                }
                else
                {
                    ArtistManager.OpenDialog(SortedViews[_listIndex].ID);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Walks SortedViews forwards with wrap-around: with 5 views, index 4 becomes (4 + 1) % 5 =
        /// 0.
        /// </summary>
        protected virtual void WindowOnArrowLeft()
        {
            try
            {
                _listIndex = (_listIndex + 1) % SortedViews.Count;
                WindowCloseDialog();
                if (SortedViews[_listIndex] is AnimalView)
                {
                    AnimalManager.OpenDialog(SortedViews[_listIndex].ID);
                }
                else
                {
                    WindowCloseDialog();
                    ArtistManager.OpenDialog(SortedViews[_listIndex].ID);
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        /// <summary>
        /// Does nothing while the window is inactive. Otherwise it stops the window's coroutines,
        /// removes the action buttons, restores the selected view's pins and clears both the view
        /// and the building selection.
        /// </summary>
        protected virtual void WindowCloseDialog()
        {
            if (!Window.gameObject.activeInHierarchy)
            {
                return;
            }
            Window.StopAllCoroutines();
            DeleteActionButtons();
            if (SelectedView != null)
            {
                SelectedView.ShowAllPins();
            }
            SelectedView = null;
            GameManager.SelectedBuilding = null;
        }

        /// <summary>
        /// Builds one button for each non-training action of the model's structure type and lays
        /// the buttons out on an arc of radius 390 above the window centre. It ends by calling
        /// UpdateActionButtons. If the type has no actions, ActionButtons is left as an empty list,
        /// not null.
        /// </summary>
        protected virtual void CreateActionButtons(CircusCharacterModel model)
        {
            DeleteActionButtons();
            ActionButtons = new List<GUICharacterAction>();
            float spacing = CharacterActionGuiPrefab.GetComponent<UISprite>().width;
            // Shifts the arc down by 80 plus half a button width.
            var yOffset = -80f - spacing / 2;
            List<CharacterAction> characterActions;
            if (CircusCharacterModel.AllActions.TryGetValue(model.StructureType, out characterActions))
            {
                var recipe = characterActions.Where(action => action.CharAction != TrainAction).ToList();
                // Splits a 110-degree arc into Count + 1 equal steps, converted to radians, and
                // starts the angle index so that the buttons are symmetric around vertical. With 3
                // actions the step is 27.5 degrees and init is -1, which places the buttons at
                // -27.5, 0 and 27.5 degrees.
                var step = 0.017453292f * (110f / (recipe.Count + 1));
                var init = -(recipe.Count + 1) / 2f + 1f;
                foreach (var action in recipe)
                {
                    var characterAction = (GUICharacterAction)Instantiate(CharacterActionGuiPrefab);
                    characterAction.BtnDragDrop.Action = action;
                    characterAction.BtnDragDrop.BuildingUid = model.Id;
                    ActionButtons.Add(characterAction);
                }
                // Positions follow this order, by action kind and then Popularity, not the order
                // of the action list.
                ActionButtons = ActionButtons.OrderBy(obj => obj.Action.CharAction).ThenBy(obj => obj.Action.Popularity).ToList();
                foreach (var chact in ActionButtons)
                {
                    chact.transform.parent = Window.transform;
                    chact.transform.localPosition = new Vector3
                                                        {
                                                            x = Mathf.Sin((step) * init) * 390,
                                                            y = Mathf.Cos((step) * init) * 390 + yOffset
                                                        };
                    // Up to 4 buttons keep full scale; more shrink proportionally, so 8 buttons
                    // get 4 / 8 = 0.5.
                    chact.transform.localScale = Vector3.one * Mathf.Clamp01(4f / recipe.Count);
                    init++;
                }

                UpdateActionButtons(model);
            }
        }

        /// <summary>
        /// Refreshes icon, lock, tooltip, timer and background for each button against the model's
        /// current timers and the player's level and money. It is also the finish callback handed
        /// to the button timers, so buttons refresh when a countdown ends. A null button list is
        /// rebuilt first; CreateActionButtons then calls back into this method, and this pass then
        /// runs a second time on the fresh buttons.
        /// </summary>
        protected virtual void UpdateActionButtons(CircusCharacterModel model)
        {
            if (model == null)
            {
                return;
            }
            float maxTimeOfFeeding = 0f;
            float maxTimeOfGrooming = 0f;
            float maxTimeOfTraining = 0f;
            if (ActionButtons == null)
            {
                CreateActionButtons(model);
                Debug.LogWarning("ActionButtons were null");
            }
            // The first pass finds the longest Time among feed and groom actions already unlocked
            // at the player's level. The second pass gives that longest Time to SetButtonTimer as
            // the full length of the countdown.
            foreach (var butt in ActionButtons)
            {
                if (butt == null || butt.Action == null)
                {
                    continue;
                }
                if (butt.Action.CharAction == FeedAction && butt.Action.PlayerLevel <= GameManager.Player.Level && butt.Action.Time > maxTimeOfFeeding)
                {
                    maxTimeOfFeeding = butt.Action.Time;
                }
                if (butt.Action.CharAction == GroomAction && butt.Action.PlayerLevel <= GameManager.Player.Level && butt.Action.Time > maxTimeOfGrooming)
                {
                    maxTimeOfGrooming = butt.Action.Time;
                }
            }
            foreach (var guiButt in ActionButtons)
            {
                if (guiButt == null || guiButt.Action == null)
                {
                    continue;
                }
                // Any old level tooltip is removed before the button is re-evaluated, so tooltips
                // do not pile up over repeated refreshes.
                if (guiButt.TCaster != null)
                {
                    Destroy(guiButt.TCaster);
                }
                guiButt.BtnDragDrop.Glow.SetActive(false);
                guiButt.SprLock.enabled = guiButt.SprIcon.enabled = false;
                guiButt.SprBackground.spriteName = "btn_round3";
                if (guiButt.Action.Item != null)
                {
                    guiButt.SprIcon.spriteName = "Icon_" + guiButt.Action.Item.ID;
                    guiButt.SprIcon.enabled = true;
                }
                guiButt.SprTimer.enabled = false;
                // Locked actions get a tooltip that puts the required level into the translated
                // hint, and the lock sprite is shown.
                if (guiButt.Action.PlayerLevel > GameManager.Player.Level)
                {
                    guiButt.TCaster = guiButt.gameObject.AddComponent<TooltipCaster>();
                    guiButt.TCaster.Text = TranslationManager.GetTranslation("hint_requiredLevel").Replace("{0}", guiButt.Action.PlayerLevel.ToString());
                    guiButt.TCaster.Direction = GUITooltip.Direction.Center;
                    guiButt.TCaster.Offset = new Vector2(0f, -70f);
                    guiButt.SprLock.enabled = true;
                }
                else
                {
                    guiButt.SprLock.enabled = false;
                }

                // The background shows affordability, while drag-drop depends only on level and
                // ActionsBlocked, so an unaffordable action can still be dragged; DoAction then
                // asks for a coin price.
                bool enoughMoney = CanBuy(guiButt.Action);
                bool enoughPlayerLevel = guiButt.Action.PlayerLevel <= GameManager.Player.Level;
                bool buttonTimerIsRunning = false;
                bool timerExpired = false;
                switch (guiButt.Action.CharAction)
                {
                    case FeedAction:
                        timerExpired = model.HungerTimer <= 0;
                        if (enoughPlayerLevel)
                        {
                            guiButt.SetButtonTimer(model.HungerTimer, maxTimeOfFeeding, new GUICharacterAction.OnFinish(UpdateActionButtons), model);
                        }
                        break;
                    case GroomAction:
                        timerExpired = model.GroomTimer <= 0;
                        if (enoughPlayerLevel)
                        {
                            guiButt.SetButtonTimer(model.GroomTimer, maxTimeOfGrooming, new GUICharacterAction.OnFinish(UpdateActionButtons), model);
                        }
                        break;
                }
                // The timer overlay and label count as running while the model's timer has not run
                // out, or while the action is still locked by level.
                buttonTimerIsRunning = !timerExpired || !enoughPlayerLevel;
                guiButt.BtnDragDrop.enabled = enoughPlayerLevel && !ActionsBlocked;
                guiButt.SprBackground.spriteName = enoughMoney ? "btn_round2_positive_a" : "btn_round3";
                guiButt.SprTimer.enabled = buttonTimerIsRunning;
                guiButt.LblButton.enabled = enoughPlayerLevel && buttonTimerIsRunning;
                if (buttonTimerIsRunning)
                {
                    guiButt.SprTimer.fillAmount = 1f;
                }
                guiButt.enabled = true;
                // disable button if happiness is at 100%
                if (model.Happiness == 100)
                {
                    guiButt.DisableButton();
                }
            }
        }

        /// <summary>
        /// Walks from the end, skips entries already gone, destroys each button's GameObject and
        /// then drops the shared list, which makes UpdateActionButtons rebuild it next time.
        /// </summary>
        protected virtual void DeleteActionButtons()
        {
            if (ActionButtons == null)
            {
                return;
            }
            for (var j = ActionButtons.Count - 1; j >= 0; j--)
            {
                if (ActionButtons[j] == null)
                {
                    continue;
                }
                if (ActionButtons[j].gameObject == null)
                {
                    continue;
                }
                Destroy(ActionButtons[j].gameObject);
            }
            ActionButtons = null;
        }

        /// <summary>
        /// Actions without an item need only enough money. Item actions also need at least one unit
        /// in stock, and that unit must not be the last agriculture item.
        /// </summary>
        protected static bool CanBuy(CharacterAction action)
        {
            if (action == null)
            {
                return false;
            }
            if (action.Item == null)
            {
                return GameManager.Player.Money >= action.Money;
            }
            ProductionManager.Item item = ProductionManager.Items.Find(i => i.ID == action.Item.ID);
            if (item == null)
            {
                return false;
            }
            return item.Amount > 0 && !ProductionManager.IsLastAgricultureItem(item.ID, 1) && !(GameManager.Player.Money < action.Money);
        }

        /// <summary>
        /// Looks the action up by id alone through the model class, without a structure type.
        /// </summary>
        protected static bool CanBuy(int actionId)
        {
            return CanBuy(CircusCharacterModel.GetCharacterAction(actionId));
        }

        /// <summary>
        /// Checks level first, then affordability. Feed and groom also need their timer at zero or
        /// below, while training needs only affordability. Any other CharAction value throws.
        /// </summary>
        protected static bool CanDoAction(CharacterAction action, CircusCharacterModel model)
        {
            if (action == null || model == null || GameManager.Player == null)
            {
                return false;
            }
            // check if the player level is high enough
            if (action.PlayerLevel > GameManager.Player.Level)
            {
                return false;
            }
            switch (action.CharAction)
            {
                case FeedAction:
                    {
                        return CanBuy(action) && model.HungerTimer <= 0;
                    }
                case GroomAction:
                    {
                        return CanBuy(action) && model.GroomTimer <= 0;
                    }
                case TrainAction:
                    {
                        return CanBuy(action);
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The happiness argument is the gain just received. With model happiness 70 after a gain
        /// of 10, the window gets 0.6 as the previous level and 0.1 as the gain. Nothing is shown
        /// while the window is inactive.
        /// </summary>
        protected virtual void ShowRewards(CircusCharacterView view, float happiness)
        {
            CircusCharacterModel model = GetModel(view.ID);
            if (Window.gameObject.activeSelf)
            {
                Window.SetHappiness((model.Happiness - happiness) / 100, happiness / 100);
            }
        }

        #endregion

        #region internal class methods

        /// <summary>
        /// Handles a feed or groom request; other action kinds throw. With enough level, a timer
        /// above 10 seconds asks the server for an instant price, and a timer between 0 and 10
        /// seconds does nothing. Only a timer at zero or below, or a level that is too low, goes on
        /// to the purchase checks below. With HungerTimer 30 a price is requested, with 5 nothing
        /// happens, with 0 the action is bought.
        /// </summary>
        internal static void DoAction(CharacterAction action, int BuildingUID)
        {
            // Stored before any branch, so the price and popup callbacks that answer the requests
            // below know which action and building they belong to.
            _currentTransaction = new Transaction
                                      {
                                          Action = action,
                                          Coins = 0,
                                          BuildingID = BuildingUID
                                      };
            CircusCharacterModel model = FindCharacterModel(BuildingUID);
            bool enoughMoney = CanBuy(action);
            bool enoughPlayerLevel = action.PlayerLevel <= GameManager.Player.Level;
            switch (action.CharAction)
            {
                case FeedAction:
                    {
                        if (model.HungerTimer > 10 && enoughPlayerLevel)
                        {
                            CircusCharacterNetworkRequests.GetInstantActionPrice(action.Id, model.Id);
                            return;
                        }
                        if (model.HungerTimer > 0 && model.HungerTimer <= 10 && enoughPlayerLevel)
                        {
                            return;
                        }
                        break;
                    }
                case GroomAction:
                    {
                        if (model.GroomTimer > 10 && enoughPlayerLevel)
                        {
                            CircusCharacterNetworkRequests.GetInstantActionPrice(action.Id, model.Id);
                            return;
                        }
                        if (model.GroomTimer > 0 && model.GroomTimer <= 10 && enoughPlayerLevel)
                        {
                            return;
                        }
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Spending the last agriculture unit goes through the last-item popup. That popup is
            // given a field with fewer than 4 productions, which may be null, and
            // DoCharacterAction as the confirm callback. Without enough money, the server is asked
            // for the coin price of the action.
            if (enoughMoney)
            {
                var agriItem = new ProductionManager.Item
                                    {
                                        ID = action.Item.ID,
                                        Amount = 1
                                    };
                if (ProductionManager.IsLastAgricultureItem(agriItem))
                {
                    Building agriculture = BuildingManager.Buildings.Find(obj => obj is BuildingField && ProductionManager.Productions.FindAll(production => production.BuildingID == obj.Data.ID).Count < 4);

                    GameManager.GetGUIElement<GUILastItem>().Initialize(action.Item, agriculture, CircusCharacterNetworkRequests.DoCharacterAction, action, BuildingUID);
                }
                else
                {
                    if (enoughPlayerLevel)
                    {
                        CircusCharacterNetworkRequests.DoCharacterAction(action, BuildingUID);
                    }
                }
            }
            else if (enoughPlayerLevel)
            {
                CircusCharacterNetworkRequests.GetRecipeCoinPrice(BuildingUID, action.Id);
            }
        }

        /// <summary>
        /// Opens the premium popup for the pending _currentTransaction action. Training shows no
        /// items; feed and groom show the single item the action consumes. Confirming runs
        /// DoActionWithPremium.
        /// </summary>
        internal static void OnOpenDoActionWithPremiumPopup(int coinPrice)
        {
            var items = new List<ProductionManager.Item>();
            switch (_currentTransaction.Action.CharAction)
            {
                case TrainAction:
                    GameManager.GetGUIElement<GUIProduceWithPremium>().Initialize(items, 0, 0, coinPrice, GUIProduceWithPremium.PremiumProductionType.Train, new EventDelegate(DoActionWithPremium), TranslationManager.GetTranslation("c_charTrainForCoins_H"), TranslationManager.GetTranslation("c_charTrainForCoins"));
                    break;
                case FeedAction:
                case GroomAction:
                    items.Add(
                        new ProductionManager.Item
                            {
                                Amount = 1,
                                ID = _currentTransaction.Action.Item.ID
                            });
                    GameManager.GetGUIElement<GUIProduceWithPremium>().Initialize(items, 0, 0, coinPrice, GUIProduceWithPremium.PremiumProductionType.Items, new EventDelegate(DoActionWithPremium), TranslationManager.GetTranslation("c_charActionForCoins_H"), TranslationManager.GetTranslation("c_charActionForCoins"));
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Compares the Coins value stored in _currentTransaction with the player's coins. Training
        /// goes through TrainCharacter with the premium flag, and any other action through
        /// DoCharacterAction with the premium flag.
        /// </summary>
        internal static void DoActionWithPremium()
        {
            if (_currentTransaction.Coins <= GameManager.Player.Coins)
            {
                if (_currentTransaction.Action.CharAction == TrainAction)
                {
                    CircusCharacterModel model = FindCharacterModel(_currentTransaction.BuildingID);
                    CircusCharacterNetworkRequests.TrainCharacter(model, true);
                }
                else
                {
                    CircusCharacterNetworkRequests.DoCharacterAction(_currentTransaction.Action, _currentTransaction.BuildingID, true);
                }
            }
            else
            {
                GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
            }
        }

        /// <summary>
        /// Requests the coin price for the pending action, so it can be paid in coins instead.
        /// </summary>
        internal static void LastCrop()
        {
            CircusCharacterNetworkRequests.GetRecipeCoinPrice(_currentTransaction.BuildingID, _currentTransaction.Action.Id);
        }

        /// <summary>
        /// Applies the server result of a care action. Happiness is read before UpdateModel so the
        /// gain can be computed. The experience gain is xp minus the player's stored Experience, so
        /// this must run before that value is updated: xp 1250 against 1200 gives 50. Pending need
        /// and premium-need actions are cleared, and the matching manager plays the reward.
        /// </summary>
        internal static void OnCharacterAction(JsonObject data, int xp, int? newVisitors)
        {
            int characterId = data.GetInt("uniqueID").Value;
            CircusCharacterModel model = FindCharacterModel(characterId);
            float happiness = model.Happiness;
            UpdateModel(data, characterId);
            if (model.NextAction != null)
            {
                SetCharacterNeedsActionUnavailable(model);
            }
            model.NextAction = null;
            model.NextActionForPremium = null;
            happiness = model.Happiness - happiness;
            int exp = xp - GameManager.Player.Experience;
            CircusCharacterView view = FindCharacterView(model.Id);
            view.DestroyNeedForPremPin();
            if (newVisitors != null)
            {
                GameManager.SetVisitor(newVisitors.Value, view.transform);
            }

            if (view == null)
            {
                return;
            }
            if (view is AnimalView)
            {
                AnimalManager.OnAnimalAction(characterId, exp, happiness);
            }
            else
            {
                ArtistManager.OnArtistAction(characterId, exp, happiness);
            }
        }

        /// <summary>
        /// UpdateModel runs first, so the training pin shows the timer the server has just sent.
        /// </summary>
        internal static void OnCharacterTrainingStarted(JsonObject data)
        {
            int characterId = data.GetInt("uniqueID").Value;
            UpdateModel(data, characterId);
            CircusCharacterModel model = FindCharacterModel(characterId);
            CircusCharacterView characterView = FindCharacterView(characterId);
            characterView.ShowStartTraining((int)model.TrainingTimer);
        }

        /// <summary>
        /// Does nothing until TrainingValue reaches TrainingValueRequired. With enough money, the
        /// model is marked in training locally before the request is sent. Otherwise the next
        /// training recipe is stored as the pending transaction and its coin price is requested.
        /// </summary>
        protected void TrainCharacter(CircusCharacterView view)
        {
            CircusCharacterModel model = GetModel(view);
            if (model.TrainingValue < model.TrainingValueRequired)
            {
                return;
            }
            if (GameManager.Player.Money >= model.TrainingCosts)
            {
                model.ModelTrainingState = CircusCharacterModel.TrainingState.InTraining;
                model.TrainingTimer = 10000;
                CircusCharacterNetworkRequests.TrainCharacter(model, false);
            }
            else
            {
                _currentTransaction = new Transaction
                                            {
                                                Action = GetCharacterAction(model.NextTrainRecipe, model),
                                                BuildingID = model.Id
                                            };
                CircusCharacterNetworkRequests.GetRecipeCoinPrice(model.Id, model.NextTrainRecipe);
            }
        }

        /// <summary>
        /// Ignores missing data and unknown ids. Otherwise it remembers the model and opens the
        /// finish-immediately popup with InstantFinishTraining as the confirm callback.
        /// </summary>
        internal static void OnOpenInstantTrainPopup(JsonObject data, int coinPrice)
        {
            if (data == null)
            {
                return;
            }
            CircusCharacterModel model = FindCharacterModel(data.GetInt("uniqueID").Value);
            if (model == null)
            {
                return;
            }
            ModelInTraining = model;

            GameManager.GetGUIElement<GUIFinishImmediately>().Initialize(coinPrice, "icon_btn_training", InstantFinishTraining);
        }

        /// <summary>
        /// Marks the model Ready locally, then asks the server to finish the training.
        /// </summary>
        private static void InstantFinishTraining()
        {
            ModelInTraining.ModelTrainingState = CircusCharacterModel.TrainingState.Ready;
            CircusCharacterNetworkRequests.InstantFinishTraining(ModelInTraining);
        }

        /// <summary>
        /// Shows the premium need pin only when no balloons are up, happiness is below 100, the
        /// action is unlocked and its timer has run out. The handler is removed before it is added,
        /// so repeated calls leave exactly one subscription.
        /// </summary>
        private void SetCharNeedActionForPrem(CircusCharacterModel model, CharacterAction action)
        {
            if (action == null)
            {
                return;
            }
            if (model.HasBalloons)
            {
                return;
            }
            if (model.Happiness == 100)
            {
                return;
            }
            if (action.PlayerLevel > GameManager.Player.Level)
            {
                return;
            }
            switch (action.CharAction)
            {
                case FeedAction:
                    {
                        if (model.HungerTimer > 0)
                        {
                            return;
                        }
                        break;
                    }
                case GroomAction:
                    {
                        if (model.GroomTimer > 0)
                        {
                            return;
                        }
                        break;
                    }
            }
            CircusCharacterView view = GetView(model.Id);
            view.ShowNeedForPremiumPin("Icon_" + action.Item.ID);
            model.NextActionForPremium = action;
            var av = view as AnimalView;
            if (av != null)
            {
                av.OnClickNeedForPremium -= CharacterOnNeedForPremPin;
                av.OnClickNeedForPremium += CharacterOnNeedForPremPin;
            }
            else
            {
                var artistView = view as ArtistView;
                artistView.OnClickNeedForPremium -= CharacterOnNeedForPremPin;
                artistView.OnClickNeedForPremium += CharacterOnNeedForPremPin;
            }
        }

        /// <summary>
        /// Clears both pending actions on the model and removes the view's need pin when a view
        /// exists.
        /// </summary>
        protected static void SetCharacterNeedsActionUnavailable(CircusCharacterModel model)
        {
            model.NextAction = null;
            model.NextActionForPremium = null;
            CircusCharacterView view = FindCharacterView(model.Id);
            if (view != null)
            {
                view.DestroyNeedPin();
            }
        }

        /// <summary>
        /// Registers the model both in this manager and in the shared AllModels list, then links it
        /// to the building whose ID equals UniqueBuildingId; that link is null if no such building
        /// exists.
        /// </summary>
        protected virtual void AddModel(CircusCharacterModel model)
        {
            Models.Add(model);
            AllModels.Add(model);
            model.Building = BuildingManager.Buildings.Find(b => b.Data.ID == model.UniqueBuildingId);
        }

        /// <summary>
        /// Projects both views and the camera onto the ground plane and compares how far each view
        /// lies along the camera's left direction. B's value is compared with A's, so a sort puts
        /// leftmost views first: a at 5 and b at -3 gives -1, so a comes first.
        /// </summary>
        protected int CompareModelsByPos(CircusCharacterView a, CircusCharacterView b)
        {
            var camPosition = new Vector2(CameraController.CameraTransform.position.x, CameraController.CameraTransform.position.z);
            var aPosition = new Vector2(a.transform.position.x, a.transform.position.z);
            var bPosition = new Vector2(b.transform.position.x, b.transform.position.z);

            Vector2 aRelative = aPosition - camPosition;
            Vector2 bRelative = bPosition - camPosition;

            var camDirection = new Vector2(CameraController.CameraTransform.right.x, CameraController.CameraTransform.right.z);

            float angleA = Vector2.Dot(aRelative, -camDirection);
            float angleB = Vector2.Dot(bRelative, -camDirection);

            return angleB.CompareTo(angleA);
        }

        /// <summary>
        /// Reorders SortedViews greedily from first: each step appends the remaining view nearest,
        /// by local position, to the last view added. Ties go to the later view in the list,
        /// because equal distances are not skipped.
        /// </summary>
        private void SortListByDistance(CircusCharacterView first)
        {
            var views = new List<CircusCharacterView>(SortedViews);

            SortedViews.Clear();
            SortedViews.Add(first);
            views.Remove(first);
            CircusCharacterView lastOne = first;
            do
            {
                float minDistance = float.PositiveInfinity;
                foreach (CircusCharacterView view in views)
                {
                    float sqrMagnitude = Vector3.SqrMagnitude(view.transform.localPosition - lastOne.transform.localPosition);
                    if (sqrMagnitude > minDistance)
                    {
                        continue;
                    }
                    lastOne = view;
                    minDistance = sqrMagnitude;
                }
                SortedViews.Add(lastOne);
                views.Remove(lastOne);
            } while (views.Count > 0);
        }

        // Init SortedViews an diable the arrows if there is only one visible element in list;
        protected virtual void InitArrows(CircusCharacterModel model)
        {
            // Only models with no training time left are navigable. They are ordered by the
            // position of their building type in ModelPriority, then by level.
            List<CircusCharacterModel> sortedModels = AllModels.FindAll(obj => obj.TrainingTimer <= 0)
                                                        .OrderBy(obj => ModelPriority.IndexOf(obj.Building.Data.Type))
                                                        .ThenBy(obj => obj.Level).ToList();
            SortedViews = new List<CircusCharacterView>();
            sortedModels.ForEach(m => SortedViews.Add(FindCharacterView(m.Id)));

            // Becomes -1 when the given model is excluded, for example while it trains; the arrow
            // handlers then move from -1.
            _listIndex = SortedViews.FindIndex(m => m.ID == model.Id);

            Window.BtnArrowLeft.isEnabled = Window.BtnArrowRight.isEnabled = SortedViews.Count > 1;
        }

        /// <summary>
        /// Only refreshes the cooldown display while the window is active; HandleModels calls this
        /// on every tick.
        /// </summary>
        public virtual void UpdateWindowCooldown()
        {
            if (!Window.gameObject.activeSelf)
            {
                return;
            }
            Window.SetCoolDown();
        }

        /// <summary>
        /// Fills the training section of the open window for this manager's model; GetModel(view)
        /// throws for a view this manager does not own. A missing next training recipe, or
        /// TrainingValueRequired of 0 or less, counts as max level and hides the training controls.
        /// Otherwise the progress bar shows TrainingValue / TrainingValueRequired, for example 30 /
        /// 120 = 0.25, until the model is ready to train.
        /// </summary>
        protected virtual void UpdateWindow(CircusCharacterView view)
        {
            CircusCharacterModel model = GetModel(view);
            if (!Window.gameObject.activeSelf)
            {
                return;
            }

            Window.Model = model;
            InitArrows(model);
            UpdateWindowCooldown();
            ObjectInfoDisplayManager.DeactivateAllDisplays();
            Window.LblLevel.text = model.Level.ToString();
            Window.LblName.text = GetModel(view).Name;
            Window.LblMaxLvReached.gameObject.SetActive(false);
            Window.LblNextAbility.enabled = true;
            Window.LblBonus.gameObject.SetActive(false);
            Window.ParticleEffektTrainingBtn.gameObject.SetActive(false);
           
            // Looked up by id through the model class, not through this class's
            // GetCharacterAction(id, model).
            CharacterAction recipe = CircusCharacterModel.GetCharacterAction(model.NextTrainRecipe);
            if (recipe == null || model.TrainingValueRequired <= 0)
            {
                Window.LblMaxLvReached.gameObject.SetActive(true);
                Window.LblNextAbility.gameObject.SetActive(false);
                Window.BarTrainingProgress.gameObject.SetActive(false);
                Window.LblCoinCosts.gameObject.SetActive(false);
                Window.SprLevelUpIcon.gameObject.SetActive(false);
                Window.BtnStartTraining.gameObject.SetActive(false);
                Window.BtnStartPremiumTraining.gameObject.SetActive(false);
                Window.BtnStartTrainingSmall.gameObject.SetActive(false);
                return;
            }

            Window.LblCoinCosts.text = model.TrainingCosts.ToString();
            bool training = model.TrainingValue >= model.TrainingValueRequired && model.NextTrainRecipe != 0;
            if (!training)
            {
                Window.BarTrainingProgress.value = model.TrainingValue / model.TrainingValueRequired;
            }

            Window.BarTrainingProgress.gameObject.SetActive(!training);
            Window.LblCoinCosts.gameObject.SetActive(training);

            bool enoughMoney = model.TrainingCosts <= GameManager.Player.Money;

            if (training)
            {
                Window.BtnStartTrainingSmall.gameObject.SetActive(false);
                Window.BtnStartPremiumTraining.gameObject.SetActive(false);
                Window.BtnStartTraining.gameObject.SetActive(true);
                Window.BtnStartTraining.isEnabled = true;
            }
            else
            {
                // While the careEvent_1 special offer has time left, the bonus label shows and the
                // bar turns green; otherwise the colours reset to white.
                if ((SpecialOfferManager.ActualOffers.Find(obj => obj.Name.Equals("careEvent_1")) != null) && (SpecialOfferManager.ActualOffers.Find(obj => obj.Name.Equals("careEvent_1")).TimeRemaining > 0))
                {
                    Window.LblBonus.gameObject.SetActive(true);
                    Window.BarTrainingForeground.color = new Color(0f, 0.55f, 0.09f);
                    Window.BarTrainingBackground.color = new Color(0.39f, 1f, 0.34f);
                }
                else
                {
                    Window.LblBonus.gameObject.SetActive(false);
                    Window.BarTrainingForeground.color = Color.white;
                    Window.BarTrainingBackground.color = Color.white;
                }

                // At player level 1 a single disabled training button is shown instead of the
                // small and premium training buttons.
                if (GameManager.Player.Level == 1)
                {
                    Window.BtnStartTrainingSmall.gameObject.SetActive(false);
                    Window.BtnStartPremiumTraining.gameObject.SetActive(false);
                    Window.BtnStartTraining.gameObject.SetActive(true);
                    Window.BtnStartTraining.isEnabled = false;
                }
                else
                {
                    Window.BtnStartTrainingSmall.gameObject.SetActive(true);
                    Window.BtnStartPremiumTraining.gameObject.SetActive(true);
                    Window.BtnStartTraining.gameObject.SetActive(false);
                }
            }
            // The sparkle on the training button needs both readiness to train and enough money.
            Window.ParticleEffektTrainingBtn.gameObject.SetActive(training && enoughMoney);

            Window.LblCoinCosts.color = enoughMoney ? Window.ColValid : Window.ColInvalid;
            Window.SprMoneyValid.enabled = enoughMoney;
            Window.SprMoneyInvalid.enabled = !enoughMoney;
            Window.LblNextAbility.enabled = !training;
            Window.LblPrepare.text = TranslationManager.GetTranslation("c_char_trainingBar").Replace("{x}", model.ActionsNeededForTraining.ToString());
            Window.SprLevelUpIcon.gameObject.SetActive(training);
            // if neither groom nor hunger action is available the need pin is removed
            if (model.GroomTimer > 0 && model.HungerTimer > 0)
            {
                view.DestroyNeedPin();
            }
        }

        /// <summary>
        /// Skips models in training or ready. Otherwise it clears the pending need and the balloon
        /// flag locally before asking the server for the happiness bonus.
        /// </summary>
        internal static void SetupHappinessBonus(CircusCharacterView view)
        {
            CircusCharacterModel model = FindCharacterModel(view.ID);
            if (model.ModelTrainingState != CircusCharacterModel.TrainingState.NotTraining)
            {
                return;
            }
            model.NextAction = null;
            model.HasBalloons = false;
            CircusCharacterNetworkRequests.CreateHappinessBonus(view.ID);
        }

        /// <summary>
        /// Entries are building ids converted with Convert.ToInt32. Models in training whose timer
        /// has run out are skipped. All other found models get HasBalloons set even without a view,
        /// and a view then swaps every other pin for the bonus pin.
        /// </summary>
        internal static void SpawnBalloonPins(JsonArray buildings)
        {
            if (buildings == null)
            {
                return;
            }
            foreach (object building in buildings)
            {
                CircusCharacterModel model = FindCharacterModel(Convert.ToInt32(building));
                if (model == null)
                {
                    continue;
                }
                if (model.ModelTrainingState == CircusCharacterModel.TrainingState.InTraining && model.TrainingTimer <= 0)
                {
                    continue;
                }
                model.HasBalloons = true;
                CircusCharacterView view = FindCharacterView(model.Id);
                if (view == null)
                {
                    continue;
                }
                view.DestroyTrainingPin();
                view.DestroyNeedPin();
                view.DestroyCooldownPin();
                view.DestroyCanTrainPin();
                view.DestroyNeedForPremPin();
                view.ShowHappinessBonusPin();
            }
        }

        /// <summary>
        /// Sets the pin used when no care need applies; if a care pin is possible, the need-pin
        /// logic in HandleModels decides instead. Priority runs Ready, then in training, then
        /// cooldown, then can-train, so a model with cooldown 20 and enough training value shows
        /// the cooldown pin.
        /// </summary>
        protected static void SetPinsWithoutNeed(CircusCharacterView view, CircusCharacterModel model)
        {
            if (IsCarePinPossible(model))
            {
                return;
            }
            if (model.ModelTrainingState == CircusCharacterModel.TrainingState.Ready) // character is ready to level up
            {
                view.ShowEndTraining();
                return;
            }
            if (model.ModelTrainingState == CircusCharacterModel.TrainingState.InTraining) // character is in training
            {
                view.ShowStartTraining((int)model.TrainingTimer);
                return;
            }
            if (!model.HasBalloons && model.Cooldown > 0)
            {
                view.ShowStartCooldown((int)model.Cooldown, model);
                return;
            }
            if (!model.HasBalloons && model.Cooldown <= 0 && model.NextTrainRecipe != 0 && model.TrainingValue >= model.TrainingValueRequired && model.CanTrain && model.ModelTrainingState == CircusCharacterModel.TrainingState.NotTraining && !model.HasBalloons) // character can be leveled up
            {
                view.ShowCanTrainPin();
                return;
            }
        }

        /// <summary>
        /// Returns false for models in training or ready, with balloons, at happiness 100, or when
        /// the player is level 1. Otherwise it returns true if any unlocked feed action meets
        /// HungerTimer of 0 or less, or any unlocked groom action meets GroomTimer of 0 or less.
        /// </summary>
        internal static bool IsCarePinPossible(CircusCharacterModel model)
        {
            if (model.ModelTrainingState == CircusCharacterModel.TrainingState.InTraining || model.ModelTrainingState == CircusCharacterModel.TrainingState.Ready || model.HasBalloons || GameManager.Player.Level == 1 || model.Happiness == 100)
            {
                return false;
            }
            List<CharacterAction> actions = GetCharacterActions(model);
            List<CharacterAction> feedActions = actions.FindAll(a => a.CharAction == FeedAction);
            List<CharacterAction> groomActions = actions.FindAll(a => a.CharAction == GroomAction);
            foreach (CharacterAction feedAction in feedActions)
            {
                if (feedAction.PlayerLevel <= GameManager.Player.Level && model.HungerTimer <= 0)
                {
                    return true;
                }
            }
            foreach (CharacterAction groomAction in groomActions)
            {
                if (groomAction.PlayerLevel <= GameManager.Player.Level && model.GroomTimer <= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Nothing runs while visiting a friend or before Awake has created Models. Each tick
        /// subtracts the elapsed UpdateTimer from every timer still above -1, so a timer comes to
        /// rest between about -1 and -2 instead of falling without end.
        /// </summary>
        protected virtual void HandleModels()
        {
            if (GameManager.ActualVisitedFriendID != null || Models == null)
            {
                return;
            }
            foreach (CircusCharacterModel model in Models)
            {
                if (model == null)
                {
                    continue;
                }
                CircusCharacterView view = FindCharacterView(model.Id);
                if (model.GroomTimer > -1)
                {
                    model.GroomTimer -= UpdateTimer;
                }
                if (model.HungerTimer > -1)
                {
                    model.HungerTimer -= UpdateTimer;
                }
                // A running cooldown keeps its pin updated; when it ends, the pin is removed and
                // the skip-cooldown popup for this character closes.
                if (model.Cooldown > -1)
                {
                    model.Cooldown -= UpdateTimer;
                    if (model.Cooldown > 0 && view != null)
                    {
                        view.ShowStartCooldown((int)model.Cooldown, model);
                    }
                    if (model.Cooldown <= 0)
                    {
                        if (view != null)
                        {
                            view.DestroyCooldownPin();
                        }
                        if (GameManager.GetGUIElement<GUICharacterSkipCooldown>().IsActiveForCharacter(model))
                        {
                            GameManager.GetGUIElement<GUICharacterSkipCooldown>().Close();
                        }
                    }
                }

                // HOTFIX if cooldown pin isn't destroyed I need to update the GUI manually
                UpdateWindowCooldown();

                // A need pin whose action can no longer be done is removed before the care pin is
                // re-evaluated.
                if (model.NextAction != null && !CanDoAction(model.NextAction, model))
                {
                    SetCharacterNeedsActionUnavailable(model);
                }
                if (IsCarePinPossible(model))
                {
                    List<CharacterAction> actions = GetCharacterActions(model);
                    var feedActions = actions.FindAll(a => a.CharAction == FeedAction);
                    var groomActions = actions.FindAll(a => a.CharAction == GroomAction);

                    CharacterAction feedAction = feedActions.Find(a => a.Id == model.NextFeedRecipe);
                    CharacterAction groomAction = groomActions.Find(a => a.Id == model.NextGroomRecipe);

                    var characterActions = new List<CharacterAction>
                                               {
                                                   feedAction,
                                                   groomAction
                                               };
                    characterActions.Shuffle();

                    SetCharacterNeedPin(model, feedActions, groomActions);
                }
                // Only models in training go on to the expiry check, and only when their view
                // exists.
                if (model.ModelTrainingState == CircusCharacterModel.TrainingState.NotTraining)
                {
                    continue;
                }
                if (model.ModelTrainingState == CircusCharacterModel.TrainingState.Ready)
                {
                    continue;
                }
                if (view != null)
                {
                    // Training ends once real time passes the start time plus the training time,
                    // or the view flags expiry. The flag is reset, the finish-immediately popup
                    // closes, and the derived class is told through SetCharacterFinishTraining.
                    if (Time.realtimeSinceStartup > model.TrainingStarttime + model.TrainingTimer || view.TrainingTimerExpired)
                    {
                        view.TrainingTimerExpired = false;
                        if (GameManager.GetGUIElement<GUIFinishImmediately>().gameObject.activeSelf)
                        {
                            GameManager.GetGUIElement<GUIFinishImmediately>().Close();
                        }
                        model.ModelTrainingState = CircusCharacterModel.TrainingState.Ready;
                        SetCharacterFinishTraining(model);
                    }
                }
            }
        }

        /// <summary>
        /// Tries groom actions before feed actions, index 1 before index 0 within each, and uses
        /// the first that CanDoAction allows. If none can be done, a premium pin is offered: the
        /// feed action at index 1 while hunger has run out, otherwise the groom action at index 1
        /// while grooming has. Both lists need at least two entries, or the indexing throws.
        /// </summary>
        private void SetCharacterNeedPin(CircusCharacterModel model, List<CharacterAction> feedActions, List<CharacterAction> groomActions)
        {
            if (CanDoAction(groomActions[1], model))
            {
                SetCharacterNeedsAction(model, groomActions[1]);
            }
            else if (CanDoAction(groomActions[0], model))
            {
                SetCharacterNeedsAction(model, groomActions[0]);
            }
            else if (CanDoAction(feedActions[1], model))
            {
                SetCharacterNeedsAction(model, feedActions[1]);
            }
            else if (CanDoAction(feedActions[0], model))
            {
                SetCharacterNeedsAction(model, feedActions[0]);
            }
            else
            {
                if (model.HungerTimer <= 0 && model.GroomTimer <= 0)
                {
                    SetCharNeedActionForPrem(model, feedActions[1]);
                }
                else if (model.HungerTimer <= 0 && model.GroomTimer >= 0)
                {
                    SetCharNeedActionForPrem(model, feedActions[1]);
                }
                else if (model.HungerTimer >= 0 && model.GroomTimer <= 0)
                {
                    SetCharNeedActionForPrem(model, groomActions[1]);
                }
            }
        }

        /// <summary>
        /// Unsubscribes first, so the premium pin fires once, then runs DoAction with the premium
        /// action stored on the model.
        /// </summary>
        private void CharacterOnNeedForPremPin(CircusCharacterView view)
        {
            var av = view as AnimalView;
            if (av != null)
            {
                av.OnClickNeedForPremium -= CharacterOnNeedForPremPin;
            }
            else
            {
                var artistView = view as ArtistView;
                artistView.OnClickNeedForPremium -= CharacterOnNeedForPremPin;
            }
            DoAction(GetModel(view.ID).NextActionForPremium, view.ID);
        }

        #endregion

        /// <summary>
        /// Should move the camera to the character actor.
        /// Option to trigger the character action when camera moves to the actor.
        /// Option to start the training of the model when the camera moves to actor.
        /// </summary>
        /// <param name="triggerCharacterAction">needs to be true to trigger the other parameters</param>
        /// <param name="force">closes every open popup first, as the show slots do themselves before they call this</param>
        public void MoveCameraToActor(
            CircusCharacterModel model, 
            bool triggerCharacterAction = false, 
            bool forceTriggerTraining = false,
            bool activateCircusShowPopupAfterwards = false,
            bool activateCircusOverviewPopupAfterwards = false,
            bool force = false)
        {
            if (force)
            {
                GameManager.ForceCloseAllPopups();
            }
            // The coroutine runs on GameManager.instance, not on this component.
            GameManager.instance.StartCoroutine(MoveCameraToActorCoroutine(model.Building, triggerCharacterAction, forceTriggerTraining, activateCircusShowPopupAfterwards, activateCircusOverviewPopupAfterwards));
        }

        /// <summary>
        /// Should move the camera to the character actor.
        /// Option to trigger the character action when camera moves to the actor.
        /// Option to start the training of the model when the camera moves to actor.
        /// </summary>
        /// <param name="triggerAction">needs to be true to trigger the other parameters</param>
        public IEnumerator MoveCameraToActorCoroutine(
            Building building, 
            bool triggerAction, 
            bool forceTriggerTraining = false,
            bool activateCircusShowPopupAfterwards = false,
            bool activateCircusOverviewPopupAfterwards = false)
        {
            // Centres the camera on the building's ground position and waits a second before
            // storing the camera position; ResetCurrentAction can return to that position later.
            CameraController.CenterOnPoint(new Vector2(building.transform.position.x, building.transform.position.z));
            yield return new WaitForSeconds(1f);
            CameraController.StorePosition();
            GameManager.SelectedBuilding = building;
            if (triggerAction)
            {
                building.ClickAction(false);
                // These PlayerPrefs flags are read later by CameraMovementBackToCircus to decide
                // whether to fly back to the tent.
                PlayerPrefs.SetInt("activateCircusShowPopup", (activateCircusShowPopupAfterwards) ? 1 : 0);
                PlayerPrefs.SetInt("activateCircusOverviewPopup", (activateCircusOverviewPopupAfterwards) ? 1 : 0);
            }
            // This branch depends only on forceTriggerTraining: after a second wait, it presses
            // training on whichever character window is open.
            if (forceTriggerTraining)
            {
                yield return new WaitForSeconds(1f);

                if (GameManager.GetGUIElement<GUIAnimalWindow>().gameObject.activeSelf)
                {
                    GameManager.GetGUIElement<GUIAnimalWindow>().OnClickTraining();
                }
                else if (GameManager.GetGUIElement<GUIArtistsWindow>().gameObject.activeSelf)
                {
                    GameManager.GetGUIElement<GUIArtistsWindow>().OnClickTraining();
                }
            }
        }

        /// <summary>
        /// Checks if camera should be moved back to circus view after the character visit
        /// </summary>
        public static void CheckForCameraMovementBackToCircus(float delay = 0f)
        {
            // The coroutine runs on the artist manager instance.
            ArtistManager.Instance.StartCoroutine(CameraMovementBackToCircus(delay));
        }

        private static IEnumerator CameraMovementBackToCircus(float delay)
        {
            yield return new WaitForSeconds(delay);

            // The overview flag takes precedence over the show popup flag. The chosen popup opens
            // through a listener on the camera's tracking-end event, after the move to the tent
            // camera position.
            if (PlayerPrefs.GetInt("activateCircusOverviewPopup") == 1)
            {
                CameraController.OnTrackingEnd.AddListener(ActivateCircusOverview);
                CameraController.MoveToPoint(CircusShowManager.Instance.TentTotalCameraPosition, CircusShowManager.Instance.TentTotalCameraRotation, 1f);
            }
            else if (PlayerPrefs.GetInt("activateCircusShowPopup") == 1)
            {
                CameraController.OnTrackingEnd.AddListener(ActivateCircusShowPopup);
                CameraController.MoveToPoint(CircusShowManager.Instance.TentTotalCameraPosition, CircusShowManager.Instance.TentTotalCameraRotation, 1f);
            }

            ResetCameraMovementBackToCircus();
        }

        /// <summary>
        /// Deletes at most one key per call, the overview key first.
        /// </summary>
        public static void ResetCameraMovementBackToCircus()
        {
            if (PlayerPrefs.HasKey("activateCircusOverviewPopup"))
            {
                PlayerPrefs.DeleteKey("activateCircusOverviewPopup");
            }
            else if (PlayerPrefs.HasKey("activateCircusShowPopup"))
            {
                PlayerPrefs.DeleteKey("activateCircusShowPopup");
            }
        }

        protected static void ActivateCircusOverview()
        {
            GameManager.GetGUIElement<GUICircusOverview>().Initialize();
        }

        protected static void ActivateCircusShowPopup()
        {
            GameManager.OpenCircusShowMenu();
        }

        /// <summary>
        /// Only stores the flag; the buttons reflect it on the next UpdateActionButtons.
        /// </summary>
        public void BlockActions(bool block)
        {
            ActionsBlocked = block;
        }

        #region monobehaviour methods

        /// <summary>
        /// HandleModels must run before UpdateTimer is reset, because it subtracts the gathered
        /// time from every timer.
        /// </summary>
        protected virtual void Update()
        {
            if (UpdateTimer >= UpdateInterval)
            {
                HandleModels();
                UpdateTimer = 0f;
            }
            UpdateTimer += Time.deltaTime;
        }

        /// <summary>
        /// Creates the per-manager lists and wires the window's events to the virtual handlers
        /// here. Window must be assigned in the inspector, or these subscriptions throw.
        /// </summary>
        protected virtual void Awake()
        {
            Views = new List<CircusCharacterView>();
            Models = new List<CircusCharacterModel>();
            Window.TrainCharacter += WindowTrainCharacter;
            Window.ChangeName += WindowChangeName;
            Window.CloseDialog += WindowCloseDialog;
            Window.ArrowLeft += WindowOnArrowLeft;
            Window.ArrowRight += WindowOnArrowRight;
        }

        /// <summary>
        /// On pause the field holds the real time of pausing; on resume it becomes the pause
        /// length. Paused at 100 s and resumed at 160 s gives 60, so the next Update runs
        /// HandleModels at once and takes 60 seconds off every timer.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                UpdateTimer = Time.realtimeSinceStartup;
            }
            else
            {
                UpdateTimer = Time.realtimeSinceStartup - UpdateTimer;
            }
        }

        /// <summary>
        /// Stores the reset price in the pending transaction and opens the reset popup for the
        /// building's type.
        /// </summary>
        public static void OnOpenResetAction(int value)
        {
            _currentTransaction.Coins = value;
            Building building = BuildingManager.GetBuilding(_currentTransaction.BuildingID);
            GameManager.GetGUIElement<GUIResetCharacterAction>().Initialize(value, building.Data.Type);
        }

        /// <summary>
        /// Without enough coins, all windows close, the not-enough-currency popup opens and the
        /// camera returns to the stored position. Otherwise the reset is requested for the pending
        /// action and building.
        /// </summary>
        public static void ResetCurrentAction()
        {
            if (GameManager.Player.Coins < _currentTransaction.Coins)
            {
                GameManager.CloseOpenWindow();
                GameManager.GetGUIElement<GUIResetCharacterAction>().Close();
                GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
                CameraController.MoveToStoredPosition();
                return;
            }
            CircusCharacterNetworkRequests.ResetCharacterAction(_currentTransaction.Action.Id, _currentTransaction.BuildingID);
            GameManager.GetGUIElement<GUIResetCharacterAction>().Close();
        }

        /// <summary>
        /// Sends the model to the manager of its kind, which looks up its view and runs the normal
        /// money checks in TrainCharacter.
        /// </summary>
        public static void TrainModel(CircusCharacterModel model)
        {
            if (model is AnimalModel)
            {
                AnimalManager.Instance.TrainCharacter(AnimalManager.Instance.GetView(model.Id));
            }
            else
            {
                ArtistManager.Instance.TrainCharacter(ArtistManager.Instance.GetView(model.Id));
            }
        }

        /// <summary>
        /// Checks coins first, then sends the request and plays the level-up film right away. The
        /// film label shows Level + 1, because the model still holds its old level until the server
        /// reply updates it.
        /// </summary>
        public static void SuperTrain(CircusCharacterModel model, int priceForTraining)
        {
            if (priceForTraining > GameManager.Player.Coins)
            {
                GameManager.GetGUIElement<GUIAnimalWindow>().OnClickClose();
                GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
                return;
            }

            CircusCharacterNetworkRequests.SuperTrain(model);

            if (model is AnimalModel)
            {
                AnimalManager.Instance.SelectedView.PlayAnimation("Special");
                AnimalManager.Instance.LevelUpScreen.Show(AnimalManager.Instance.SelectedView.gameObject, AnimalManager.Instance.SelectedView.FilmCameraAnchor, AnimalManager.Instance._filmDistance, 60, AnimalManager.Instance._filmHeight);
                AnimalManager.Instance.LevelUpScreen.LblLevel.text = (model.Level + 1).ToString();
                GameManager.GetGUIElement<GUIAnimalWindow>().OnClickClose();
            }
            else
            {
                ArtistManager.Instance.SelectedView.PlayAnimation("Special");
                ArtistManager.Instance.LevelUpScreen.Show(ArtistManager.Instance.SelectedView.gameObject, ArtistManager.Instance.SelectedView.FilmCameraAnchor, ArtistManager.Instance._filmDistance, 60, ArtistManager.Instance._filmHeight);
                ArtistManager.Instance.LevelUpScreen.LblLevel.text = (model.Level + 1).ToString();
                GameManager.GetGUIElement<GUIArtistsWindow>().OnClickClose();
            }
        }

        /// <summary>
        /// With too few coins, all popups close and the not-enough-currency popup opens; otherwise
        /// the skip is requested from the server.
        /// </summary>
        public static void SkipCooldown(CircusCharacterModel model, int priceForSkip)
        {
            if (priceForSkip > GameManager.Player.Coins)
            {
                GameManager.ForceCloseAllPopups();
                GameManager.GetGUIElement<GUINotEnoughCurrency>().Open();
                return;
            }

            CircusCharacterNetworkRequests.SkipCooldown(model);
        }
        #endregion

        #region inner classes

        /// <summary>
        /// The pending action, its building and its coin price. As a struct in a static field, it
        /// is replaced whole by DoAction and TrainCharacter and changed in place only by
        /// OnOpenResetAction.
        /// </summary>
        protected struct Transaction
        {
            public int Coins;
            public CharacterAction Action;
            public int BuildingID;
        }
        #endregion


    }
}
