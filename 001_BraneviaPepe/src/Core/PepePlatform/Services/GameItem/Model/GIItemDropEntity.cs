/*
 * Represents one dropped item with its id, amount, special flag and a hash of the id. Drops can be
 * built from a transport drop or from raw values. ConvertListFromTItemDrop maps a whole transport
 * list.
 */
using System.Collections.Generic;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [System.Serializable]
    public class GIItemDropEntity
    {
        /// <summary>
        /// Hashid of itemId
        /// </summary>
        public int HashId;

        public string ItemId;
        public int Amount;
        public bool IsSpecialDrop;
        
        public GIItemDropEntity(TItemDrop itemDrop)
        : this(itemDrop.ItemId, itemDrop.Amount, itemDrop.IsSpecial)
        {
        }

        public GIItemDropEntity(string itemId, int amount, bool specialDrop)
        {
            // This uses the same string.GetHashCode call as GIModel.HashId, so a drop's hash
            // matches its item model for the same id. A null itemId throws here.
            HashId = itemId.GetHashCode();
            ItemId = itemId;
            Amount = amount;
            IsSpecialDrop = specialDrop;
        }

        public static List<GIItemDropEntity> ConvertListFromTItemDrop(List<TItemDrop> itemDrops)
        {
            List<GIItemDropEntity> giItemDropList = new List<GIItemDropEntity>();
            // A null input gives an empty list, not null.
            if (itemDrops != null)
            {
                for (int i = 0; i < itemDrops.Count; i++)
                {
                    giItemDropList.Add(new GIItemDropEntity(itemDrops[i]));
                }
            }

            return giItemDropList;
        }
    }
}
