// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;
using Pepe.Client.Services.Transport.Data.Game.Item.Store;
using Pepe.Client.Services.Transport.Data.Prioritization;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Store
{
    /// <summary>
    /// Describes a player store as the server sends it: banner style and text, asset strings keyed
    /// by TEAssetType, a priority, and product groups built from the prioritization structs.
    /// </summary>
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
        /// <summary>
        /// Because this is a dictionary keyed by TEAssetType, each asset type can hold at most one
        /// string.
        /// </summary>
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string BannerColor { get; set; }
        [ThriftField(3)] public string BannerText { get; set; }
        /// <summary>
        /// TEStoreBanner starts at NONE = 1, so a freshly constructed store's BannerType holds 0,
        /// which is neither NONE nor any other member.
        /// </summary>
        [ThriftField(4)] public TEStoreBanner BannerType { get; set; }
        [ThriftField(5)] public string ClientData { get; set; }
        [ThriftField(6)] public string Id { get; set; }
        [ThriftField(7)] public string ItemId { get; set; }
        [ThriftField(8)] public string Name { get; set; }
        [ThriftField(9)] public int Priority { get; set; }
        [ThriftField(10)] public List<TPrioritizedModelReferenceGroup> ProductReferenceGroupList { get; set; }
        [ThriftField(11)] public int Quantity { get; set; }
        [ThriftField(12)] public TEStoreIdentifier StoreIdentifier { get; set; }
        [ThriftField(13)] public int Version { get; set; }
    }
}
