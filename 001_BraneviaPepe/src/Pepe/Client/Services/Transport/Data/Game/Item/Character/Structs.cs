// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Character
{
    /// <summary>
    /// Ids 1 to 9 follow alphabetical property order.
    /// </summary>
    public class TCharacter : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// Keyed by int, with one skin string per key; the dictionary cannot hold two entries for
        /// the same int.
        /// </summary>
        [ThriftField(2)] public Dictionary<int, string> EvolutionSkinsMap { get; set; }
        [ThriftField(3)] public string ExperienceReference { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public bool IsUncollectable { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        /// <summary>
        /// Rarity uses TEItemRarityQualifier, the same enum TCharacterPiece uses for
        /// ResourceQualifier, so values of the two fields compare directly.
        /// </summary>
        [ThriftField(7)] public TEItemRarityQualifier Rarity { get; set; }
        [ThriftField(8)] public List<string> RelatedRegionList { get; set; }
        [ThriftField(9)] public short RequiredPlayerLevel { get; set; }
    }

    /// <summary>
    /// Attribute types are numbered 1 to 4 alphabetically; 0 matches no member.
    /// </summary>
    public enum TECharacterAttributeType
    {
        Attack = 1,
        Comeback = 2,
        Critical = 3,
        Defense = 4,
    }
}
