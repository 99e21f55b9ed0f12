// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action
{
    public class TListPlayerActionResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerAction> PlayerActionList { get; set; }
    }

    public class TPlayerAction : ThriftStruct
    {
    }
}
