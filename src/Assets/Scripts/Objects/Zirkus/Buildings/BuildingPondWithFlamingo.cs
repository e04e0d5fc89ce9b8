/*
 * Ties the flamingo's walking to the pond's placement: it starts walking after startup and after
 * Place, and stops whenever Translate moves the pond.
 */
namespace Assets.Scripts.Objects.Zirkus.Buildings
{
    using UnityEngine;

    public class BuildingPondWithFlamingo : BuildingDecoration
    {
        public Flamingo Flamingo;

        public override void LateStart()
        {
            base.LateStart();

            this.Flamingo.StartWalkingAround();
        }

        public override void Translate(Vector2 pos)
        {
            base.Translate(pos);

            this.Flamingo.StopWalking();
        }

        public override void Place()
        {
            base.Place();

            this.Flamingo.StartWalkingAround();
        }
    }
}
