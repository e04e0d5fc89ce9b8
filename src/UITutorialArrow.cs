/*
 * Keeps an arrow following a world target on screen. It places itself from the target's screen
 * point, then each frame shifts by how far that point moved since the last frame.
 */
using UnityEngine;

public class UITutorialArrow : MonoBehaviour
{
	public Transform Target;

	[HideInInspector]
	public Vector3 Offset;

	private Vector3? _oldScreenPos;

	private void Start()
	{
		this.transform.localPosition = CameraController.TheCamera.WorldToScreenPoint(this.Target.position + this.Offset);
	}

	private void Update()
	{
		if (this.Target == null)
		{
			return;
		}
		if (!this._oldScreenPos.HasValue)
		{
			this._oldScreenPos = CameraController.TheCamera.WorldToScreenPoint(this.Target.position + this.Offset);
			// The first Update recenters the position on the screen center, replacing the raw
			// screen point set in Start.
			this.transform.localPosition = (this._oldScreenPos - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f)).Value;
		}
		Vector3 vector = CameraController.TheCamera.WorldToScreenPoint(this.Target.position + this.Offset);
        Vector3? vector2 = this._oldScreenPos - vector;
		// Adds the target's screen movement since the last frame and forces Z to 0.
		this.transform.localPosition = new Vector3(this.transform.localPosition.x - vector2.Value.x, this.transform.localPosition.y - vector2.Value.y, 0f);
		this._oldScreenPos = vector;
	}
}
