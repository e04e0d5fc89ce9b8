/*
 * Starts the duck's "Scene" animation at a random point after base setup.
 */
namespace Assets.Scripts.Objects.Zirkus.Buildings
{
    using System;
    using UnityEngine;

    public class BuildingRubberDuck : BuildingDecoration
    {
        protected override void Awake()
        {
            base.Awake();

            var rand = new System.Random(UnityEngine.Random.Range(0, 999999));

            var animator = this.GetComponentInChildren<Animator>();
            // NextDouble yields 0 up to under 1 as normalized time, so 0.25 starts a quarter
            // through.
            animator.Play("Scene", 0, (float) rand.NextDouble());
        }
    }
}
