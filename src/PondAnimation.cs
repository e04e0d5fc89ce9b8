/*
 * Plays the animation and both particle systems together, first after 5 seconds and then again
 * after each random wait of 4 to 10 seconds.
 */
using UnityEngine;

public class PondAnimation : MonoBehaviour {

    [SerializeField]
    private Animation ani;
    [SerializeField]
    private ParticleSystem particle1;
    [SerializeField]
    private ParticleSystem particle2;

    private float timer = 5f;

	private void Update () {
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            timer = 4f + Random.value * 6f;
            ani.Play();
            particle1.Play();
            particle2.Play();
        }
	}
}
