/*
 * Exposes the crate delivery slots as a list and the next delivery time as an int.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Core.PepePlatform.Services.CrateDelivery
{
    public interface ICrateDeliveryService
    {
        List<PlayerItemDeliverySlot> Slots { get; }
        int NextDeliveryTime { get; }

    }
}
