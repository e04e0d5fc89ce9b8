/*
 * Moves the dolphin forward along its local z axis at one unit per second; after one unit it fires
 * the Dive trigger, calls PlaceWaterRing with an offset 0.4 units ahead and resets the distance.
 */
using UnityEngine;

public class SwimAround : StateMachineBehaviour
{
	private const float MaxDistance = 1f;

	private float DistanceGain
	{
		get { return Time.deltaTime; }
	}

	private float _distance;
	private Dolphin _dolphinComponent;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_distance = 0f;
		// A Dolphin component must be on the animator's GameObject.
		_dolphinComponent = animator.gameObject.GetComponent<Dolphin>();
		_dolphinComponent.PlaceWaterRing(new Vector3(0f, 0f, 0f), 0f);
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (_distance >= MaxDistance)
		{
			_distance = 0;
			animator.SetTrigger("Dive");
			_dolphinComponent.PlaceWaterRing(animator.transform.forward*0.4f,0.5f);
		}
		else
		{
			animator.gameObject.transform.Translate(0f, 0f, DistanceGain);
			_distance += DistanceGain;
		}
	}
}
