/*
 * Runs a pet dog as a random state machine over grid tiles. SetNewAction takes the state chosen
 * last time, draws the next state and target tile, and retries until the tile is inside the own
 * area and not blocked for animals. It then sets Speed, Timer and the Animator flags. The sleep
 * flag from AmbientAnimalPet sends it from Stand into Sleep, and from Sleep into Dig once it is
 * cleared. Dig starts the delayed coin effect.
 */
using UnityEngine;

public class AmbientAnimalDog : AmbientAnimalPet
{
	/// <summary>
	/// These values are only compared in the switches here. The Animator gets bools and triggers,
	/// not these numbers.
	/// </summary>
	private enum DogAnimationState
	{
		Stand,
		Sit,
		Sleep,
		Walk,
		Run,
		Dig
	}

	/// <summary>
	/// Holds the state chosen by the previous call, which picks the transition branch at the start
	/// of the next one.
	/// </summary>
	private DogAnimationState lastState;

	protected override void Awake()
	{
		base.Awake();
		// Initialize to a default state
		lastState = DogAnimationState.Stand;
	}

	protected override void SetNewAction()
	{
		Vector3 newPosition = TargetPosition;
		DogAnimationState animationState = DogAnimationState.Stand;

		// Check if current position is blocked by a building
		bool isInBlockedArea = BuildingManager.IsBlockedForAnimals(new Vector3(newPosition.x, 0.15f, newPosition.z));

		// Caps retries at 150. Once the cap is reached, the loop exits with its last candidate,
		// which may be outside the own area or blocked.
		int counter = 0;
		do
		{
			if (counter >= 150)
			{
				break;
			}
			counter++;

			// Retrieve the current target position for validation
			newPosition = TargetPosition;

			switch (lastState)
			{
			// Standing while asleep and unblocked goes straight to Sleep. Otherwise, of 7 draws, 4
			// walk one tile in some direction, 1 sits and 2 keep standing.
			case DogAnimationState.Stand:
				// If the dog is asleep and not in a blocked area, they should sleep.
				// Otherwise, pick a random next state.
				if (IsAsleep && !isInBlockedArea)
				{
					animationState = DogAnimationState.Sleep;
				}
				else
				{
					int randomState = Random.Range(0, 7);
					switch (randomState)
					{
					case 0:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward);
						break;
					case 1:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right);
						break;
					case 2:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
						break;
					case 3:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward) * -1f;
						break;
					case 4:
						animationState = DogAnimationState.Sit;
						break;
					case 5:
					case 6:
						animationState = DogAnimationState.Stand;
						break;
					}
				}
				break;

			case DogAnimationState.Dig:
				// On a blocked tile, Dig, Sit and Sleep only reset lastState to Stand, so the
				// unchanged blocked target fails the check. The next attempt then runs the Stand
				// branch, which retries until a walk leaves the blocked tile.
				if (isInBlockedArea)
				{
					lastState = DogAnimationState.Stand;
				}
				else
				{
					// Pick between "Stand" or "Sit"
					int randomState = Random.Range(0, 2);
					animationState = (randomState == 0) ? DogAnimationState.Stand : DogAnimationState.Sit;
				}
				break;

			case DogAnimationState.Sit:
				if (isInBlockedArea)
				{
					lastState = DogAnimationState.Stand;
				}
				else
				{
					// Pick between "Stand" or "Sit"
					int randomState = Random.Range(0, 2);
					animationState = (randomState == 0) ? DogAnimationState.Stand : DogAnimationState.Sit;
				}
				break;

			case DogAnimationState.Sleep:
				if (isInBlockedArea)
				{
					lastState = DogAnimationState.Stand;
				}
				else
				{
					// Keep sleeping while asleep, otherwise start digging
					animationState = IsAsleep ? DogAnimationState.Sleep : DogAnimationState.Dig;
				}
				break;

			// From Walk, 1 of 7 draws breaks into a forward run, 4 walk in the four directions and
			// 2 stop.
			case DogAnimationState.Walk:
				{
					// Random next state or movement direction while walking
					int randomState = Random.Range(0, 7);
					switch (randomState)
					{
					case 0:
						animationState = DogAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.forward);
						break;
					case 1:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward);
						break;
					case 2:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right);
						break;
					case 3:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
						break;
					case 4:
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward) * -1f;
						break;
					case 5:
					case 6:
						animationState = DogAnimationState.Stand;
						break;
					}
				}
				break;

			case DogAnimationState.Run:
				{
					// Random next state or movement direction while running
					int randomState = Random.Range(0, 11);
					// From Run, of 11 draws, 6 keep running forward, 2 walk forward, 1 walks
					// right, 1 walks left and 1 stops. Running never leads into a backward move.
					if (randomState >= 0 && randomState <= 5)
					{
						animationState = DogAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (randomState == 6 || randomState == 7)
					{
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (randomState == 8)
					{
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right);
					}
					else if (randomState == 9)
					{
						animationState = DogAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
					}
					else if (randomState == 10)
					{
						animationState = DogAnimationState.Stand;
					}
				}
				break;
			}
		}
		while (!ExtensionManager.IsInOwnArea(newPosition) || BuildingManager.IsBlockedForAnimals(new Vector3(newPosition.x, 0.15f, newPosition.z)));

		// Each branch writes all three Animator bools, so at most the one matching the state is
		// true. States with Speed 0.001 hold in place for Timer seconds.
		switch (animationState)
		{
		case DogAnimationState.Stand:
			Speed = 0.001f; // Minimal movement
			Timer = 3.5f + Random.value * 3f; // Stand for a random time
			Animator.SetBool("Sit", false);
			Animator.SetBool("Sleep", false);
			Animator.SetBool("Dig", false);
			// One in four stands also plays the special idle trigger.
			if (Random.Range(0, 4) == 0)
			{
				Animator.SetTrigger("IdleSpecial");
			}
			break;

		case DogAnimationState.Sit:
			Speed = 0.001f; // Minimal movement
			Timer = 6f + Random.value * 6f; // Sit for a random time
			Animator.SetBool("Sit", true);
			Animator.SetBool("Sleep", false);
			Animator.SetBool("Dig", false);
			break;

		case DogAnimationState.Dig:
			Speed = 0.001f; // Minimal movement
			Timer = 10f; // Dig for a fixed time
			// Digging lasts a fixed 10 seconds, and the coroutine from AmbientAnimalPet spawns the
			// coin particles 2 seconds in.
			StartCoroutine(GiveCoin(2f)); // Coroutine to handle digging action
			Animator.SetBool("Dig", true);
			Animator.SetBool("Sit", false);
			Animator.SetBool("Sleep", false);
			break;

		case DogAnimationState.Sleep:
			Speed = 0.001f; // Minimal movement
			Timer = 5f;
			Animator.SetBool("Sit", false);
			Animator.SetBool("Sleep", true);
			Animator.SetBool("Dig", false);
			// One in three sleeps also fires the special sleep trigger.
			if (Random.Range(0, 3) == 0)
			{
				Animator.SetTrigger("SleepSpecial");
			}
			break;

		case DogAnimationState.Walk:
			// Timer is the distance from the current position divided by speed. For example, one
			// tile at 0.5 takes 2 seconds and at 0.33 about 3 seconds; a run at 1.1 takes about
			// 0.91 seconds.
			Speed = (Random.Range(0, 2) == 0) ? 0.33f : 0.5f;
			// Calculate time to reach the target
			Timer = Vector3.Distance(transform.position, newPosition) / Speed;
			Animator.SetBool("Sit", false);
			Animator.SetBool("Sleep", false);
			Animator.SetBool("Dig", false);
			break;

		case DogAnimationState.Run:
			Speed = 1.1f; // Running speed
			// Calculate time to reach the target
			Timer = Vector3.Distance(transform.position, newPosition) / Speed;
			Animator.SetBool("Sit", false);
			Animator.SetBool("Sleep", false);
			Animator.SetBool("Dig", false);
			break;
		}

		// Rounding x and z to whole numbers, with y set to 0, keeps the stored target on the tile
		// grid for the next call.
		lastState = animationState;
		TargetPosition = new Vector3(Mathf.Round(newPosition.x), 0f, Mathf.Round(newPosition.z));
	}
}
