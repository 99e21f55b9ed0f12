// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.QualifiedResource.CharacterPiece
{
    /// <summary>
    /// Ids 1 to 7 follow alphabetical property order.
    /// </summary>
    public class TCharacterPiece : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// CharacterId is a plain string; nothing here checks it against any TCharacter.Id.
        /// </summary>
        [ThriftField(2)] public string CharacterId { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string Name { get; set; }
        [ThriftField(5)] public List<string> RelatedRegionList { get; set; }
        [ThriftField(6)] public short RequiredPlayerLevel { get; set; }
        /// <summary>
        /// ResourceQualifier shares TEItemRarityQualifier with TCharacter.Rarity.
        /// </summary>
        [ThriftField(7)] public TEItemRarityQualifier ResourceQualifier { get; set; }
    }
}
