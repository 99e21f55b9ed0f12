/*
 * Wraps a generic server live-ops event as the gacha kind of player live-ops item, adding nothing
 * to the base class.
 */
using System;
using Pepe.Client.Services.Transport.Data.Player.Config.Liveops.Event;

namespace Branevia.Pepe.Business.Gameplay.Inventory.LiveOps
{
    [Serializable]
    public class PlayerItemGachaEvent : PlayerItemLiveOpsEvent
    {
        public PlayerItemGachaEvent(TPlayerLiveOpsEvent obj) : base(obj)
        {
        }
    }
}
