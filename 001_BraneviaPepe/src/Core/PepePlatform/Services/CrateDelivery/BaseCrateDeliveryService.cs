/*
 * Base for crate delivery services. It holds the player's delivery slots in a list that subclasses
 * fill and that Slots exposes.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;
using Pepe.Client.Services;

namespace Branevia.Pepe.Core.PepePlatform.Services.CrateDelivery {
    public abstract class BaseCrateDeliveryService : IClientSubService, ICrateDeliveryService {
        protected readonly List<PlayerItemDeliverySlot> _deliverySlots;

        protected BaseCrateDeliveryService(ClientServices pParent) : base(pParent) {
            _deliverySlots = new List<PlayerItemDeliverySlot>();
        }

        /// <summary>
        /// Returns the same list instance, not a copy.
        /// </summary>
        public List<PlayerItemDeliverySlot> Slots => _deliverySlots;

        public abstract int NextDeliveryTime { get; }
    }
}
