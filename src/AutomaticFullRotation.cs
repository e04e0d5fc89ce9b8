/*
 * Spins this transform every frame by rotationPerSecond degrees per axis, scaled by frame time so
 * the speed does not depend on frame rate.
 */
using UnityEngine;

public class AutomaticFullRotation : MonoBehaviour
{
	[SerializeField]
	private Vector3 rotationPerSecond;

	private Transform trans;

	private void Awake()
	{
		trans = transform;
	}

	private void Update()
	{
		trans.Rotate(rotationPerSecond.x * Time.deltaTime, rotationPerSecond.y * Time.deltaTime, rotationPerSecond.z * Time.deltaTime);
	}
}
