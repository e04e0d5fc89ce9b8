/*
 * Input step that narrows the active visitors down to the first one so the player can click it.
 * The others are stopped, hidden and stripped of their pins. Visitor 0 is placed at the second
 * circus entry waypoint and left wandering. The step ends by restoring the camera, removing the
 * extra visitors and requesting customers from the network.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Circus.Tutorials
{
  internal class ClickVisitorStep : InputStep
  {
    public void SetVisitorClickable()
    {
      // With no active visitors there is nothing to single out.
      if (VisitorManager.activeCharacter.Count < 1)
        return;
      // Starts at 1 because visitor 0 is the one kept for the player.
      for (int index = 1; index < VisitorManager.activeCharacter.Count; ++index)
      {
        if (VisitorManager.activeCharacter[index].GetComponent<NavMeshAgent>().isOnNavMesh)
          VisitorManager.activeCharacter[index].GetComponent<NavMeshAgent>().Stop();
        VisitorManager.activeCharacter[index].gameObject.SetActive(false);
        VisitorManager.activeCharacter[index].EnablePins = false;
        VisitorManager.activeCharacter[index].IsEnabled = false;
        VisitorManager.activeCharacter[index].HidePin();
      }
      VisitorManager.activeCharacter[0].IsEnabled = true;
      NavMeshAgent agent = VisitorManager.activeCharacter[0].GetComponent<NavMeshAgent>();
      // A NavMeshAgent on the mesh controls its own position, so it must be moved with Warp; off
      // the mesh the transform is set directly.
      if (agent.isOnNavMesh)
      {
        agent.ResetPath();
        agent.Stop();
        agent.Warp(VisitorManager.instance.EnteringCircusWaypoints[1].transform.position);
      }
      else
        VisitorManager.activeCharacter[0].transform.position = VisitorManager.instance.EnteringCircusWaypoints[1].transform.position;
      VisitorManager.activeCharacter[0].WanderAround();
      if (VisitorManager.activeCharacter[0].infoDisplay != null)
      {
        // The info display is the click target; camera tracking is scheduled only in this branch.
        this.SetClickableObject(VisitorManager.activeCharacter[0].infoDisplay.gameObject);
        this.Invoke("StartTracking", this.TrackingDelay);
      }
      else
      {
        // Any earlier wait is stopped first so only one WaitForPin coroutine runs for visitor 0.
        if (this._actCoroutine != null)
          this.StopCoroutine(this._actCoroutine);
        this._actCoroutine = this.WaitForPin(VisitorManager.activeCharacter[0]);
        this.StartCoroutine(this._actCoroutine);
      }
    }

    protected override void StartTracking()
    {
      if (!this.TargetTracking || !(VisitorManager.activeCharacter[0] != null))
        return;
      CameraController.StopMovement();
      // The current view is stored before following visitor 0.
      CameraController.StorePosition();
      CameraController.FollowTarget(VisitorManager.activeCharacter[0].transform, 4f, 4f, 5f, true);
    }

    internal override void EndStep()
    {
      base.EndStep();
      if (CameraController.IsFollowing)
      {
        CameraController.StopFollowing();
        CameraController.MoveToPoint(new Vector3(-4f, CameraController.MaxHeight, -3.5f), Quaternion.Euler(0.0f, 45f, 0.0f), 2.5f, true);
      }
      // Counts down to index 1, so visitor 0 stays, and indices stay valid if Remove takes a
      // visitor out of activeCharacter.
      for (int index = VisitorManager.activeCharacter.Count - 1; index >= 1; --index)
        VisitorManager.activeCharacter[index].Remove();
      NetworkRequests.GetCircusCustomers();
    }
  }
}
