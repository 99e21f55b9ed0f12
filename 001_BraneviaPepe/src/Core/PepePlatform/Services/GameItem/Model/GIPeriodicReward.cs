/*
 * Turns a transport periodic reward into a game item with its reward item id, amount, cap, first
 * amount and period. There are two Copy overloads. One refreshes the numbers from a transport
 * reward and keeps the item id. The other copies every field from another GIPeriodicReward and
 * then calls the base copy.
 */
using Pepe.Client.Services.Transport.Data.Game.Item.Reward.Periodic;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    /// <summary>
    /// item data model for periodic reward
    /// </summary>
    [System.Serializable]
    public class GIPeriodicReward : GIBaseItem
    {
        public GIPeriodicReward(TPeriodicRewardType obj)
        : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            RewardItemId = obj.PeriodicReward.ItemId;
            RewardAmount = obj.PeriodicReward.Amount;
            RewardCap = obj.PeriodicReward.Cap;
            RewardFirstAmount = obj.PeriodicReward.FirstAmount;
            RewardPeriod = obj.PeriodicReward.Period;
        }

        override public GameItemType Type
        {
            get { return GameItemType.PeriodicReward; }
        }

        public string RewardItemId { get; private set; }

        public int RewardAmount { get; private set; }

        public int RewardCap { get; private set; }

        public int RewardFirstAmount { get; private set; }

        public long RewardPeriod { get; private set; }

        /// <summary>
        /// This overload does not change RewardItemId. A null argument leaves the item unchanged.
        /// </summary>
        public void Copy(TPeriodicReward newItem)
        {
            if (newItem != null)
            {
                RewardAmount = newItem.Amount;
                RewardCap = newItem.Cap;
                RewardFirstAmount = newItem.FirstAmount;
                RewardPeriod = newItem.Period;
            }
        }

        public override void Copy(GIModel newItem)
        {
            GIPeriodicReward item = newItem as GIPeriodicReward;

            if (item != null)
            {
                // Unlike the transport overload, this one also replaces the reward item id.
                RewardItemId = item.RewardItemId;
                RewardAmount = item.RewardAmount;
                RewardCap = item.RewardCap;
                RewardFirstAmount = item.RewardFirstAmount;
                RewardPeriod = item.RewardPeriod;

                base.Copy(item);
            }
        }
    }
}
