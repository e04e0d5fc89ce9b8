using System;
using UnityEngine;

/// <summary>
/// Pet cat driven by a state machine: each SetNewAction picks the next state from lastState,
/// retries until the target stays on owned, unblocked land, then sets Speed and Timer for that
/// state.
/// </summary>
public class AmbientAnimalCat : AmbientAnimalPet
{
	private enum CatAnimationState
	{
		Sleep,
		Stand,
		Sit,
		Clean,
		Lurk,
		Walk,
		Run,
		Dig
	}

	/// <summary>
	/// Starts as Stand so the first decision uses the Stand branch.
	/// </summary>
	private CatAnimationState lastState;

	protected override void Awake()
	{
		base.Awake();
		// Initialize the last state to Stand
		lastState = CatAnimationState.Stand;
	}

	protected override void SetNewAction()
	{
		Vector3 newPosition = TargetPosition;
		CatAnimationState animationState = CatAnimationState.Stand;

		// Check if the current position of the cat is blocked by a building
		bool isInBlockedArea = BuildingManager.IsBlockedForAnimals(new Vector3(newPosition.x, 0.15f, newPosition.z));

		// Caps retries at 150 so a cat boxed in by buildings or the area edge cannot hang the
		// frame; after the cap the last candidate is used even if it is invalid.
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

			// Select the animation state based on the last state
			switch (lastState)
			{
			case CatAnimationState.Stand:
				// Cat should sit if asleep and no building is in the way
				if (IsAsleep && !isInBlockedArea)
				{
					animationState = CatAnimationState.Sit;
				}
				else
				{
					// Determine the next state when standing
					int decision = UnityEngine.Random.Range(0, 7);
					// Stand weights out of 7: Lurk 1, Sit 2, Walk 4 (one per direction).
					if (decision == 0) animationState = CatAnimationState.Lurk;
					else if (decision == 1 || decision == 2) animationState = CatAnimationState.Sit;
					else if (decision == 3)
					{
						animationState = CatAnimationState.Walk;
						// Each step moves one rounded unit from TargetPosition, so the cat stays
						// on whole-number grid cells.
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (decision == 4)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right);
					}
					else if (decision == 5)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
					}
					else if (decision == 6)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward) * -1f;
					}
				}
				break;

			case CatAnimationState.Sleep:
				// Wake up if blocked, otherwise continue sleeping based on asleep state
				if (isInBlockedArea)
				{
					// Only lastState changes here, so the next retry re-runs as Stand;
					// animationState stays whatever was set before.
					lastState = CatAnimationState.Stand;
				}
				else
				{
					// A cat that has just woken digs once, which starts the coin coroutine below.
					animationState = IsAsleep ? CatAnimationState.Sleep : CatAnimationState.Dig;
				}
				break;

			case CatAnimationState.Sit:
				// Handle sitting state
				if (IsAsleep && !isInBlockedArea)
				{
					animationState = CatAnimationState.Sleep;
				}
				else if (isInBlockedArea)
				{
					lastState = CatAnimationState.Stand;
				}
				else
				{
					// Randomly decide next action: sit, clean, or stand
					int decision = UnityEngine.Random.Range(0, 3);
					if (decision == 0) animationState = CatAnimationState.Sit;
					else if (decision == 1) animationState = CatAnimationState.Clean;
					else if (decision == 2) animationState = CatAnimationState.Stand;
				}
				break;

			case CatAnimationState.Clean:
				// Return to sitting after cleaning, or stand up if blocked
				if (isInBlockedArea)
				{
					lastState = CatAnimationState.Stand;
				}
				else
				{
					animationState = CatAnimationState.Sit;
				}
				break;

			case CatAnimationState.Lurk:
				// Handle lurking state
				{
					// Lurk leads to Run 7 of 8 times, and half of all rolls run forward.
					int decision = UnityEngine.Random.Range(0, 8);
					if (decision >= 0 && decision <= 3)
					{
						animationState = CatAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (decision == 4)
					{
						animationState = CatAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.right);
					}
					else if (decision == 5)
					{
						animationState = CatAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
					}
					else if (decision == 6)
					{
						animationState = CatAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.forward) * -1f;
					}
					else if (decision == 7)
					{
						animationState = CatAnimationState.Stand;
					}
				}
				break;

			case CatAnimationState.Walk:
				// Random decisions for walking
				{
					int decision = UnityEngine.Random.Range(0, 7);
					if (decision == 0)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (decision == 1)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right);
					}
					else if (decision == 2)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
					}
					else if (decision == 3)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward) * -1f;
					}
					else if (decision == 4 || decision == 5)
					{
						animationState = CatAnimationState.Stand;
					}
					else if (decision == 6)
					{
						animationState = CatAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
				}
				break;

			case CatAnimationState.Run:
				// Random decisions for running
				{
					// Run weights out of 11: keep running forward 6, walk 4, stand 1; a running
					// cat never turns back.
					int decision = UnityEngine.Random.Range(0, 11);
					if (decision >= 0 && decision <= 5)
					{
						animationState = CatAnimationState.Run;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (decision == 6 || decision == 7)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.forward);
					}
					else if (decision == 8)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right);
					}
					else if (decision == 9)
					{
						animationState = CatAnimationState.Walk;
						newPosition = TargetPosition + RoundVector(transform.right) * -1f;
					}
					else if (decision == 10)
					{
						animationState = CatAnimationState.Stand;
					}
				}
				break;
			}

			// Validate the newly computed position, ensure it's in own area and not blocked
		}
		while (!ExtensionManager.IsInOwnArea(newPosition) || BuildingManager.IsBlockedForAnimals(new Vector3(newPosition.x, 0.15f, newPosition.z)));

		// Animator set by animation state
		Animator.SetInteger("State", (int)animationState);

		switch (animationState)
		{
		case CatAnimationState.Stand:
			// Set movement parameters for standing
			Speed = 0.001f; // minimal movement
			// Gives a stand time between 1.5 and 7.5 seconds.
			Timer = 1.5f + UnityEngine.Random.value * 6f;
			break;

		case CatAnimationState.Sleep:
			Speed = 0.001f;
			Timer = 4f + UnityEngine.Random.value * 4f;
			if (UnityEngine.Random.Range(0, 5) == 0)
			{
				Animator.SetTrigger("SleepSpecial");
			}
			break;
		case CatAnimationState.Dig:
			// Set movement parameters for digging
			Speed = 0.001f; // minimal movement
			// Timer of 15 s outlasts the 8 s coin delay, so the coin appears while the cat is
			// still digging.
			Timer = 15f; // Digging takes more time
			StartCoroutine(GiveCoin(8f));
			break;

		case CatAnimationState.Sit:
			// Set movement parameters for sitting
			Speed = 0.001f; // minimal movement
			Timer = 2f + UnityEngine.Random.value * 4f;
			break;

		case CatAnimationState.Clean:
			// Set movement parameters for cleaning
			Speed = 0.001f; // minimal movement
			Timer = 2f + UnityEngine.Random.value * 6f;

			// Will come back to sitting
			break;

		case CatAnimationState.Lurk:
			// Set movement parameters for lurking
			Speed = 0.001f; // minimal movement
			Timer = 1.75f; // Give the cat some time to lurk...
			break;

		case CatAnimationState.Walk:
			// Set movement parameters for walking
			Speed = 0.2f + UnityEngine.Random.value * 0.3f; // Slower movement
			// Timer equals the travel time, e.g. 1 unit at speed 0.4 gives 2.5 s.
			Timer = Vector3.Distance(transform.position, newPosition) / Speed;
			break;

		case CatAnimationState.Run:
			// Set movement parameters for running
			Speed = 1.05f; // Faster movement
			Timer = Vector3.Distance(transform.position, newPosition) / Speed;

			break;
		}

		// Update the last state, since the newly selected state is done
		lastState = animationState;
		// Round the new target position for precise movement
		TargetPosition = new Vector3(Mathf.Round(newPosition.x), 0f, Mathf.Round(newPosition.z));
	}
}
