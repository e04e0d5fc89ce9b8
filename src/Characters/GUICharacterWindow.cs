using System;
using System.Collections;
using UnityEngine;

namespace Characters
{
    /// <summary>
    /// Window of one performer (Window_Animal or Window_Artist in UIRoot). The managers fill its
    /// widgets and listen to its events; the window itself only turns button clicks into those
    /// events and animates the happiness bar and the cooldown.
    /// </summary>
    public class GUICharacterWindow : GUIBase
    {
        /// <summary>
        /// Ids of the performer types (the AnimalId of a stable and the ArtistId of a trailer),
        /// which also name the prefabs Animals/Animal&lt;id&gt; and Artists/Artist&lt;id&gt;.
        /// </summary>
        public static class ID
        {
            public const int ElephantCage = 1;
            public const int BearCage = 2;
            public const int CamelCage = 3;
            public const int LamaCage = 4;
            public const int LionCage = 5;
            public const int MonkeyCage = 6;
            public const int TigerCage = 7;
            public const int ZebraCage = 8;
            public const int PonyCage = 9;
            public const int HorseCage = 10;
            public const int WhiteTigerCage = 11;
            public const int GiraffeCage = 12;

            public const int AcrobatBooth = 1;
            public const int ClownBooth = 2;
            public const int FireEaterBooth = 3;
            public const int ArtistBooth = 4;
            public const int JugglerBooth = 5;
            public const int KnifeThrowerBooth = 6;
            public const int TamerBooth = 7;
            public const int WizardBooth = 8;
            public const int BladeArtistBooth = 9;
        }

        #region events

        /// <summary>
        /// The training button was clicked while the performer is ready to train.
        /// </summary>
        public event Action TrainCharacter;

        /// <summary>
        /// The player has entered a new name.
        /// </summary>
        public event Action<string> ChangeName;

        public event Action CloseDialog;
        public event Action ArrowLeft;
        public event Action ArrowRight;

        #endregion

        #region widgets

        public UILabel LblName;
        public UILabel LblLevel;
        public UILabel LblTypeName;
        public UILabel LblHappiness;
        public UILabel LblCoinCosts;
        public UILabel LblMaxLvReached;
        public UILabel LblNextAbility;
        public UILabel LblBonus;
        public UILabel LblPrepare;
        public UILabel LblCooldown;

        public UIInput InputName;

        public UIProgressBar BarHappiness;
        public UIProgressBar BarTrainingProgress;
        public UISprite BarTrainingForeground;
        public UISprite BarTrainingBackground;

        public UISprite SprLevelUpIcon;
        public UISprite SprMoneyValid;
        public UISprite SprMoneyInvalid;

        public UIButton BtnStartTraining;
        public UIButton BtnStartTrainingSmall;
        public UIButton BtnStartPremiumTraining;
        public UIButton BtnArrowLeft;
        public UIButton BtnArrowRight;

        [Tooltip("Shown with the remaining time while the performer rests after a show")]
        public GameObject CooldownContainer;

        public ParticleSystem ParticleEffektTrainingBtn;

        public Color ColValid = Color.white;
        public Color ColInvalid = Color.red;

        [SerializeField]
        [Tooltip("Seconds the happiness bar takes to fill up after a care action")]
        private float happinessFillTime = 1f;

        #endregion

        /// <summary>
        /// The performer shown, set by the manager whenever it fills the window.
        /// </summary>
        public CircusCharacterModel Model { get; set; }

        /// <summary>
        /// Shows the remaining show cooldown of the performer, or hides the cooldown while there
        /// is none.
        /// </summary>
        public void SetCoolDown()
        {
            bool coolingDown = Model != null && Model.Cooldown > 0f;
            if (CooldownContainer != null)
            {
                CooldownContainer.SetActive(coolingDown);
            }
            if (coolingDown && LblCooldown != null)
            {
                LblCooldown.text = TimeAddon.ConvertSecondsToTimeString(Mathf.CeilToInt(Model.Cooldown), TimeAddon.TimeFormatOptions.Automatic);
            }
        }

        /// <summary>
        /// Fills the happiness bar from the old value by the gain, both as fractions of 1. For
        /// example 0.4 and 0.25 run the bar from 40% to 65%.
        /// </summary>
        public void SetHappiness(float happinessBefore, float happinessGain)
        {
            StopCoroutine("FillHappiness");
            StartCoroutine(FillHappiness(happinessBefore, Mathf.Clamp01(happinessBefore + happinessGain)));
        }

        private IEnumerator FillHappiness(float from, float to)
        {
            float time = 0f;
            while (time < happinessFillTime)
            {
                time += Time.deltaTime;
                ShowHappiness(Mathf.Lerp(from, to, Mathf.Clamp01(time / happinessFillTime)));
                yield return null;
            }
            ShowHappiness(to);
        }

        private void ShowHappiness(float value)
        {
            BarHappiness.value = value;
            LblHappiness.text = Mathf.RoundToInt(value * 100f) + "%";
        }

        #region button handlers

        /// <summary>
        /// A performer resting after a show is offered the cooldown skip instead, and one that has
        /// not been cared for enough yet gets the super training offer.
        /// </summary>
        public void OnClickTraining()
        {
            if (Model == null)
            {
                return;
            }
            if (Model.Cooldown > 0f)
            {
                GameManager.GetGUIElement<GUICharacterSkipCooldown>().Initialize(Model, GUICharacterSkipCooldown.Mode.TriggeredWithinCharacterPopup);
                return;
            }
            if (!Model.CanTrain)
            {
                OnClickPremiumTraining();
                return;
            }
            if (TrainCharacter != null)
            {
                TrainCharacter();
            }
        }

        /// <summary>
        /// Offers to train at once for coins, without the care actions still needed.
        /// </summary>
        public void OnClickPremiumTraining()
        {
            if (Model == null)
            {
                return;
            }
            GameManager.GetGUIElement<GUITrainCharacterMessage>().Initialize(Model);
        }

        /// <summary>
        /// Sends the name typed into InputName; an empty name puts the old one back.
        /// </summary>
        public void OnSubmitName()
        {
            string newName = InputName.value == null ? string.Empty : InputName.value.Trim();
            if (newName.Length == 0 || Model == null || newName == Model.Name)
            {
                InputName.value = Model == null ? string.Empty : Model.Name;
                return;
            }
            LblName.text = newName;
            if (ChangeName != null)
            {
                ChangeName(newName);
            }
        }

        public void OnClickArrowLeft()
        {
            if (ArrowLeft != null)
            {
                ArrowLeft();
            }
        }

        public void OnClickArrowRight()
        {
            if (ArrowRight != null)
            {
                ArrowRight();
            }
        }

        /// <summary>
        /// The manager closes the window, so it can also put the camera back and free the figure.
        /// </summary>
        public void OnClickClose()
        {
            if (CloseDialog != null)
            {
                CloseDialog();
            }
        }

        #endregion
    }
}
