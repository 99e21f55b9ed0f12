/*
 * Holds the player's level and experience counters, converted from an account-progression
 * transport record, and refreshes them in place through Copy.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player's account level and experience.
    /// </summary>
    [Serializable]
    public class PlayerItemExperience : PlayerItem
    {
        public int Level;
        public int CurrentLevelExperience;
        public int TotalExperience;

        public PlayerItemExperience()
        {
            Type = EPlayerItemType.Experience;
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets Type before the record's fields are
        /// copied.
        /// </summary>
        public PlayerItemExperience(TPlayerAccountProgression obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            Level = obj.Level;
            CurrentLevelExperience = obj.CurrentLevelExperience;
            TotalExperience = obj.TotalExperience;
        }

        /// <summary>
        /// Unlike the other item types' Copy, the type check comes first, so a source of another
        /// type leaves this item entirely unchanged, base fields included.
        /// </summary>
        public override void Copy(PlayerModel src)
        {
            var item = src as PlayerItemExperience;
            if (item == null)
            {
                return;
            }

            base.Copy(src);
            Level = item.Level;
            CurrentLevelExperience = item.CurrentLevelExperience;
            TotalExperience = item.TotalExperience;
        }
    }
}
