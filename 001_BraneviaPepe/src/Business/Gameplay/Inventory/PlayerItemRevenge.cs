/*
 * Inventory item for a revenge entry. It holds the prankster's id, level and name, the crate and
 * bank ids, a client-side state and a time-to-open value. The transport constructor translates the
 * server's state enum into the client's own state names. Copy refreshes an instance from another
 * revenge item.
 */
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Revenge;

namespace Branevia.Pepe.Business.Gameplay.Inventory {
  
    public class PlayerItemRevenge : PlayerItem {
        public PlayerItemRevenge() {
            Type = EPlayerItemType.Revenge;
        }

        public PlayerItemRevenge(TPlayerRevenge obj) {
            Type = EPlayerItemType.Revenge;
            ClientData = obj.ClientData;
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            CrateId = obj.CrateId;
            PlayerBankId = obj.PlayerBankId;
            PranksterId = obj.PranksterId;
            PranksterLevel = obj.PranksterLevel;
            PranksterName = obj.PranksterName;
            StolenCrateId = obj.StolenCrateId;
            // The names differ between the two enums, for example Open becomes RaidInProgress,
            // Idle becomes Available and Timer becomes Active. A transport value that is not
            // listed leaves State at its default value.
            switch ( obj.State ) {
                case TEPlayerRevengeState.Open:
                State = EPlayerRevengeState.RaidInProgress;
                break;
                case TEPlayerRevengeState.Claimed:
                State = EPlayerRevengeState.AttackFail;
                break;
                case TEPlayerRevengeState.Closed:
                State = EPlayerRevengeState.CrateReturned;
                break;
                case TEPlayerRevengeState.Idle:
                State = EPlayerRevengeState.Available;
                break;
                case TEPlayerRevengeState.Expired:
                State = EPlayerRevengeState.Expired;
                break;
                case TEPlayerRevengeState.Timer:
                State = EPlayerRevengeState.Active;
                break;
                case TEPlayerRevengeState.GearsOpen:
                State = EPlayerRevengeState.Spent;
                break;
                case TEPlayerRevengeState.GearsClaimed:
                State = EPlayerRevengeState.UnstealableCrate;
                break;
            }
        }
        
        /// <summary>
        /// A source of another type is ignored, and the instance is left unchanged.
        /// </summary>
        public override void Copy( PlayerModel src ) {
            var entity = src as PlayerItemRevenge;
            if (entity == null) {
                return;
            }
            // The shared PlayerItem fields go through base.Copy before the revenge-specific fields
            // are copied.
            base.Copy(src);
            CrateId = entity.CrateId;
            PlayerBankId = entity.PlayerBankId;
            PranksterId = entity.PranksterId;
            PranksterLevel = entity.PranksterLevel;
            PranksterName = entity.PranksterName;
            StolenCrateId = entity.StolenCrateId;
            State = entity.State;
            // Neither constructor sets TimeToOpenMillis, so Copy is the only place in this class
            // that gives it a value.
            TimeToOpenMillis = entity.TimeToOpenMillis;
        }
        
        public string CrateId;
        public string PlayerBankId;
        public string PranksterId;
        public int PranksterLevel;
        public string PranksterName;
        public string StolenCrateId;
        public EPlayerRevengeState State;
        public long TimeToOpenMillis;
    }
}
