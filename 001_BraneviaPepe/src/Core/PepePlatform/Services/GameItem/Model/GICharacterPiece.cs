/*
 * Model of a character piece resource. It records which character the piece belongs to, its
 * resource qualifier converted from the transport enum, and its related regions. Copy overwrites
 * the character id and qualifier, refills the region list in place, then copies the base-item
 * fields. ToString puts id and qualifier ahead of the base text.
 */
using System.Collections.Generic;
using global::Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model
{
    [System.Serializable]
    public class GICharacterPiece : GIBaseItem
    {
        public GICharacterPiece()
            : base(string.Empty, string.Empty, -1, null)
        {
        }

        public GICharacterPiece(global::Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.CharacterPiece.TCharacterPiece obj)
            : base(obj.Id, obj.Name, obj.RequiredPlayerLevel, obj.AssetsMap)
        {
            CharacterId = obj.CharacterId;
            // Stored by reference, so a later in-place refill in Copy writes into this same list
            // object.
            RelatedRegionList = obj.RelatedRegionList;
            Qualifier = ThriftEnumConversion.ToEResourceQualifier(obj.ResourceQualifier);
        }

        public override GameItemType Type
        {
            get { return GameItemType.CharacterPiece; }
        }

        public string CharacterId { get; private set; }

        public EResourceQualifier Qualifier { get; private set; }

        public List<string> RelatedRegionList { get; private set; }

        public override string ToString()
        {
            return string.Format("[GICharacterPiece: CharacterId={0}, Qualifier={1}]\n{2}",
                CharacterId,
                Qualifier,
                base.ToString());
        }

        public override void Copy(GIModel newItem)
        {
            var item = newItem as GICharacterPiece;
            if (item == null)
            {
                return;
            }

            CharacterId = item.CharacterId;
            Qualifier = item.Qualifier;

            // Clearing and re-adding keeps the same list object, so anyone holding it sees the new
            // regions. The index loop copies each entry in order.
            RelatedRegionList.Clear();
            for (int i = 0; i < item.RelatedRegionList.Count; i++)
            {
                RelatedRegionList.Add(item.RelatedRegionList[i]);
            }

            // The base copy runs last, for the icons, level and asset map.
            base.Copy(newItem);
        }
    }
}
