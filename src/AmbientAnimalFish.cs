/*
 * Swims a fish to random points at depth -0.7 inside a fixed rectangle. Near the end of each swim
 * it moves the target's height up to 0 and then down to -1.
 */
using UnityEngine;

public class AmbientAnimalFish : AmbientAnimal
{
	private bool inAnimation;

	protected override void SetNewAction()
	{
		Speed = 0.6f + Random.value * 0.2f;

		Vector3 newTargetPosition;
		do
		{
			// The nested loops resample until x lies in -10 to 35 and z in -17 to -5. Each
			// candidate is drawn within 5 units of the fish on both axes.
			do
			{
				do
				{
					do
					{
						// Generate new target position
						float newX = transform.position.x - 5f + (10f * Random.value);
						float newY = -0.7f;
						float newZ = transform.position.z - 5f + (10f * Random.value);
						newTargetPosition = new Vector3(newX, newY, newZ);
						TargetPosition = newTargetPosition;
					} while (newTargetPosition.x < -10f);
				} while (newTargetPosition.x > 35f);
			} while (newTargetPosition.z < -17f);
		} while (newTargetPosition.z > -5f);
		Timer = Vector3.Distance(transform.position, TargetPosition) / Speed;
	}

	protected override void FixedUpdate()
	{
		// The flag is only set if Timer is seen between 3 and 3.2, so a swim planned under 3
		// seconds skips the rise and drop.
		if (Timer < 3.2f && Timer > 3f && !inAnimation)
		{
			inAnimation = true;
		}
		else if (Timer > 2f && Timer < 3f && inAnimation)
		{
			TargetPosition = new Vector3(TargetPosition.x, 0f, TargetPosition.z);
		}
		else if (Timer <= 2f && Timer > 1f && inAnimation)
		{
			TargetPosition = new Vector3(TargetPosition.x, -1f, TargetPosition.z);
		}
		else if (Timer <= 1f && inAnimation)
		{
			inAnimation = false;
		}
		base.FixedUpdate();
	}
}
