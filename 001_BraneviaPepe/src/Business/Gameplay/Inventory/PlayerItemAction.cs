/*
 * Holds a player's action item, built from the server's TPlayerAction: the character running it
 * and its start and completion times. Copy takes these fields from another action.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A task a character of the player runs, from StartMillis to CompleteMillis (server time).
    /// </summary>
    [Serializable]
    public class PlayerItemAction : PlayerItem
    {
        public string PlayerCharacterId;
        public long StartMillis;
        public long CompleteMillis;

        public PlayerItemAction()
        {
            Type = EPlayerItemType.Action;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Type is already Action before the
        /// server fields are copied.
        /// </summary>
        public PlayerItemAction(TPlayerAction obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            PlayerCharacterId = obj.PlayerCharacterId;
            StartMillis = obj.StartMillis;
            CompleteMillis = obj.CompleteMillis;
        }

        /// <summary>
        /// Base fields are copied first; a source that is not an action updates only those and
        /// leaves the action fields as they were.
        /// </summary>
        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemAction;
            if (item == null)
            {
                return;
            }

            PlayerCharacterId = item.PlayerCharacterId;
            StartMillis = item.StartMillis;
            CompleteMillis = item.CompleteMillis;
        }
    }
}
