/*
 * Reward balloon data. The base type fixes balloon id, building id and amount at construction, and
 * Collect is the per-kind hook. The money variant uses its reward money as the amount; the item
 * variant also keeps a reward item id.
 */
namespace Characters.Balloons
{
    internal abstract class BalloonModel
    {
        public readonly int BalloonId, BuildingId, Amount;

        protected BalloonModel(int balloonId, int buildingId, int amount)
        {
            BalloonId = balloonId;
            BuildingId = buildingId;
            Amount = amount;
        }

        public abstract void Collect();
    }

    internal class MoneyBalloonModel : BalloonModel
    {
        /// <summary>
        /// The argument order differs from the base: the reward money comes first and becomes
        /// Amount.
        /// </summary>
        public MoneyBalloonModel(int rewardMoney, int balloonId, int buildingId) : base(balloonId, buildingId, rewardMoney)
        {
        }

        public override void Collect()
        {
            
        }
    }

    internal class ItemBalloonModel : BalloonModel
    {
        private readonly int _rewardItemId;

        public ItemBalloonModel(int rewardItemId, int balloonId, int buildingId, int amount) : base(balloonId, buildingId, amount)
        {
            _rewardItemId = rewardItemId;
        }

        public override void Collect()
        {
            
        }
    }
}
