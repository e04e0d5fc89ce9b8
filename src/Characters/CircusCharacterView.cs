using System.Collections;
using UnityEngine;

namespace Characters
{
    /// <summary>
    /// Base of the animal and artist figures: the figure in the park, its pins above it (need,
    /// premium need, training, cooldown, can-train and happiness bonus) and its animations. ID is
    /// the unique building id of the stable or trailer, which is also the model's Id.
    /// </summary>
    public abstract class CircusCharacterView : MonoBehaviour
    {
        public delegate void ClickOnPin(CircusCharacterView view);

        /// <summary>
        /// Point the level-up film camera circles around; the figure itself when left empty.
        /// </summary>
        public Transform FilmCameraAnchor;

        [SerializeField]
        [Tooltip("Seconds the figure takes to turn towards the camera")]
        protected float TurnToCameraTime = 0.5f;

        /// <summary>
        /// Set when the training pin's countdown has run out; the manager reads and clears it.
        /// </summary>
        internal bool TrainingTimerExpired;

        protected UIObjectInfoDisplay NeedDisplay;
        protected UICharacterNeedDisplay NeedDisplayForPremium;
        protected UIObjectInfoDisplay TrainingDisplay;
        protected UIObjectInfoDisplay CooldownDisplay;
        protected UIObjectInfoDisplay CanTrainDisplay;
        protected UIObjectInfoDisplay HappinessBonusDisplay;

        private CircusCharacterModel _cooldownModel;
        private bool _pinsHidden;
        private bool _trainingFinishedShown;

        public int ID { get; set; }

        /// <summary>
        /// The pin shown above the figure, the care pin first, or null when none is shown.
        /// </summary>
        public UIObjectInfoDisplay ActualDisplay
        {
            get
            {
                foreach (UIObjectInfoDisplay display in AllPins())
                {
                    if (display != null)
                    {
                        return display;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Click on the figure or its building.
        /// </summary>
        public abstract void OnClick();

        /// <summary>
        /// Click on the pin of a finished training.
        /// </summary>
        public abstract void OnClickTrainedView();

        protected abstract void OnClickNeedPin();

        protected abstract void OnClickNeedForPremiumPin();

        #region pins

        /// <summary>
        /// Shows the care pin with the icon of the needed item; a pin already shown only changes
        /// its icon.
        /// </summary>
        public void ShowNeedPin(string iconName)
        {
            if (NeedDisplay == null)
            {
                NeedDisplay = ObjectInfoDisplayManager.CreateCharNeedDisplay(transform);
                NeedDisplay.ChangeButtonEvent(new EventDelegate(OnClickNeedPin));
                PreparePin(NeedDisplay);
            }
            NeedDisplay.ChangeSprite(iconName);
        }

        public void DestroyNeedPin()
        {
            DestroyPin(NeedDisplay);
            NeedDisplay = null;
        }

        /// <summary>
        /// Shows the pin that offers the care action for coins.
        /// </summary>
        public void ShowNeedForPremiumPin(string iconName)
        {
            if (NeedDisplayForPremium == null)
            {
                NeedDisplayForPremium = ObjectInfoDisplayManager.CreateCharacterNeedDisplayForPremium(transform);
                NeedDisplayForPremium.ChangeButtonEvent(new EventDelegate(OnClickNeedForPremiumPin));
                PreparePin(NeedDisplayForPremium);
            }
            NeedDisplayForPremium.SprIcon.spriteName = iconName;
            NeedDisplayForPremium.ShowIcon();
        }

        public void DestroyNeedForPremPin()
        {
            DestroyPin(NeedDisplayForPremium);
            NeedDisplayForPremium = null;
        }

        /// <summary>
        /// Shows the training countdown. A click on it opens the figure, which offers to finish
        /// the training for coins. A countdown already shown only gets its time set again.
        /// </summary>
        public void ShowStartTraining(int seconds)
        {
            TrainingTimerExpired = false;
            if (TrainingDisplay == null || _trainingFinishedShown)
            {
                DestroyTrainingPin();
                DestroyCooldownPin();
                DestroyCanTrainPin();

                TrainingDisplay = ObjectInfoDisplayManager.CreateCharacterTrainingDisplay(transform);
                var trainingDisplay = TrainingDisplay as UICharacterTrainingDisplay;
                if (trainingDisplay != null)
                {
                    trainingDisplay.EnableCooldown(false);
                }
                TrainingDisplay.ChangeButtonEvent(new EventDelegate(OnClick));
                PreparePin(TrainingDisplay);
            }
            TrainingDisplay.ChangeTimer(seconds, new EventDelegate(OnTrainingTimerEnded));
        }

        /// <summary>
        /// Replaces the training countdown by the pin of a finished training.
        /// </summary>
        public void ShowEndTraining()
        {
            if (TrainingDisplay != null && _trainingFinishedShown)
            {
                return;
            }
            DestroyTrainingPin();
            DestroyCooldownPin();
            DestroyCanTrainPin();

            TrainingDisplay = ObjectInfoDisplayManager.CreateProductionFinishedDisplay(transform);
            TrainingDisplay.ChangeSprite("icon_btn_training");
            TrainingDisplay.ChangeButtonEvent(new EventDelegate(OnClickTrainedView));
            PreparePin(TrainingDisplay);
            _trainingFinishedShown = true;
        }

        public void DestroyTrainingPin()
        {
            DestroyPin(TrainingDisplay);
            TrainingDisplay = null;
            _trainingFinishedShown = false;
        }

        /// <summary>
        /// Shows the show cooldown of the figure. It is called on every tick of the manager, so an
        /// existing pin only gets its countdown set again.
        /// </summary>
        public void ShowStartCooldown(int seconds, CircusCharacterModel model)
        {
            _cooldownModel = model;
            if (CooldownDisplay == null)
            {
                DestroyCanTrainPin();
                CooldownDisplay = ObjectInfoDisplayManager.CreateCharacterCooldownDisplay(transform);
                var cooldownDisplay = CooldownDisplay as UICharacterTrainingDisplay;
                if (cooldownDisplay != null)
                {
                    cooldownDisplay.EnableCooldown(true);
                }
                CooldownDisplay.ChangeButtonEvent(new EventDelegate(OnClickCooldownPin));
                PreparePin(CooldownDisplay);
            }
            CooldownDisplay.ChangeTimer(seconds);
        }

        public void DestroyCooldownPin()
        {
            DestroyPin(CooldownDisplay);
            CooldownDisplay = null;
        }

        /// <summary>
        /// Shows that the figure has been cared for enough to be trained; a click opens it.
        /// </summary>
        public void ShowCanTrainPin()
        {
            if (CanTrainDisplay != null)
            {
                return;
            }
            CanTrainDisplay = ObjectInfoDisplayManager.CreateCanTrainDisplay(transform);
            CanTrainDisplay.ChangeButtonEvent(new EventDelegate(OnClick));
            PreparePin(CanTrainDisplay);
        }

        public void DestroyCanTrainPin()
        {
            DestroyPin(CanTrainDisplay);
            CanTrainDisplay = null;
        }

        /// <summary>
        /// Shows the pin that starts the balloon bonus of a happy figure.
        /// </summary>
        public void ShowHappinessBonusPin()
        {
            if (HappinessBonusDisplay != null)
            {
                return;
            }
            HappinessBonusDisplay = ObjectInfoDisplayManager.CreateHappinessBonusDisplay(transform);
            HappinessBonusDisplay.ChangeButtonEvent(new EventDelegate(OnClickHappinessBonusPin));
            PreparePin(HappinessBonusDisplay);
        }

        public void DestroyHappinessBonusPin()
        {
            DestroyPin(HappinessBonusDisplay);
            HappinessBonusDisplay = null;
        }

        /// <summary>
        /// Hides every pin of this figure while its window is open, and shows them again after.
        /// Shown pins still stay hidden while the display manager hides all pins.
        /// </summary>
        public void ShowAllPins(bool show = true)
        {
            _pinsHidden = !show;
            foreach (UIObjectInfoDisplay display in AllPins())
            {
                if (display == null)
                {
                    continue;
                }
                display.TotallyDisabled = !show;
                display.gameObject.SetActive(show && ObjectInfoDisplayManager.instance.DisplaysActive && !ObjectInfoDisplayManager.AllHidden);
            }
        }

        /// <summary>
        /// A pin made while the figure is selected starts hidden like the others.
        /// </summary>
        private void PreparePin(UIObjectInfoDisplay display)
        {
            if (!_pinsHidden)
            {
                return;
            }
            display.TotallyDisabled = true;
            display.gameObject.SetActive(false);
        }

        private static void DestroyPin(UIObjectInfoDisplay display)
        {
            if (display != null)
            {
                ObjectInfoDisplayManager.DestroyDisplay(display);
            }
        }

        private UIObjectInfoDisplay[] AllPins()
        {
            return new[] { NeedDisplay, NeedDisplayForPremium, TrainingDisplay, CooldownDisplay, CanTrainDisplay, HappinessBonusDisplay };
        }

        private void OnTrainingTimerEnded()
        {
            TrainingTimerExpired = true;
        }

        private void OnClickCooldownPin()
        {
            if (_cooldownModel == null)
            {
                return;
            }
            GameManager.GetGUIElement<GUICharacterSkipCooldown>().Initialize(_cooldownModel, GUICharacterSkipCooldown.Mode.TriggeredWithinCharacterPopup);
        }

        private void OnClickHappinessBonusPin()
        {
            DestroyHappinessBonusPin();
            CircusCharacterManager.SetupHappinessBonus(this);
        }

        #endregion

        #region animations

        /// <summary>
        /// Cross-fades the figure's animator into the named state.
        /// </summary>
        public void PlayAnimation(string stateName, float transitionDuration = 0.01f)
        {
            Animator animator = GetComponent<Animator>() ?? GetComponentInChildren<Animator>();
            if (animator == null)
            {
                return;
            }
            animator.CrossFade(stateName, transitionDuration);
        }

        /// <summary>
        /// Turns the figure about its up axis until it faces the camera.
        /// </summary>
        public void TurnToCamera()
        {
            Vector3 direction = CameraController.CameraTransform.position - transform.position;
            direction.y = 0f;
            if (direction.sqrMagnitude <= 0f)
            {
                return;
            }
            StopCoroutine("TurnTo");
            StartCoroutine("TurnTo", Quaternion.LookRotation(direction));
        }

        protected IEnumerator TurnTo(Quaternion endRotation)
        {
            Quaternion startRotation = transform.rotation;
            float time = 0f;
            while (time < TurnToCameraTime)
            {
                time += Time.deltaTime;
                transform.rotation = Quaternion.Slerp(startRotation, endRotation, Mathf.Clamp01(time / TurnToCameraTime));
                yield return null;
            }
            transform.rotation = endRotation;
        }

        #endregion

        /// <summary>
        /// The pins follow the figure, so they go with it.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (ObjectInfoDisplayManager.instance == null)
            {
                return;
            }
            foreach (UIObjectInfoDisplay display in AllPins())
            {
                DestroyPin(display);
            }
        }
    }
}
