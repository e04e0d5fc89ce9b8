/*
 * Input step whose end records the friend tutorial progress value 1 under a player-specific
 * PlayerPrefs key. SetFriendClickable prepares the first relations entry by enabling its visit and
 * player-info buttons and highlighting the info button.
 */
using System;
using UnityEngine;

namespace Circus.Tutorials
{
  internal class CloseRelationMenuStep : InputStep
  {
    internal override void EndStep()
    {
      base.EndStep();
      // The value is only written here, not saved to disk; Tutorial.EndFriendTutorial is where a
      // Save call follows.
      PlayerPrefs.SetInt("FriendTutorial_" + (object) GameManager.Player.ID, 1);
    }

    internal override void StartStep()
    {
      base.StartStep();
    }

    private void SetFriendClickable()
    {
      // Detaches itself from RelationsManager.OnInitialized, so one registration leads to one run.
      RelationsManager.OnInitialized.RemoveListener(new UnityEngine.Events.UnityAction(this.SetFriendClickable));
      // Index 0 is read without a bounds check, so an empty relations list throws here.
      GUIRelationsElement relationsElement = GameManager.GetGUIElement<GUIRelations>().RelationsElements[0];
      GameManager.GetGUIElement<GUIRelations>().RelationsElements.ForEach((System.Action<GUIRelationsElement>) (i =>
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
      relationsElement.ButtonShowPlayerInfo.isEnabled = true;
      // The highlight goes on the player-info button, not on the whole entry.
      this.AttachAnimation(relationsElement.ButtonShowPlayerInfo.gameObject);
      this.AttachParticleFX(relationsElement.ButtonShowPlayerInfo.gameObject);
    }
  }
}
