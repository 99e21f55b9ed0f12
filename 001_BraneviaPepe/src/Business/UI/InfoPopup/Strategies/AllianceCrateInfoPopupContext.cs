/*
 * Popup input that pairs an alliance event item with the Action to run when claiming.
 */
using System;
using Branevia.Pepe.Business.Gameplay.Inventory.LiveOps;

namespace Branevia.Pepe.Business.UI.InfoPopup.Strategies
{
    public struct AllianceCrateInfoPopupContext
    {
        public PlayerItemAllianceEvent PlayerItem;
        public Action ClaimCallback;
    }
}
