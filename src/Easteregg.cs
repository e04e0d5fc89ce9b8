using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Easteregg : Building
{
    [SerializeField] private Type type;
    private bool isActive = false;

    /// <summary>
    /// Each click toggles the effect; clicking again while it runs stops it early.
    /// </summary>
    public override void ClickAction(bool overPin)
    {
        isActive = !isActive;

        if (isActive && type == Type.ConstructionWork)
        {
            StartCoroutine(ConstructionWorkCoroutine());
        }
    }

    private IEnumerator ConstructionWorkCoroutine()
    {
        float timer = 5f;
        float direction = -1f;

        while (isActive)
        {
            timer -= Time.deltaTime;
            // Ends after five seconds even if nobody clicks again.
            isActive &= timer >= 0f;

            // Yaw flips by 0.15 degrees each frame, so the camera shakes in place without
            // drifting.
            CameraController.TheCamera.transform.localEulerAngles += new Vector3(0f, 0.15f * direction, 0f);
            direction *= -1f;

            yield return null;
        }

        // After an odd number of frames the last flip has no partner; it is taken back, so the
        // camera ends where it started.
        if (direction > 0f)
        {
            CameraController.TheCamera.transform.localEulerAngles += new Vector3(0f, 0.15f, 0f);
        }
    }

    public enum Type
    {
        ConstructionWork
    }
}
