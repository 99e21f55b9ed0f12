// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Tutorial
{
    public class TListPlayerTutorialConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerTutorialConfig> PlayerTutorialConfigList { get; set; }
    }

    public class TPlayerTutorialConfig : ThriftStruct
    {
    }
}
