/*
 * Animator state behaviour that moves the object along a curve bent toward Center, from where the
 * state began to a random waypoint other than the last one chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WalkAround : StateMachineBehaviour
{
	protected float DistanceGainRelative
	{
		get { return Time.deltaTime * DistanceGainAbs; }
	}

	public float MaxDistance = 0.7f;
	public float DistanceGainAbs = 0.35f;
	public float RotateSpeed = 10f;

	protected float Distance;
	protected float TurnAngle;

	public Transform Center;
	public List<Transform> Waypoints = new List<Transform>();
	
	protected Transform CurrentWaypoint;
	protected Vector3? StartPosition;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		Distance = 0;
		var waypoints = Waypoints.FindAll((w) => w != CurrentWaypoint);
		StartPosition = animator.transform.position;
		CurrentWaypoint = waypoints[UnityEngine.Random.Range(0, waypoints.Count)];
	}

	protected Vector3 GetCurrentPosition(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
			return Vector3.Lerp(Vector3.Lerp(p0, p1, t), Vector3.Lerp(p1, p2, t), t);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// t is Distance / MaxDistance, so with the defaults 0.7 and 0.35 per second the walk ends
		// after 2 seconds; past that Vector3.Lerp clamps t to 1 and the object stays on the
		// waypoint.
		animator.transform.position = GetCurrentPosition(StartPosition.Value, Center.position, CurrentWaypoint.position, Distance / MaxDistance);
		Distance += DistanceGainRelative;
	}
}
