// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Alliance.crate
{
    public class TClaimAllianceCrateRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerAllianceCrateEventId { get; set; }
    }

    public class TClaimAllianceCrateResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ItemDrops { get; set; }
    }
}
