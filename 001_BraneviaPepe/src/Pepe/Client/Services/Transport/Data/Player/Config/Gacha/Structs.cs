// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Gacha
{
    /// <summary>
    /// Wraps only the list at id 1, which is null on a new instance.
    /// </summary>
    public class TListPlayerGachaPrioritizationResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerGachaPrioritization> PlayerGachaPrioritizationList { get; set; }
    }

    /// <summary>
    /// Shares ClientData, Id, ItemId and Quantity with the other per-player config structs, at ids
    /// 1, 3, 4 and 5 here.
    /// </summary>
    public class TPlayerGachaPrioritization : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        /// <summary>
        /// GachaReferenceGroupList uses TPrioritizedModelReferenceGroup, the same element type as
        /// TStore.ProductReferenceGroupList.
        /// </summary>
        [ThriftField(2)] public List<TPrioritizedModelReferenceGroup> GachaReferenceGroupList { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public int Quantity { get; set; }
    }
}
