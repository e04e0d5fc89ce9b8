using System;

namespace Characters
{
    /// <summary>
    /// One care recipe of a performer, as the character config lists it: feeding, grooming or
    /// training (CharAction 1, 2 or 3), what it costs and what it gives. The config groups the
    /// actions by StructureId, the building type of the performer.
    /// </summary>
    [Serializable]
    public class CharacterAction
    {
        /// <summary>
        /// Recipe id that the server requests name as recipeID.
        /// </summary>
        public int Id;

        /// <summary>
        /// Kind of action: 1 feed, 2 groom, 3 train.
        /// </summary>
        public int CharAction;

        /// <summary>
        /// Building type of the performers this action belongs to.
        /// </summary>
        public int StructureId;

        /// <summary>
        /// Happiness the action adds.
        /// </summary>
        public int Happiness;

        /// <summary>
        /// Seconds until the action can be done again.
        /// </summary>
        public float Time;

        /// <summary>
        /// Orders actions of the same kind on the action arc.
        /// </summary>
        public int Popularity;

        /// <summary>
        /// Experience points the action gives.
        /// </summary>
        public int Points;

        /// <summary>
        /// Money the action costs.
        /// </summary>
        public int Money;

        /// <summary>
        /// Player level needed to use the action.
        /// </summary>
        public int PlayerLevel;

        /// <summary>
        /// Item used up by the action, or null for actions that only cost money.
        /// </summary>
        public ProductionManager.Item Item;
    }
}
