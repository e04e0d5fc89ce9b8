/*
 * Deactivates the animated GameObject when its animator state is entered, exited or both, as
 * chosen by the two inspector flags.
 */
using UnityEngine;

public class HideGameObject : StateMachineBehaviour
{
	public bool HideOnEnd;
	public bool HideOnStart;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (HideOnStart)
		{
			animator.gameObject.SetActive(false);
		}
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (HideOnEnd)
		{
			animator.gameObject.SetActive(false);
		}
	}
}
