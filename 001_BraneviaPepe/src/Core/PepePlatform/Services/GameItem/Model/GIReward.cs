/*
 * Describes a reward as two arrays of drops, guaranteed and possible, each drop giving an item id,
 * a min and max amount and a special flag, copied from the transport record one by one. A drop
 * resolves its item lazily through the game item facade obtained from the service factory, so the
 * facade must be registered before GameItem is first read. Copy shares the other reward's arrays
 * by reference.
 */
using System;

using Pepe.Client.Services.Transport.Data.Game.Item.Reward;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    public class RewardDrop
    {
        public string ItemId;
        public int Min;
        public int Max;
        public bool IsSpecial;
        private GIBaseItem _gameModel;

        public RewardDrop()
        {
        }

        public GIBaseItem GameItem { get { return GetGameItem(); } }

        /// <summary>
        /// A null ItemId returns null without any lookup. A found item is cached in _gameModel; if
        /// the facade returns null nothing is cached, and the next call looks it up again.
        /// </summary>
        public GIBaseItem GetGameItem()
        {
            if (this.ItemId == null)
            {
                return null;
            }
            return this._gameModel ??
                   (this._gameModel =
                       Frictionless.ServiceFactory.Instance.Resolve<Facade.GameItemFacade>().GetGameItemById(this.ItemId,
                           GameItemType.Unknown));
        }
    }

    [Serializable]
    public class GIReward : GIBaseItem
    {
        public RewardDrop[] GuaranteedItems { get; private set; }
        public RewardDrop[] PossibleItems
        {
            get;
            private set;
        }
        
        public GIReward(TReward obj) : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            // Arrays are sized from the record's list counts, so an empty list gives an empty
            // array rather than null.
            GuaranteedItems = new RewardDrop[obj.GuaranteedItems.Count];
            for (int i = 0; i < obj.GuaranteedItems.Count; ++i)
            {
                TRewardDrop rewardDrop = obj.GuaranteedItems[i];
                GuaranteedItems[i] = new RewardDrop
                {
                    ItemId = rewardDrop.ItemId,
                    Min = rewardDrop.MinAmount,
                    Max = rewardDrop.MaxAmount,
                    IsSpecial = rewardDrop.IsSpecial
                };
            }

            PossibleItems = new RewardDrop[obj.PossibleItems.Count];
            for (int j = 0; j < obj.PossibleItems.Count; ++j)
            {
                var rewardDrop = obj.PossibleItems[j];
                PossibleItems[j] = new RewardDrop()
                {
                    ItemId = rewardDrop.ItemId,
                    Min = rewardDrop.MinAmount,
                    Max = rewardDrop.MaxAmount,
                    IsSpecial = rewardDrop.IsSpecial
                };
            }
        }

        public override GameItemType Type
        {
            get { return GameItemType.Reward; }
        }

        public override void Copy(GIModel newItem)
        {
            GIReward item = newItem as GIReward;

            if (item == null)
            {
                return;
            }
            GuaranteedItems          = item.GuaranteedItems;
            PossibleItems            = item.PossibleItems;

            base.Copy(item);
        }
    }
}
