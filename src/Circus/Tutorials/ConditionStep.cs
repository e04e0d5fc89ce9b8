/*
 * Base step that passes only when every attached condition passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Circus.Tutorials
{
  internal class ConditionStep : TutorialStep
  {
    [SerializeField]
    internal TutorialCondition[] Conditions;

    internal virtual bool CheckCondition()
    {
      // The & operator evaluates every condition, even after one fails; an empty array yields
      // true.
      return ((IEnumerable<TutorialCondition>) this.Conditions).Aggregate<TutorialCondition, bool>(true, (Func<bool, TutorialCondition, bool>) ((current, tutorialCondition) => current & tutorialCondition.CheckCondition()));
    }
  }
}
