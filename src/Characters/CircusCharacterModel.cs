/*
 * Holds the shared state of a circus character: identity, care timers, training progress, rewards
 * and its building, plus a static table of character actions grouped under int keys. StartTraining
 * stamps the real time since startup, and CanTrain compares TrainingValue against
 * TrainingValueRequired. CopyTo moves every instance field by reflection onto another model with
 * the same Id, and CompareTo orders models by the required level of the shop entry matching each
 * StructureType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Characters
{
    public abstract class CircusCharacterModel : IComparable<CircusCharacterModel>
    {
        protected CircusCharacterModel(string charName)
        {
            Name = charName;
        }

        internal TrainingState ModelTrainingState { get; set; }

        /// <summary>
        /// Id has no storage of its own; it reads UniqueBuildingId, so setting UniqueBuildingId
        /// changes Id.
        /// </summary>
        internal int Id { get { return UniqueBuildingId; } }
        internal int Type { get; set; }
        internal int UniqueBuildingId { get; set; }
        internal int TrainingCosts { get; set; }
        internal float Happiness { get; set; }
        internal float GroomTimer { get; set; }
        internal float HungerTimer { get; set; }
        internal string Name { get; set; }
        public float TrainingTimer { get; protected internal set; }
        internal int NextGroomRecipe { get; set; }
        internal int NextFeedRecipe { get; set; }
        internal int NextTrainRecipe { get; set; }
        internal int Level { get; set; }
        internal bool IsFriend { get; set; }
        internal int StructureType { get; set; }
        internal float TrainingStarttime { get; set; }
        internal float TrainingValueRequired { get; set; }
        internal float TrainingValue { get; set; }
        internal float TrainingMultiplier { get; set; }

        internal CharacterAction NextAction { get; set; }

        //Link to Building Model
        internal Building Building { get; set; }
        internal int ActionsNeededForTraining { get; set; }
        internal bool HasBalloons { get; set; }
        internal float Cooldown { get; set; }
        internal float RewardsMoney { get; set; }
        internal float RewardExperience { get; set; }

        internal enum TrainingState
        {
            InTraining,
            Ready,
            NotTraining
        }

        internal float CooldownOrTrainingTimer
        {
            get
            {
                // Yields the larger of the two, e.g. Cooldown 5 and TrainingTimer 12 give 12; on a
                // tie both are equal, so Cooldown is returned.
                return Cooldown >= TrainingTimer ? Cooldown : TrainingTimer;
            }
        }

        internal bool CanTrain
        {
            // Equality counts as ready, so a required value of 0 makes a fresh model trainable at
            // once.
            get { return TrainingValue >= TrainingValueRequired; }
        }


        internal CharacterAction NextActionForPremium { get; set; }

        #region Actions

        /// <summary>
        /// Static, so one table is shared by all models.
        /// </summary>
        internal static Dictionary<int, List<CharacterAction>> AllActions = new Dictionary<int, List<CharacterAction>>();

        #endregion

        internal void StartTraining()
        {
            // Real time keeps running when Time.timeScale is changed or set to zero.
            TrainingStarttime = Time.realtimeSinceStartup;
        }

        internal virtual void CopyTo(CircusCharacterModel copy)
        {
            // Copying is only allowed between models whose UniqueBuildingId matches.
            if (Id != copy.Id)
                throw new Exception("Cannot clone object: Wrong Id!");

            // Every field, those behind the properties among them, is copied into copy.
            foreach (FieldInfo field in typeof(CircusCharacterModel).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                field.SetValue(copy, field.GetValue(this));
        }

        public static CharacterAction GetCharacterAction(int actionId)
        {
            // Scans the lists in dictionary enumeration order and returns the first action with
            // that Id, or null when none matches.
            return AllActions.Select(action => action.Value.Find(a => a.Id == actionId)).FirstOrDefault(result => result != null);
        }

        public int CompareTo(CircusCharacterModel other)
        {
            // Returning 1 puts a null other before this model.
            if (other == null)
                return 1;

            ShopManager.ShopEntry shopEntry = ShopManager.ShopEntries.Find(se => se.BuildingID == StructureType);
            ShopManager.ShopEntry shopEntryOther = ShopManager.ShopEntries.Find(se => se.BuildingID == other.StructureType);

            // A missing entry on either side returns 1 whichever way round the call is made, so
            // both models report being greater.
            if (shopEntry == null || shopEntryOther == null)
                return 1;

            // A lower required level sorts first; levels 3 and 7 give a negative result.
            return shopEntry.RequiredLevel.CompareTo(shopEntryOther.RequiredLevel);
        }
    }
}
