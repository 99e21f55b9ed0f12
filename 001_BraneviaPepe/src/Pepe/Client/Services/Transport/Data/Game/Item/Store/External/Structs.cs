// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Store.External
{
    /// <summary>
    /// Only 1 to 3 are named; the enum's numbers, not its names, travel on the wire.
    /// </summary>
    public enum TEExternalStoreType
    {
        AMAZON_APP_STORE = 1,
        APPLE_APP_STORE = 2,
        GOOGLE_APP_STORE = 3,
    }

    public class TExternalPriceReferences : ThriftStruct
    {
        /// <summary>
        /// Keyed by store type, so each references entry holds at most one SKU and amount per
        /// store.
        /// </summary>
        [ThriftField(1)] public Dictionary<TEExternalStoreType, TSkuLabelAndUsdAmount> ExternalPriceReferencesMap { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string Name { get; set; }
    }

    public class TSkuLabelAndUsdAmount : ThriftStruct
    {
        [ThriftField(1)] public string SkuLabel { get; set; }
        /// <summary>
        /// UsdAmount is an i32; this struct does not fix its unit.
        /// </summary>
        [ThriftField(2)] public int UsdAmount { get; set; }
    }
}
