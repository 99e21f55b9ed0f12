// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Gacha
{
    public class TListPlayerGachaPrioritizationResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerGachaPrioritization> PlayerGachaPrioritizationList { get; set; }
    }

    public class TPlayerGachaPrioritization : ThriftStruct
    {
    }
}
