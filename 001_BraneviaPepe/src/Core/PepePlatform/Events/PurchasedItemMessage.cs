using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.Inventory;

namespace Branevia.Pepe.Core.PepePlatform.Events
{
    /// <summary>
    /// This message represents the result of an Store store product buyage.
    /// </summary>
    public class PurchasedItemMessage
    {
        /// <summary>
        /// Model corresponding with the new Instance of the player item resulting from the purchase.
        /// </summary>
        public PlayerModel NewItem;
        
        /// <summary>
        /// List of PlayerItems that resulted as loot/drop of the purchase action. Can be null
        /// </summary>
        public List<PlayerItem> ItemDrops;
        
        public PurchasedItemMessage() { }
        
        /// <summary>
        /// Shallow copy: the ItemDrops list is shared with the source, not duplicated.
        /// </summary>
        public PurchasedItemMessage(PurchasedItemMessage src)
        {
            NewItem = src.NewItem;
            ItemDrops = src.ItemDrops;
        }
    }   
}
