/*
 * Holds a crate item that is either owned by the player (from TPlayerCrate) or shared between an
 * owner and a contestant (from TSharedCrate). State and contest state are converted with
 * ThriftNames.ToEnum, and Opened follows from the state. Each side of a shared crate keeps its
 * bank and defenders in a CrateContestantInfo. GetTimeToOpen compares ReadyAtMillis with the
 * server time from GlobalTimeFacade, and Copy refreshes all fields from another crate.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Frictionless;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// A crate of the player, or one shared with the player who contests it.
    /// </summary>
    [Serializable]
    public class PlayerItemCrate : PlayerItem
    {
        public ECrateState State;
        public ECrateContestState ContestState;
        public bool Opened;
        public long ReadyAtMillis;
        public string OwnerId;
        public string ContestantId;
        /// <summary>
        /// Both infos start empty, so they are not null for an owned crate.
        /// </summary>
        public CrateContestantInfo OwnerInfo = new CrateContestantInfo();
        public CrateContestantInfo ContestantInfo = new CrateContestantInfo();
        public GICrate GameItem;

        public PlayerItemCrate()
        {
            Type = EPlayerItemType.Crate;
        }

        /// <summary>
        /// An owned crate has no contestant: ContestState and ContestantId keep their defaults, and
        /// both infos stay empty.
        /// </summary>
        public PlayerItemCrate(TPlayerCrate obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            State = ThriftNames.ToEnum<ECrateState>(obj.CrateState);
            // Opened is true only when the converted state is Opened.
            Opened = State == ECrateState.Opened;
            ReadyAtMillis = obj.ReadyAtMillis;
            OwnerId = obj.OwnerId;
            GameItem = GetGameItem<GICrate>();
        }

        /// <summary>
        /// A shared crate counts as one. ClientData is not set, and the game item comes from the
        /// caller instead of a lookup.
        /// </summary>
        public PlayerItemCrate(TSharedCrate obj, GICrate gameItem) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = 1;
            State = ThriftNames.ToEnum<ECrateState>(obj.CrateState);
            ContestState = ThriftNames.ToEnum<ECrateContestState>(obj.ContestState);
            Opened = State == ECrateState.Opened;
            ReadyAtMillis = obj.ReadyAtMillis;
            OwnerId = obj.OwnerId;
            ContestantId = obj.ContestantId;
            OwnerInfo = ToInfo(obj.OwnerInfo);
            ContestantInfo = ToInfo(obj.ContestantInfo);
            GameItem = gameItem;
        }

        /// <summary>
        /// A missing side becomes an empty info, and defenders are copied out of the server's list.
        /// </summary>
        private static CrateContestantInfo ToInfo(TSharedCrateContestant info)
        {
            if (info == null)
            {
                return new CrateContestantInfo();
            }

            return new CrateContestantInfo
            {
                PlayerBankId = info.PlayerBankId,
                Defenders = info.Defenders != null ? new List<string>(info.Defenders) : new List<string>()
            };
        }

        /// <summary>
        /// True while another player fights for this crate.
        /// </summary>
        public bool Contested
        {
            // RevengeAvailable also counts as contested.
            get { return ContestState == ECrateContestState.BeingContested || ContestState == ECrateContestState.RevengeAvailable; }
        }

        /// <summary>
        /// Milliseconds until the crate can be opened, by the server's clock; negative once it can.
        /// </summary>
        public long GetTimeToOpen()
        {
            // For example, ReadyAtMillis 10000 with server time 7000 gives 3000; at server time
            // 12000 it gives -2000.
            return ReadyAtMillis - ServiceFactory.Instance.Resolve<GlobalTimeFacade>().ServerTime();
        }

        /// <summary>
        /// The side of the crate that the given account holds, or null when it holds neither.
        /// </summary>
        public CrateContestantInfo GetInfoFromAccountId(string accountId)
        {
            // The owner is checked first, so an account that is both owner and contestant gets the
            // owner's info.
            if (accountId == OwnerId)
            {
                return OwnerInfo;
            }

            return accountId == ContestantId ? ContestantInfo : null;
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            var crate = src as PlayerItemCrate;
            if (crate == null)
            {
                return;
            }

            State = crate.State;
            ContestState = crate.ContestState;
            Opened = crate.Opened;
            ReadyAtMillis = crate.ReadyAtMillis;
            OwnerId = crate.OwnerId;
            ContestantId = crate.ContestantId;
            // The infos are shared with the source, not copied.
            OwnerInfo = crate.OwnerInfo;
            ContestantInfo = crate.ContestantInfo;
            // A source with no game item leaves this crate's own in place.
            GameItem = crate.GameItem ?? GameItem;
        }
    }
}
