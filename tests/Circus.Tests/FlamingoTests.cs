using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FlamingoTests
{
	[Fact]
	public void WalkGoesToTheOtherWaypointOverSeveralFramesAndEndsFacingTheCenter()
	{
		Engine.Reset();
		Transform a = new GameObject("A").transform;
		Transform b = new GameObject("B").transform;
		b.position = new Vector3(4f, 0f, 0f);
		Transform center = new GameObject("Center").transform;
		center.position = new Vector3(2f, 0f, 3f);

		GameObject bird = new GameObject("Flamingo");
		bird.SetActive(false);
		Animator animator = bird.AddComponent<Animator>();
		Flamingo flamingo = bird.AddComponent<Flamingo>();
		flamingo.Center = center;
		flamingo.Waypoints = new List<Transform> { a, b };
		bird.SetActive(true);
		Assert.Equal(a.position, bird.transform.position);

		flamingo.StartWalkingAround();
		Assert.Equal(1, animator.GetInteger("AnimationState"));
		Engine.Step();
		Assert.NotEqual(b.position, bird.transform.position);

		Assert.True(Engine.RunUntil(() => animator.GetInteger("AnimationState") == 2, 3000));
		Assert.True(Time.frameCount > 30);
		Assert.Equal(b.position, bird.transform.position);
		Vector3 toCenter = (center.position - b.position).normalized;
		Assert.True(Vector3.Angle(bird.transform.forward, toCenter) < 0.1f);
	}

	[Fact]
	public void WalkEndsWhereTheCurveMissesTheWaypointByARoundingStep()
	{
		Engine.Reset();
		Transform a = new GameObject("A").transform;
		Transform b = new GameObject("B").transform;
		b.position = new Vector3(4f, 0f, 0.1f);
		Transform center = new GameObject("Center").transform;
		center.position = new Vector3(2f, 0f, 3f);

		GameObject bird = new GameObject("Flamingo");
		bird.SetActive(false);
		Animator animator = bird.AddComponent<Animator>();
		Flamingo flamingo = bird.AddComponent<Flamingo>();
		flamingo.Center = center;
		flamingo.Waypoints = new List<Transform> { a, b };
		bird.SetActive(true);

		flamingo.StartWalkingAround();
		Assert.True(Engine.RunUntil(() => animator.GetInteger("AnimationState") == 2, 3000));
		Assert.True(Vector3.Distance(b.position, bird.transform.position) < 1e-5f);
	}
}
