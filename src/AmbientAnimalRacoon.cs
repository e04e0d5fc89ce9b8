/*
 * Moves a racoon tile by tile outside the own area. Each call picks Idle, Walk or Run based on the
 * previous state and draws a target tile. It retries until the tile is inside ExtensionManager's
 * area but not in the own area, then sets Speed and Timer for the chosen state.
 */
using UnityEngine;

public class AmbientAnimalRacoon : AmbientAnimal
{
	private enum RacoonState
	{
		Idle,
		Walk,
		Run
	}

	/// <summary>
	/// Holds the state from the previous call, which selects the transition table used next.
	/// </summary>
	private RacoonState lastState { get; set; }

	protected override void Awake()
	{
		base.Awake();
		lastState = RacoonState.Idle;
	}

	protected override void SetNewAction()
	{
		Vector3 newTargetPosition = TargetPosition;
		RacoonState state = RacoonState.Idle;

		int attempts = 0;
		do
		{
			// After 150 attempts, the loop ends with the last candidate even if that candidate
			// fails the area test.
			if (attempts >= 150)
			{
				break;
			}
			attempts++;

			// From Idle the racoon always walks. Of 7 draws, 2 go forward, 2 right, 2 left and 1
			// back.
			if (lastState == RacoonState.Idle)
			{
				state = RacoonState.Walk;
				int direction = Random.Range(0, 7);
				if (direction >= 0 && direction <= 1)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.forward);
				}
				else if (direction >= 2 && direction <= 3)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.right);
				}
				else if (direction >= 4 && direction <= 5)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.right) * -1f;
				}
				else if (direction >= 6 && direction <= 6)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.forward) * -1f;
				}
			}
			else if (lastState == RacoonState.Walk)
			{
				// From Walk, of 9 draws, 2 run forward, 2 walk right, 2 walk left and 3 idle in
				// place. No draw walks forward.
				int decision = Random.Range(0, 9);
				if (decision >= 0 && decision <= 1)
				{
					// Run forward
					newTargetPosition = TargetPosition + RoundVector(transform.forward);
					state = RacoonState.Run;
				}
				else if (decision >= 2 && decision <= 3)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.right);
					state = RacoonState.Walk;
				}
				else if (decision >= 4 && decision <= 5)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.right) * -1f;
					state = RacoonState.Walk;
				}
				else if (decision >= 6 && decision <= 8)
				{
					newTargetPosition = TargetPosition;
					state = RacoonState.Idle;
				}
			}
			else if (lastState == RacoonState.Run)
			{
				// From Run, of 12 draws, 5 keep running forward, 2 walk forward, 2 walk right, 2
				// walk left and 1 idles.
				int decision = Random.Range(0, 12);
				if (decision >= 0 && decision <= 4)
				{
					// Run forward
					newTargetPosition = TargetPosition + RoundVector(transform.forward);
					state = RacoonState.Run;
				}
				else if (decision >= 5 && decision <= 6)
				{
					// Walk forward
					newTargetPosition = TargetPosition + RoundVector(transform.forward);
					state = RacoonState.Walk;
				}
				else if (decision >= 7 && decision <= 8)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.right);
					state = RacoonState.Walk;
				}
				else if (decision >= 9 && decision <= 10)
				{
					newTargetPosition = TargetPosition + RoundVector(transform.right) * -1f;
					state = RacoonState.Walk;
				}
				else if (decision >= 11 && decision <= 11)
				{
					newTargetPosition = TargetPosition;
					state = RacoonState.Idle;
				}
			}
		}
		while (!ExtensionManager.IsInArea(newTargetPosition) || ExtensionManager.IsInOwnArea(newTargetPosition));

		switch (state)
		{
		case RacoonState.Idle:
			Speed = 0.001f; // Nearly stopping
			// Idling lasts 0.8 to 2.6 seconds.
			Timer = 0.8f + Random.value * 1.8f; // Wait time
			break;

		case RacoonState.Walk:
			Speed = 0.35f + Random.value * 0.15f; // Moderate walking speed
			// Timer is the distance from the current position divided by speed. For example, one
			// tile at 0.4 takes 2.5 seconds.
			Timer = Vector3.Distance(transform.position, newTargetPosition) / Speed;
			break;

		case RacoonState.Run:
			Speed = 0.75f + Random.value * 0.1f; // Faster running speed
			Timer = Vector3.Distance(transform.position, newTargetPosition) / Speed;
			break;
		}

		lastState = state;
		// Rounding x and z to whole numbers, with y set to 0, keeps the stored target on whole
		// tiles.
		TargetPosition = new Vector3(Mathf.Round(newTargetPosition.x), 0f, Mathf.Round(newTargetPosition.z));
	}
}
