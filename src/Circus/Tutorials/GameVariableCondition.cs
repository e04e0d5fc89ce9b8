/*
 * Step that compares the player's level or circus visitor count against Value.
 */
namespace Circus.Tutorials
{
  internal class GameVariableCondition : ConditionStep
  {
    public GameVariableCondition.ConditionType Condition;
    public int Value;

    /// <summary>
    /// This override replaces the base aggregate, so any Conditions set on this component are never
    /// checked.
    /// </summary>
    internal override bool CheckCondition()
    {
      switch (this.Condition)
      {
        case GameVariableCondition.ConditionType.HasLevel:
          return GameManager.Player.Level >= this.Value;
        case GameVariableCondition.ConditionType.HasVisitors:
          return GameManager.Player.CircusVisitorCount >= this.Value;
        default:
          return false;
      }
    }

    public enum ConditionType
    {
      HasLevel,
      HasVisitors,
    }
  }
}
