using UnityEngine;

namespace Characters.Balloons
{
    /// <summary>
    /// Balloon that gives experience points; Amount is the number of points.
    /// </summary>
    internal class PointBalloonModel : BalloonModel
    {
        public PointBalloonModel(int balloonId, int buildingId, int amount) : base(balloonId, buildingId, amount)
        {
        }

        /// <summary>
        /// The points fly from the popped balloon to the experience bar; the server reply to the
        /// collect request adds them to the player.
        /// </summary>
        public override void Collect()
        {
            BalloonView view = BalloonManager.GetViewFromModel(this);
            if (view == null || Amount <= 0)
            {
                return;
            }
            ObjectInfoDisplayManager.CreateFlyingDisplay(view.transform, Amount, "Level", ObjectInfoDisplayManager.FlyingDisplayType.Exp, new Vector2(30, 30));
        }
    }
}
