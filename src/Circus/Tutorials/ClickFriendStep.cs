/*
 * Input step that leaves exactly one entry of the relations list usable. Every entry and all its
 * buttons are disabled, then the entry at index Number gets back its visit button and becomes the
 * clickable target.
 */
using System;
using UnityEngine;

namespace Circus.Tutorials
{
  internal class ClickFriendStep : InputStep
  {
    [SerializeField]
    internal int Number;

    internal override void StartStep()
    {
      base.StartStep();
      this.SetFriendClickable();
    }

    private void SetFriendClickable()
    {
      // Out-of-range indices do nothing: with 3 entries, Number 3 or -1 returns here and leaves
      // the list untouched.
      if (GameManager.GetGUIElement<GUIRelations>().RelationsElements.Count <= this.Number || this.Number < 0)
        return;
      GUIRelationsElement relationsElement = GameManager.GetGUIElement<GUIRelations>().RelationsElements[this.Number];
      if (relationsElement == null)
        return;
      // Disabling every entry first, the chosen one included, means only the buttons re-enabled
      // below stay usable.
      GameManager.GetGUIElement<GUIRelations>().RelationsElements.ForEach((Action<GUIRelationsElement>) (i =>
      {
        i.enabled = false;
        i.ButtonSearchFriend.isEnabled = false;
        i.ButtonAddSlot.isEnabled = false;
        i.ButtonCancelIgnore.isEnabled = false;
        i.ButtonCancelRequest.isEnabled = false;
        i.ButtonShowPlayerInfo.isEnabled = false;
        i.ButtonVisitFriend.isEnabled = false;
      }));
      relationsElement.enabled = true;
      relationsElement.ButtonVisitFriend.isEnabled = true;
      this.SetClickableObject(relationsElement.gameObject);
    }
  }
}
