// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item;

namespace Pepe.Client.Services.Transport.Data.Game.Config.Name
{
    public class TGameNameConfig : ThriftStruct
    {
        [ThriftField(1)] public int AllowedNameChanges { get; set; }
        [ThriftField(2)] public long CounterResetPeriod { get; set; }
        [ThriftField(3)] public TScalingPrice ScalingPrice { get; set; }
    }

    public class TScalingPrice : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<int, List<TQuantifiedGameItemReference>> PaymentItems { get; set; }
    }
}
