/*
 * Moves a flamingo between waypoints in a coroutine and drives its Animator through the integer
 * AnimationState parameter. Animation event handlers choose at random between setting a state and
 * starting a walk. StartWalkingAround stops any running walk first, so only one WalkAtoB runs at a
 * time. A walk turns toward a random other waypoint, follows a curve bent toward Center, then
 * turns to face Center and sets state 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flamingo : MonoBehaviour
{
	/// <summary>
	/// Amount added to the curve parameter this frame; with the default 0.35 per second a walk
	/// takes about 2.9 seconds.
	/// </summary>
	protected float DistanceGainRelative
	{
		get { return Time.deltaTime * DistanceGainAbs; }
	}

	public ParticleSystem WaterRipples;
	public Transform Center;
	public List<Transform> Waypoints = new List<Transform>();
	public float DistanceGainAbs = 0.35f;
	public float RotateSpeed = 10f;

	protected Transform CurrentWaypoint;
	protected Vector3? StartPosition;

	private IEnumerator _walkAroundCoroutine;

	public Animator Anim;

	public void Awake()
	{
		if (Anim == null)
		{
			Anim = this.GetComponent<Animator>();
		}

		if (Anim == null)
		{
			Debug.LogError("Animator is null!");
			Application.Quit();
		}

		// Waypoints needs at least one entry here, and WalkAtoB needs at least two so another
		// waypoint is left to choose.
		transform.position = Waypoints[0].position;
		CurrentWaypoint = Waypoints[0];
	}

	public void StartWalkingAround()
	{
		StopWalking();
		_walkAroundCoroutine = WalkAtoB();
		StartCoroutine(_walkAroundCoroutine);
	}

	/// <summary>
	/// Quadratic Bezier built from nested lerps: p1 bends the path but is not reached, and at t =
	/// 0.5 the point is 0.25 p0 + 0.5 p1 + 0.25 p2.
	/// </summary>
	protected Vector3 GetCurrentPosition(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		return Vector3.Lerp(Vector3.Lerp(p0, p1, t), Vector3.Lerp(p1, p2, t), t);
	}

	public void FinishedEating()
	{
		// About 70 percent of calls set AnimationState 0, the rest start a walk.
		if (UnityEngine.Random.Range(0f, 1f) > 0.3f)
		{
			Anim.SetInteger("AnimationState", 0);
		}
		else
		{
			StartWalkingAround();
		}
	}

	public void FinishedIdleing()
	{
		// Above 0.6 (about 40 percent) sets state 0, 0.3 to 0.6 starts a walk, and below 0.3 sets
		// state 2.
		var random = UnityEngine.Random.Range(0f, 1f);
		if (random > 0.6f)
		{
			Anim.SetInteger("AnimationState", 0);
		}
		else if (random > 0.3f)
		{
			StartWalkingAround();
		}
		else
		{
			Anim.SetInteger("AnimationState", 2);
		}
	}

	protected IEnumerator WalkAtoB()
	{
		var waypoints = Waypoints.FindAll((w) => w != CurrentWaypoint);
		StartPosition = transform.position;
		CurrentWaypoint = waypoints[UnityEngine.Random.Range(0, waypoints.Count)];
		Anim.SetInteger("AnimationState", 1);
		Quaternion endRotation = Quaternion.LookRotation((CurrentWaypoint.position - transform.position).normalized);
		Quaternion startRotation = transform.rotation;

		float time = 0;
		float angle = Quaternion.Angle(transform.rotation, endRotation);
		// Dividing by the angle makes the turn run at about RotateSpeed degrees per second: with
		// 10 and a 90 degree turn, time gains 1/9 per second and reaches 1 after 9 seconds.
		float rotationSpeed = RotateSpeed / angle;

		Anim.speed = 1f;
		while (true)
		{
			transform.rotation = Quaternion.Lerp(startRotation, endRotation, Mathf.Clamp01(time));
			time += Time.deltaTime * rotationSpeed;
			yield return new WaitForEndOfFrame();
			angle = Quaternion.Angle(transform.rotation, endRotation);
			if (angle < 0.08f)
			{
				break;
			}
		}

		time = 0f;
		// Loops until it reaches the waypoint or finishes the step at t = 1. The clamp keeps t at 1
		// once time passes 1, so the last step lands on the end of the curve at CurrentWaypoint.
		while ((transform.position - CurrentWaypoint.position).sqrMagnitude > float.Epsilon)
		{
			float clamped = Mathf.Clamp01(time);
			var newPosition = GetCurrentPosition(StartPosition.Value, Center.position, CurrentWaypoint.position, clamped);
			// Animation speed eases from 1 at the start of the curve to 0.5 on arrival.
			Anim.speed = Mathf.Lerp(0.5f, 1f, 1 - clamped);
			var dir = (newPosition - transform.position);
			if (dir != Vector3.zero)
			{
				var newRotation = Quaternion.LookRotation(dir);
				// Only the yaw is kept, so the bird stays upright when the curve climbs or drops.
				var flatteneedRotation = Quaternion.Euler(0f, newRotation.eulerAngles.y, 0f);
				transform.rotation = Quaternion.Lerp(transform.rotation, flatteneedRotation, Mathf.Clamp01(time));
			}
			transform.position = newPosition;
			time += DistanceGainRelative;
			yield return new WaitForEndOfFrame();
			if (clamped >= 1f)
			{
				break;
			}
		}

		Anim.SetInteger("AnimationState", 1);
		endRotation = Quaternion.LookRotation((Center.position - transform.position).normalized);
		startRotation = transform.rotation;

		time = 0;
		angle = Quaternion.Angle(transform.rotation, endRotation);
		rotationSpeed = RotateSpeed / angle;

		Anim.speed = 1f;
		while (true)
		{
			transform.rotation = Quaternion.Lerp(startRotation, endRotation, Mathf.Clamp01(time));
			time += Time.deltaTime * rotationSpeed;
			yield return new WaitForEndOfFrame();
			angle = Quaternion.Angle(transform.rotation, endRotation);
			if (angle < 0.08f)
			{
				break;
			}
		}
		Anim.speed = 1f;
		Anim.SetInteger("AnimationState", 2);
	}

	public void StopWalking()
	{
		if (_walkAroundCoroutine != null)
		{
			StopCoroutine(_walkAroundCoroutine);
		}
	}
}
