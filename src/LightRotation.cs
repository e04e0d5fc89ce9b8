/*
 * Starts this object at a random yaw, then turns it about the Y axis at 10 degrees per second
 * while keeping its X and Z Euler angles.
 */
using UnityEngine;

public class LightRotation : MonoBehaviour
{
	private void Awake()
	{
		base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, Random.value * 360f, base.transform.eulerAngles.z);
	}

	private void Update()
	{
		base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y + 10f * Time.deltaTime, base.transform.eulerAngles.z);
	}
}
