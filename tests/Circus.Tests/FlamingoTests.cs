/*
 * Drives a Flamingo component through the engine's frame loop and checks its walk between two
 * waypoints. Bird builds a fresh scene with the bird at waypoint A. Each test then starts the
 * walk, runs frames until the animator's AnimationState reaches 2, and checks where the bird
 * ended.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlamingoTests
{
	[Fact]
	public void WalkGoesToTheOtherWaypointOverSeveralFramesAndEndsFacingTheCenter()
	{
		Flamingo flamingo = Bird(new Vector3(4f, 0f, 0f));
		Transform a = flamingo.Waypoints[0];
		Transform b = flamingo.Waypoints[1];
		Transform center = flamingo.Center;
		GameObject bird = flamingo.gameObject;
		Animator animator = bird.GetComponent<Animator>();
		Assert.Equal(a.position, bird.transform.position);

		// StartWalkingAround sets AnimationState to 1 at once. One Step later the bird has moved
		// but is not yet at B, so the walk is not a single jump.
		flamingo.StartWalkingAround();
		Assert.Equal(1, animator.GetInteger("AnimationState"));
		Engine.Step();
		Assert.NotEqual(b.position, bird.transform.position);

		Assert.True(Engine.RunUntil(() => animator.GetInteger("AnimationState") == 2, 3000));
		// More than 30 frames must pass before arrival, within the 3000-frame cap given to
		// RunUntil.
		Assert.True(Time.frameCount > 30);
		Assert.Equal(b.position, bird.transform.position);
		Vector3 toCenter = (center.position - b.position).normalized;
		Assert.True(Vector3.Angle(bird.transform.forward, toCenter) < 0.1f);
	}

	[Fact]
	public void WalkEndsWhereTheCurveMissesTheWaypointByARoundingStep()
	{
		// With B at z 0.1 the end point may differ from B by float rounding, so arrival is checked
		// within 1e-5 instead of by exact equality.
		Flamingo flamingo = Bird(new Vector3(4f, 0f, 0.1f));
		Animator animator = flamingo.GetComponent<Animator>();

		flamingo.StartWalkingAround();
		Assert.True(Engine.RunUntil(() => animator.GetInteger("AnimationState") == 2, 3000));
		Assert.True(Vector3.Distance(flamingo.Waypoints[1].position, flamingo.transform.position) < 1e-5f);
	}

	/// <summary>A flamingo standing at the origin, with a second waypoint and a center to face.</summary>
	private static Flamingo Bird(Vector3 waypoint)
	{
		Engine.Reset();
		Transform a = new GameObject("A").transform;
		Transform b = new GameObject("B").transform;
		b.position = waypoint;
		Transform center = new GameObject("Center").transform;
		center.position = new Vector3(2f, 0f, 3f);

		GameObject bird = new GameObject("Flamingo");
		// The object stays inactive while its components, Center and Waypoints are set, and is
		// activated only after that.
		bird.SetActive(false);
		bird.AddComponent<Animator>();
		Flamingo flamingo = bird.AddComponent<Flamingo>();
		flamingo.Center = center;
		flamingo.Waypoints = new List<Transform> { a, b };
		bird.SetActive(true);
		return flamingo;
	}
}
