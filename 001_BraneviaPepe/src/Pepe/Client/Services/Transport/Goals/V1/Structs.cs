// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Goals.V1
{
    public class TClaimGoalRequest : ThriftStruct
    {
        [ThriftField(1)] public string GoalId { get; set; }
    }

    public class TClaimGoalResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ItemDrops { get; set; }
    }
}
