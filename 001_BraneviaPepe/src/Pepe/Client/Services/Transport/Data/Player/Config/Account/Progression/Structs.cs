// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression
{
    public class TListPlayerAccountProgressionResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerAccountProgression> PlayerAccountProgressionList { get; set; }
    }

    public class TPlayerAccountProgression : ThriftStruct
    {
    }
}
