// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Store
{
    public enum TEStoreBanner
    {
        NONE = 1,
        RIBBON = 2,
        TIMER = 3,
    }

    public class TListPlayerStoreResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerStore> PlayerStoreList { get; set; }
    }

    public class TPlayerStore : ThriftStruct
    {
    }
}
