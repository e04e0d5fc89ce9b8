/*
 * Checks that Destroyer removes its object after a one-second lifespan, with paused frames not
 * counting: 60 paused frames leave it, 15 more fall short and 31 pass.
 */
using UnityEngine;
using Xunit;

public class DestroyerTests
{
	[Fact]
	public void ObjectIsDestroyedOnceItsLifespanRunsOutAndNotWhilePaused()
	{
		Engine.Reset();
		GameObject go = new GameObject("Effect");
		Destroyer destroyer = go.AddComponent<Destroyer>();
		destroyer.Initialize(1f);

		destroyer.Paused = true;
		Engine.Run(60);
		Assert.True(go != null);

		destroyer.Paused = false;
		Engine.Run(15);
		Assert.True(go != null);
		Engine.Run(16);
		Assert.True(go == null);
	}
}
