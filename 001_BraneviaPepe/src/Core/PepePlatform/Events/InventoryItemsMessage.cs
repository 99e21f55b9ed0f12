using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Core.PepePlatform.Events
{
    /// <summary>
    /// This message is sent to the system when the client has received new inventory items from the server.
    /// They can be included in the responses of more than one action.
    /// </summary>
    public class InventoryItemsMessage
    {
        public List<PlayerItem> Items;
        public List<string> RemovedItemIds;
    }   
}
