/*
 * Wraps a crate injection live-ops event from the server as a player live-ops item, built from
 * either the generic event record or the crate injection record.
 */
using System;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;

namespace Branevia.Pepe.Business.Gameplay.Inventory.LiveOps
{
    /// <summary>
    /// An event that puts extra crates into the player's reach while it runs.
    /// </summary>
    [Serializable]
    public class PlayerItemCrateInjectionEvent : PlayerItemLiveOpsEvent
    {
        public PlayerItemCrateInjectionEvent(TPlayerLiveOpsEvent obj) : base(obj)
        {
        }

        /// <summary>
        /// Copies the eight common fields into a generic event record for the base class; any other
        /// field of the crate injection record is not kept by this constructor.
        /// </summary>
        public PlayerItemCrateInjectionEvent(TPlayerCrateInjectionLiveOpsEvent obj)
            : base(new TPlayerLiveOpsEvent
            {
                Id = obj.Id,
                State = obj.State,
                StartDate = obj.StartDate,
                StartedDate = obj.StartedDate,
                PreviewDelta = obj.PreviewDelta,
                EndDate = obj.EndDate,
                LiveopsEventId = obj.LiveopsEventId,
                ClaimDate = obj.ClaimDate
            })
        {
        }
    }
}
