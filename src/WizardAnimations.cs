/*
 * Clears and rewinds the sparkle particles before playing, so each call restarts the effect.
 */
using UnityEngine;

public class WizardAnimations : MonoBehaviour
{
    public ParticleSystem SparkleParticle;

    public void ShowSparkles()
    {
        SparkleParticle.Stop();
        SparkleParticle.Clear();
        SparkleParticle.Simulate(0);
        SparkleParticle.Play();
    }
}
