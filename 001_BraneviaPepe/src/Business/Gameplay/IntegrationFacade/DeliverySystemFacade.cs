/*
 * Exposes the crate delivery slots to gameplay code by reading the resolved delivery service's
 * slots, looking up each stored crate id in the player inventory, and wrapping the chosen crate in
 * a CrateDataInfo. A tutorial crate held in CrateFacade.NewCrate wins in FirstCrate and also
 * counts toward availability. FirstCrate and Dequeue both pick their slot through FirstUsedSlot,
 * which may clear stale slots along the way, and Dequeue also empties the slot it picks.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.CrateDelivery;
using Frictionless;

namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public class DeliverySystemFacade
    {
        private readonly ICrateDeliveryService _cds;
        private readonly IPlayerInventory      _inventory;
        private readonly CrateFacade           _crateFacade;
        private readonly GlobalTimeFacade      _serverTime;

        /// <summary>
        /// Resolves all four collaborators once from ServiceFactory, so those services must be
        /// registered before this facade is built; the delivery service is fetched as
        /// BaseCrateDeliveryService and held through its interface.
        /// </summary>
        public DeliverySystemFacade()
        {
            this._cds         = ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseCrateDeliveryService>();
            this._inventory   = ServiceFactory.Instance.Resolve<ClientServices>().Get<IPlayerInventory>();
            this._crateFacade = ServiceFactory.Instance.Resolve<CrateFacade>();
            this._serverTime  = ServiceFactory.Instance.Resolve<GlobalTimeFacade>();
        }

        public string LastCratePlayerItemIdDeliveredInBankManager { get; set; }

        public int NextDeliveryTime
        {
            get
            {
                return this._cds.NextDeliveryTime;
            }
        }

        /// <summary>
        /// True as soon as any slot holds a crate id, whether or not that crate is ready, so this
        /// can be true while FirstCrate and Dequeue return null; when no slot is occupied, only a
        /// pending tutorial crate counts.
        /// </summary>
        public bool HasCrateAvailable
        {
            get
            {
                for (int i = 0; i < this._cds.Slots.Count; i++)
                {
                    PlayerItemDeliverySlot slot = this._cds.Slots[i];

                    if (!string.IsNullOrEmpty(slot.StoredCrate))
                        return true;
                }

                return this._crateFacade.NewCrate != null &&
                       this._crateFacade.NewCrate.PlayerItemCrate.IsTutorialItem;
            }
        }

        /// <summary>
        /// FirstUsedSlot runs before the tutorial crate is checked, so its slot-clearing side
        /// effect happens even when the tutorial crate is returned. Returns null when there is
        /// neither a tutorial crate nor a ready slot.
        /// </summary>
        public CrateDataInfo FirstCrate()
        {
            CrateDataInfo       crateDataInfo = null;
            PlayerItemDeliverySlot slot          = this.FirstUsedSlot();

            if (this._crateFacade.NewCrate != null && this._crateFacade.NewCrate.PlayerItemCrate.IsTutorialItem)
            {
                crateDataInfo = this._crateFacade.NewCrate;
            }
            else if (slot != null)
            {
                crateDataInfo = new CrateDataInfo(this._inventory.GetItemByPlayerItemId(slot.StoredCrate) as PlayerItemCrate);
            }

            return crateDataInfo;
        }

        /// <summary>
        /// Picks the same slot as FirstCrate but ignores the tutorial crate, and empties the slot
        /// after reading its crate, so a second call moves on to the next ready slot.
        /// </summary>
        public CrateDataInfo Dequeue()
        {
            CrateDataInfo       crateDataInfo = null;
            PlayerItemDeliverySlot slot          = this.FirstUsedSlot();

            if (slot != null)
            {
                crateDataInfo = new CrateDataInfo(this._inventory.GetItemByPlayerItemId(slot.StoredCrate) as PlayerItemCrate);
                slot.StoredCrate   = null;
            }

            return crateDataInfo;
        }

        /// <summary>
        /// Side effect: a slot scanned before the first ready one is cleared when its crate is
        /// missing or of another type; an assigned crate that is not yet ready keeps its slot.
        /// Returns null when nothing is ready.
        /// </summary>
        private PlayerItemDeliverySlot FirstUsedSlot()
        {
            // Only occupied slots are kept, earliest NextDeliveryTime first; for example, slots
            // due at 50 and 20 are scanned 20 then 50, and the scan stops at the first ready one.
            List<PlayerItemDeliverySlot> list = this._cds.Slots
                                                     .Where(i => !string.IsNullOrEmpty(i.StoredCrate))
                                                     .OrderBy(i => i.NextDeliveryTime).ToList();

            for (int n = 0; n < list.Count; n++)
            {
                PlayerItemDeliverySlot slot  = list[n];
                PlayerItemCrate        crate = this._inventory.GetItemByPlayerItemId(slot.StoredCrate) as PlayerItemCrate;

                // Ready means unassigned, or assigned with ReadyAtMillis at or before server time;
                // a crate ready at 1000 qualifies when ServerTime() returns 1000.
                if (crate != null &&
                    (crate.State == ECrateState.Unassigned ||
                     (crate.State == ECrateState.Assigned && crate.ReadyAtMillis <= this._serverTime.ServerTime())))
                {
                    return slot;
                }

                if (crate != null && crate.State == ECrateState.Assigned)
                    continue;

                slot.StoredCrate = null;
            }

            return null;
        }

        public bool FromDelivery(PlayerItemCrate crate)
        {
            return this._cds.Slots.Exists(p => p.StoredCrate == crate.PlayerItemId);
        }
    }
}
