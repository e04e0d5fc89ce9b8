/*
 * Tutorial made of ordered steps, with start conditions and a list of objects whose buttons are
 * disabled while it runs. StartTutorial fires the optional start event and adds a
 * UIChangeTutorialButtonDisable component to each listed object that has a UIButton. EndTutorial
 * fires the end event and deletes those components. CheckStartConditions tells whether the
 * tutorial may begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Circus.Tutorials
{
  [Serializable]
  internal class Tutorial : MonoBehaviour
  {
    [SerializeField]
    internal List<TutorialStep> Steps;
    [SerializeField]
    public List<TutorialCondition> StartConditions;
    [SerializeField]
    internal List<GameObject> DisabledObjects;
    [SerializeField]
    internal StepEvent Events;

    internal void StartTutorial()
    {
      if (this.Events != null)
        this.Events.OnStart.Invoke();
      using (List<GameObject>.Enumerator enumerator = this.DisabledObjects.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          GameObject current = enumerator.Current;
          // Objects without a UIButton get no disabling component, and EndTutorial then finds
          // nothing to delete on them.
          if (current.GetComponent<UIButton>() != null)
            current.gameObject.AddComponent<UIChangeTutorialButtonDisable>();
        }
      }
    }

    internal void EndTutorial()
    {
      if (this.Events != null)
        this.Events.OnEnd.Invoke();
      using (List<GameObject>.Enumerator enumerator = this.DisabledObjects.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          GameObject current = enumerator.Current;
          UIChangeTutorialButtonDisable component = current.gameObject.GetComponent<UIChangeTutorialButtonDisable>();
          if (component != null)
            component.Delete();
        }
      }
    }

    internal bool CheckStartConditions()
    {
      // Every condition is evaluated with &, no short-circuit; an empty list lets the tutorial
      // start.
      return this.StartConditions.Aggregate<TutorialCondition, bool>(true, (Func<bool, TutorialCondition, bool>) ((current, tutorialCondition) => current & tutorialCondition.CheckCondition()));
    }

    public void EndFriendTutorial()
    {
      // Writes progress value 4 to the same per-player key that CloseRelationMenuStep sets to 1,
      // and saves at once.
      PlayerPrefs.SetInt("FriendTutorial_" + (object) GameManager.Player.ID, 4);
      PlayerPrefs.Save();
    }
  }
}
