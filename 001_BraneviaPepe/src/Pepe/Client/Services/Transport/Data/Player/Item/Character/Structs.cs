// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Character
{
    /// <summary>
    /// Wraps the player's characters as a list of TPlayerCharacter records, each holding level,
    /// evolution, quality and experience counters keyed by Id and ItemId.
    /// </summary>
    public class TListPlayerCharacterResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerCharacter> PlayerCharacterList { get; set; }
    }

    public class TPlayerCharacter : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        /// <summary>
        /// CurrentLevelExperience and TotalExperience are separate fields on the wire, and neither
        /// is computed from the other.
        /// </summary>
        [ThriftField(2)] public int CurrentLevelExperience { get; set; }
        [ThriftField(3)] public int Evolution { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public string ItemId { get; set; }
        [ThriftField(6)] public int Level { get; set; }
        [ThriftField(7)] public int Quality { get; set; }
        [ThriftField(8)] public int Quantity { get; set; }
        [ThriftField(9)] public int TotalExperience { get; set; }
    }
}
