/*
 * Input step whose CheckCondition waits until enough production entries exist for item Id, or
 * until the stored amount of that item reaches Count.
 */
using System;

namespace Circus.Tutorials
{
  internal class CollectStep : InputStep
  {
    public CollectStep.ConditionType Condition;
    public int Id;
    public int Count;

    internal override bool CheckCondition()
    {
      switch (this.Condition)
      {
        case CollectStep.ConditionType.Production:
          // Counts entries, not amounts: with Count 2, two productions of item Id pass whatever
          // their sizes; Count 0 passes even with none.
          return ProductionManager.Productions.FindAll((Predicate<ProductionManager.Production>) (obj => obj.ItemID == this.Id)).Count >= this.Count;
        case CollectStep.ConditionType.Items:
          ProductionManager.Item item = ProductionManager.Items.Find((Predicate<ProductionManager.Item>) (i => i.ID == this.Id));
          // An item that is not in the list fails the check.
          if (item == null)
            return false;
          return item.Amount >= this.Count;
        default:
          return false;
      }
    }

    public enum ConditionType
    {
      Production,
      Items,
    }
  }
}
