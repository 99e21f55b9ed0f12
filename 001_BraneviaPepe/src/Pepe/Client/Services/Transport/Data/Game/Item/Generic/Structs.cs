// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Generic
{
    public class TGenericItem : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// DefaultItemReference is a single string, separate from the override list.
        /// </summary>
        [ThriftField(2)] public string DefaultItemReference { get; set; }
        /// <summary>
        /// Each override pairs a list of references with one OverrideItemReference; the struct sets
        /// no rule for which override applies when several name the same reference.
        /// </summary>
        [ThriftField(3)] public List<TGenericItemOverride> GenericItemOverrideList { get; set; }
        [ThriftField(4)] public string Id { get; set; }
        [ThriftField(5)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(6)] public string Name { get; set; }
        [ThriftField(7)] public short RequiredPlayerLevel { get; set; }
    }

    /// <summary>
    /// ApplicableToReferences is a list, so one override can cover many references or none.
    /// </summary>
    public class TGenericItemOverride : ThriftStruct
    {
        [ThriftField(1)] public List<string> ApplicableToReferences { get; set; }
        [ThriftField(2)] public string OverrideItemReference { get; set; }
    }
}
