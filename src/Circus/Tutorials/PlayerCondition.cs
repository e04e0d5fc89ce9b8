/*
 * Tutorial check that compares the current player's level, visitor count or experience with Value,
 * with optional inversion.
 */
using System;
namespace Circus.Tutorials
{
    class PlayerCondition : TutorialCondition
    {
        public enum ConditionType
        {
            IsLevel,
            HasLevel,
            HasVisitors,
            UnderLevel,
            HasPoints
        }

        public ConditionType Condition;

        public int Value;

        public bool Inverted;

        internal override bool CheckCondition()
        {
            if (GameManager.Player == null)
            {
                // A missing player gives false, returned before Inverted can flip it.
                return false;
            }

            bool condition = false;

            switch (Condition)
            {
                case ConditionType.IsLevel:
                    condition = GameManager.Player.Level == Value;
                    break;
                case ConditionType.HasLevel:
                    condition = GameManager.Player.Level >= Value;
                    break;
                case ConditionType.HasVisitors:
                    condition = GameManager.Player.CircusVisitorCount >= Value;
                    break;
                // With Level 4 and Value 5, UnderLevel is true and HasLevel is false; setting
                // Inverted on HasLevel turns it true.
                case ConditionType.UnderLevel:
                    condition = GameManager.Player.Level < Value;
                    break;
                case ConditionType.HasPoints:
                    condition = GameManager.Player.Experience >= Value;
                    break;
                default:
                    // An enum value with no case throws.
                    throw new ArgumentOutOfRangeException();
            }

            return Inverted ? !condition : condition;
        }
    }
}
