/*
 * Base condition component whose default check fails, so each subclass supplies the real test.
 */
using UnityEngine;

namespace Circus.Tutorials
{
  internal class TutorialCondition : MonoBehaviour
  {
    internal virtual bool CheckCondition()
    {
      return false;
    }
  }
}
