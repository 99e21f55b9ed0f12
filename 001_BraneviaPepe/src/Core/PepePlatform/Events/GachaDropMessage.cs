using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;

// ReSharper disable once CheckNamespace

namespace Branevia.Pepe.Core.PepePlatform.Events
{
    /// <summary>
    /// This message is sent to the system when a player executed a GachaDrop request
    /// </summary>
    public class GachaDropMessage
    {
        /// <summary>
        /// Static counter shared by all instances; it is not synchronised, so ids stay unique only
        /// when messages are created on one thread.
        /// </summary>
        private static uint _instanceCount = 0;

        public GachaDropMessage(bool success)
        {
            // Pre-increment makes the first id 1, so 0 never identifies a drop.
            UniqueDropMessageId = ++_instanceCount;
            Success = success;
        }
        
        public readonly bool Success;
        
        public int Index;
        
        public GameItemType ItemType;

        public string ItemName;

        public string ItemId;

        public int Amount;

        public bool IsSpecialDrop;

        /// <summary>The player items that the drop's answer changed, by player item id.</summary>
        public List<string> ModifiedPlayerItemIds;

        public uint UniqueDropMessageId { get; private set; }
    }
}
