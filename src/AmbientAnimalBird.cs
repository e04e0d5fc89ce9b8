/*
 * Each action picks a speed of 1 to 1.4 and a point with x and z in -20..30, then sets Timer to
 * the travel time: 10 units at 1.25 gives 8 s.
 */
using System;
using UnityEngine;

public class AmbientAnimalBird : AmbientAnimal
{
    protected override void SetNewAction()
    {
        Speed = 1f + UnityEngine.Random.value * 0.4f;
        TargetPosition = new Vector3(-20f + UnityEngine.Random.value * 50f, 2.8f + UnityEngine.Random.value * 1f, -20f + UnityEngine.Random.value * 50f);
        Timer = Vector3.Distance(transform.position, TargetPosition) / Speed;
    }
}
