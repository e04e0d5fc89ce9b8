/*
 * Sets an animator parameter from a random string in RandomValues, parsed to the chosen type,
 * either on state entry, every CheckTime seconds, or once when the state is 95 percent through.
 * For OnLeave the prior integer value is restored when the state exits.
 */
using System;
using UnityEngine;
using Random = System.Random;

public class SetParameterRandomly : StateMachineBehaviour
{
	public enum ParameterType
	{
		Int,
		Float,
		Boolean,
		Trigger
	}

	public enum CheckType
	{
		Update,
		OnEnter,
		OnLeave
	}

	public ParameterType TypeOfParameter;
	public CheckType WhenToCheck;

	public string NameOfParameter;
	public string[] RandomValues;

	public float CheckTime = 10f;

	private float _timer;
	private Random _random;

	bool isLeaving = false;

	int previousValue=0;


	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_timer = 0f;
		_random = new Random();
		isLeaving = false;

		if (WhenToCheck != CheckType.OnEnter)
		{
			return;
		}

		Check(animator);
	}

	private void Check(Animator animator)
	{
		// RandomValues must not be empty, and its entries must parse as the chosen type or Parse
		// throws.
		string result = RandomValues[_random.Next(0, RandomValues.Length)];
		switch (TypeOfParameter)
		{
			case ParameterType.Int:
				previousValue = animator.GetInteger(NameOfParameter);
				animator.SetInteger(NameOfParameter, int.Parse(result));
				break;
			case ParameterType.Float:
				animator.SetFloat(NameOfParameter, float.Parse(result));
				break;
			case ParameterType.Boolean:
				animator.SetBool(NameOfParameter, bool.Parse(result));
				break;
			case ParameterType.Trigger:
				// Empty entries count as no trigger: with {"go", "", ""} the trigger fires one
				// time in three.
				if (!string.IsNullOrEmpty(result))
				{
					animator.SetTrigger(NameOfParameter);
				}
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// isLeaving keeps this from repeating while normalizedTime stays above 0.95 or keeps
		// growing in a looping state.
		if (stateInfo.normalizedTime > 0.95f && WhenToCheck == CheckType.OnLeave && !isLeaving)
		{
			Check(animator);
			isLeaving=true;
			return;
		}

		if (WhenToCheck != CheckType.Update)
		{
			return;
		}

		if (_timer >= CheckTime)
		{
			Check(animator);
			_timer = 0f;
		}
		else
		{
			_timer += Time.deltaTime;
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (TypeOfParameter == ParameterType.Boolean)
		{
			animator.SetBool(NameOfParameter, false);
		}
		if (WhenToCheck == CheckType.OnLeave) {
			animator.SetInteger (NameOfParameter, previousValue);
		}
	}
}
