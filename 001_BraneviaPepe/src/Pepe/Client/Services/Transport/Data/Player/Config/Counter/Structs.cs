// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Player.Item.Counter.Payment;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Counter
{
    public class TListPlayerCounterPlayerPaymentResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerPaymentCounter> PlayerCounterPlayerPaymentList { get; set; }
    }
}
