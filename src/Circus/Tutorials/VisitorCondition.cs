/*
 * Condition on the active visitor list: enough visitors, all of them active, or the one at index
 * Value active. An index out of range, or any other error while reading it, is caught and counts
 * as inactive.
 */
using System;
using UnityEngine;
#pragma warning disable 168
#pragma warning disable 219

namespace Circus.Tutorials
{
  internal class VisitorCondition : TutorialCondition
  {
    [SerializeField]
    internal VisitorCondition.ConditionType Condition;
    [SerializeField]
    internal int Value;

    internal override bool CheckCondition()
    {
      bool isActive;
      switch (this.Condition)
      {
        case VisitorCondition.ConditionType.HasVisitors:
          // Value 0 always passes, even with no visitors.
          return VisitorManager.activeCharacter.Count >= this.Value;
        case VisitorCondition.ConditionType.VisitorsActive:
          // Passes when no visitor is inactive, so an empty list passes.
          return !VisitorManager.activeCharacter.Exists((Predicate<BuildingCharacter>) (c => !c.gameObject.activeSelf));
        case VisitorCondition.ConditionType.VisitorActive:
          try
          {
            // Value 5 with only three visitors throws ArgumentOutOfRangeException, which the catch
            // below turns into false.
            isActive = VisitorManager.activeCharacter[this.Value].gameObject.activeSelf;
            break;
          }
          catch
          {
            isActive = false;
            break;
          }
        default:
          throw new ArgumentOutOfRangeException();
      }
      return isActive;
    }

    internal enum ConditionType
    {
      HasVisitors,
      VisitorsActive,
      VisitorActive,
    }
  }
}
