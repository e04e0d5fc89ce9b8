/*
 * Inspector-wired events that Tutorial invokes when it starts and ends.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Circus.Tutorials
{
  internal class StepEvent : MonoBehaviour
  {
    [SerializeField]
    internal UnityEvent OnStart;
    [SerializeField]
    internal UnityEvent OnEnd;
  }
}
