/*
 * Bobs the object along Movement: value swings between 0.5 and -0.5, turning at each end, and each
 * frame's step is proportional to it. The object hides itself while a friend's farm is visited.
 */
using UnityEngine;
public class UIMoveUpDown : MonoBehaviour
{
	public Vector3 Movement;
	public float Duration;
	private float value;
	private Transform trans;
	private bool up = true;

	void Awake()
	{
		trans = transform;
	}

	void Update()
	{
        if (GameManager.ActualVisitedFriendID.HasValue)
            this.gameObject.SetActive(false);

		float delta = Time.deltaTime;
		if (up)
		{
			value += delta / Duration;
			up &= value < 0.5f;
		}
		else
		{
			value -= delta / Duration;
			up |= value <= -0.5f;
		}
		float change = value * 2f * 0.0025f * delta;
		trans.Translate(Movement * change);
	}
}
