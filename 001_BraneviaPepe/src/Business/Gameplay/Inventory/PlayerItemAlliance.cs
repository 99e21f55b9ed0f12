/*
 * Holds the player's alliance item: the alliance's settings, the player's state in it, its events
 * and its players. It is built from the server's TPlayerAlliance and refreshed from another
 * instance through Copy. The server state is converted by AllianceState.ConvertAllianceState, and
 * each event and player is wrapped in its own object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory.Enumerations;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps.Alliance;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration;
using Branevia.Pepe.Core.PepePlatform.Services.Alliance.Model;
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Branevia.Pepe.Business.Gameplay.Inventory
{
    /// <summary>
    /// The player's membership of a team: which team, its settings, the player's state in it, and
    /// the scores of its events.
    /// </summary>
    [Serializable]
    public class PlayerItemAlliance : PlayerItem
    {
        public string AllianceId;
        public string Name;
        public string Description;
        public int MinimumEntryLevel;
        public int MinimumTrophyCount;
        public string FlagSourceId;
        public string FlagPaletteId;
        public EStateInAlliance State;
        /// <summary>
        /// Neither list is null after either constructor, but Copy replaces both with the source's
        /// lists.
        /// </summary>
        public List<SharedItemAllianceEvent> Events = new List<SharedItemAllianceEvent>();
        public List<AlliancePlayer> Players = new List<AlliancePlayer>();

        public PlayerItemAlliance()
        {
            Type = EPlayerItemType.Alliance;
        }

        public PlayerItemAlliance(TPlayerAlliance obj) : this()
        {
            PlayerItemId = obj.Id;
            ItemId = obj.ItemId;
            Quantity = obj.Quantity;
            ClientData = obj.ClientData;
            AllianceId = obj.AllianceId;
            Name = obj.Name;
            Description = obj.Description;
            MinimumEntryLevel = obj.MinimumEntryLevel;
            MinimumTrophyCount = obj.MinimumTrophyCount;
            FlagSourceId = obj.FlagSourceId;
            FlagPaletteId = obj.FlagPaletteId;
            State = AllianceState.ConvertAllianceState(obj.State);
            // A missing list from the server becomes an empty one. Each entry is wrapped in a new
            // object, so this list is not the server's list.
            Events = obj.Events != null ? obj.Events.Select(e => new SharedItemAllianceEvent(e)).ToList() : new List<SharedItemAllianceEvent>();
            Players = obj.Players != null ? obj.Players.Select(p => new AlliancePlayer(p)).ToList() : new List<AlliancePlayer>();
        }

        public override void Copy(PlayerModel src)
        {
            base.Copy(src);
            // Any other item type updates only the base fields.
            var item = src as PlayerItemAlliance;
            if (item == null)
            {
                return;
            }

            AllianceId = item.AllianceId;
            Name = item.Name;
            Description = item.Description;
            MinimumEntryLevel = item.MinimumEntryLevel;
            MinimumTrophyCount = item.MinimumTrophyCount;
            FlagSourceId = item.FlagSourceId;
            FlagPaletteId = item.FlagPaletteId;
            State = item.State;
            // Lists are taken by reference, so after Copy this item and the source share the same
            // Events and Players lists.
            Events = item.Events;
            Players = item.Players;
        }
    }
}
