/*
 * Condition that passes when at least one task of the configured TaskType exists. HasQuestType is
 * its only supported mode; any other value throws.
 */
using System;
using UnityEngine;
#pragma warning disable 168
#pragma warning disable 219

namespace Circus.Tutorials
{
  internal class QuestCondition : TutorialCondition
  {
    [SerializeField]
    internal QuestCondition.ConditionType Condition;
    [SerializeField]
    internal TaskManager.TaskType TaskType;

    internal override bool CheckCondition()
    {
      QuestCondition.ConditionType condition = this.Condition;
      if (condition != QuestCondition.ConditionType.HasQuestType)
        throw new ArgumentOutOfRangeException();
      // Exists stops at the first match and returns false on an empty task list.
      return TaskManager.Tasks.Exists((Predicate<TaskManager.Task>) (t => t.Type == this.TaskType));
    }

    internal enum ConditionType
    {
      HasQuestType,
    }
  }
}
