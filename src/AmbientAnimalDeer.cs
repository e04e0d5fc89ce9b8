/*
 * Moves a deer one tile at a time, or holds it in place, outside the own area. Each call draws a
 * random step or pause and sets Speed and Timer for it. It retries until the target lies inside
 * ExtensionManager's area but not in its own area.
 */
using UnityEngine;

public class AmbientAnimalDeer : AmbientAnimal
{
	protected override void SetNewAction()
	{
		Vector3 newTargetPosition = TargetPosition;

		int attempts = 0;
		// The loop tries up to 150 draws. After the last one, the final candidate and its Speed
		// and Timer are kept even if that candidate failed the area test.
		do
		{
			if (attempts >= 150)
			{
				break;
			}
			attempts++;

			// Of 11 outcomes, 3 move forward, 1 moves back, 2 move left and 2 move right. The
			// other 3 stand still for 1 to 11 seconds.
			int randomDecision = Random.Range(0, 11);
			switch (randomDecision)
			{
			case 0:
			case 1:
			case 2:
				// Move forward
				newTargetPosition = TargetPosition + RoundVector(transform.forward);
				Speed = 0.2f + Random.value * 0.2f;
				Timer = Vector3.Distance(transform.position, newTargetPosition) / Speed;
				break;

			case 3:
				// Move backward
				newTargetPosition = TargetPosition + RoundVector(transform.forward) * -1f;
				Speed = 0.2f + Random.value * 0.1f;
				Timer = Vector3.Distance(transform.position, newTargetPosition) / Speed;
				break;

			case 4:
			case 5:
				// Move left
				newTargetPosition = TargetPosition + RoundVector(transform.right) * -1f;
				Speed = 0.2f + Random.value * 0.2f;
				Timer = Vector3.Distance(transform.position, newTargetPosition) / Speed;
				break;

			case 6:
			case 7:
				// Move right
				newTargetPosition = TargetPosition + RoundVector(transform.right);
				Speed = 0.2f + Random.value * 0.2f;
				Timer = Vector3.Distance(transform.position, newTargetPosition) / Speed;
				break;

			case 8:
			case 9:
			case 10:
				// Stand still
				newTargetPosition = TargetPosition;
				Speed = 0.001f;
				Timer = 1f + Random.value * 10f;
				break;
			}
		}
		while (!ExtensionManager.IsInArea(newTargetPosition) || ExtensionManager.IsInOwnArea(newTargetPosition));

		TargetPosition = new Vector3(Mathf.Round(newTargetPosition.x), 0f, Mathf.Round(newTargetPosition.z));
	}
}
