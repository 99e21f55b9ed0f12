// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.PlayerProfilePvp
{
    public class TPlayerProfilePvp : ThriftStruct
    {
        [ThriftField(1)] public List<string> LastBattleCharacterIds { get; set; }
    }
}
