// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Raid
{
    public class TListPlayerRaidResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerRaid> PlayerRaidList { get; set; }
    }

    public class TPlayerRaid : ThriftStruct
    {
    }
}
