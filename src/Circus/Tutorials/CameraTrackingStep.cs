/*
 * Step that pans the camera to a scene object after a delay and then counts as clicked once the
 * camera's tracking ends.
 */
using System;
using UnityEngine;
#pragma warning disable 168

namespace Circus.Tutorials
{
  internal class CameraTrackingStep : TutorialStep
  {
    public GameObject CameraTarget;
    public float TrackingDelay;

    internal override void StartStep()
    {
      base.StartStep();
      if (this.CameraTarget == null)
      {
        Debug.LogError("No camera target!!!!!");
        Application.Quit();
      }
      // Schedules StartTracking by its method name after TrackingDelay seconds, so renaming that
      // method breaks this call.
      this.Invoke("StartTracking", this.TrackingDelay);
    }

    protected virtual void StartTracking()
    {
      // The target is checked again because it may have been destroyed during the delay.
      if (!(this.CameraTarget != null))
        return;
      CameraController.StopMovement();
      CameraController.CenterOnPoint(this.CameraTarget.transform.position.xz(), 1.4f, 5f, new Quaternion?());
      // Tracking completion is what advances the tutorial, through
      // TutorialManager.ClickedOnStepTarget.
      CameraController.OnTrackingEnd.AddListener(new UnityEngine.Events.UnityAction(TutorialManager.ClickedOnStepTarget));
    }

    internal override void EndStep()
    {
      base.EndStep();
    }
  }
}
