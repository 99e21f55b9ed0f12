// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.Character;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Character.Evolution
{
    public class TCharacterEvolution : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
        [ThriftField(2)] public Dictionary<int, Dictionary<TECharacterAttributeType, int>> EvolutionTable { get; set; }
    }
}
