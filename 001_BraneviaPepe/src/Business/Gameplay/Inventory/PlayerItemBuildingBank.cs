/*
 * Holds a bank building item, built from the server's TPlayerBank: its defenders, its crate slots,
 * whether a crate was stolen, and its GIBankBuilding game item.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A bank of the player: the crates it holds and the characters that defend them.
    /// </summary>
    [Serializable]
    public class PlayerItemBuildingBank : PlayerItemBuilding
    {
        public List<string> Defenders = new List<string>();
        public List<string> PlayerCrateSlots = new List<string>();
        public bool HadCrateStolen;
        public GIBankBuilding GameItem;

        public PlayerItemBuildingBank()
        {
            SubType = Core.PepePlatform.Services.GameItem.Model.EBuildingSubtype.Bank;
        }

        /// <summary>
        /// Passing null makes the other constructor look up the game item with GetGameItem.
        /// </summary>
        public PlayerItemBuildingBank(TPlayerBank obj) : this(obj, null)
        {
        }

        public PlayerItemBuildingBank(TPlayerBank obj, GIBankBuilding gameItem) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            Level = obj.Level;
            // Copies the server's lists, or starts empty when the server sent none.
            Defenders = obj.Defenders != null ? new List<string>(obj.Defenders) : new List<string>();
            PlayerCrateSlots = obj.PlayerCrateSlots != null ? new List<string>(obj.PlayerCrateSlots) : new List<string>();
            HadCrateStolen = obj.HadCrateStolen;
            // Uses the given game item; otherwise it looks one up.
            GameItem = gameItem ?? GetGameItem<GIBankBuilding>();
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var item = src as PlayerItemBuildingBank;
            if (item == null)
            {
                return;
            }

            // The lists are shared with the source, not copied.
            Defenders = item.Defenders;
            PlayerCrateSlots = item.PlayerCrateSlots;
            HadCrateStolen = item.HadCrateStolen;
            // A source with no game item leaves this item's own in place.
            GameItem = item.GameItem ?? GameItem;
        }
    }
}
