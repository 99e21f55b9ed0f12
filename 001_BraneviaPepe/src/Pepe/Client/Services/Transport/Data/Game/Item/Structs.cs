// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Item
{
    public enum TEItemRarityQualifier
    {
        COMMON = 1,
        RARE = 2,
        UNCOMMON = 3,
        VERY_RARE = 4,
    }

    public class TQuantifiedGameItemReference : ThriftStruct
    {
        [ThriftField(1)] public int ItemAmount { get; set; }
        [ThriftField(2)] public string ItemIdentifier { get; set; }
    }

    public class TQuantifiedGameItemReferenceCurve : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<int, List<TQuantifiedGameItemReference>> PaymentItems { get; set; }
    }
}
