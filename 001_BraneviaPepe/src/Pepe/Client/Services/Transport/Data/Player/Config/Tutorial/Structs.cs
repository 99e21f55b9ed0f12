// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Tutorial
{
    /// <summary>
    /// Wraps the list at id 1, which is null on a new instance.
    /// </summary>
    public class TListPlayerTutorialConfigResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerTutorialConfig> PlayerTutorialConfigList { get; set; }
    }

    /// <summary>
    /// Holds ClientData at id 1 as an unparsed string.
    /// </summary>
    public class TPlayerTutorialConfig : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string ItemId { get; set; }
        [ThriftField(4)] public int Quantity { get; set; }
        /// <summary>
        /// CompletedGroupTags takes id 5 after Quantity, outside name order, and is null on a new
        /// instance.
        /// </summary>
        [ThriftField(5)] public List<string> CompletedGroupTags { get; set; }
    }
}
