/*
 * Wraps a periodic-reward transport record as a player item and caches the matching
 * GIPeriodicReward, which is either passed in or looked up on first use.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A reward the server grants the player every period; LastUpdate is when it last did.
    /// </summary>
    [Serializable]
    public class PlayerScheduledPeriodicReward : PlayerItem
    {
        public long LastUpdate;
        private GIPeriodicReward _gameItem;

        public PlayerScheduledPeriodicReward()
        {
            Type = EPlayerItemType.ScheduledPeriodicReward;
        }

        /// <summary>
        /// Chains with a null game item, which the GameItem property then looks up lazily.
        /// </summary>
        public PlayerScheduledPeriodicReward(TScheduledPeriodicReward obj) : this(null, obj)
        {
        }

        public PlayerScheduledPeriodicReward(GIPeriodicReward gameItem, TScheduledPeriodicReward obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            LastUpdate = obj.LastUpdate;
            _gameItem = gameItem;
        }

        public GIPeriodicReward GameItem
        {
            // The lookup result is stored, so the lookup runs once. If GetGameItem returns null,
            // nothing is cached and the next read looks up again.
            get { return _gameItem ?? (_gameItem = GetGameItem<GIPeriodicReward>()); }
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerScheduledPeriodicReward;
            if (item == null)
            {
                return;
            }

            LastUpdate = item.LastUpdate;
            // A cached game item from the source wins, while a source without one leaves this
            // item's cache in place.
            _gameItem = item._gameItem ?? _gameItem;
        }
    }
}
