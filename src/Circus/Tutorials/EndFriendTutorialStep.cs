/*
 * Step that reports its target as clicked as soon as it starts.
 */
using UnityEngine;

namespace Circus.Tutorials
{
  internal class EndFriendTutorialStep : ConditionStep
  {
    internal override void StartStep()
    {
      base.StartStep();
      TutorialManager.ClickedOnStepTarget();
    }
  }
}
