// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Alliance
{
    /// <summary>
    /// AssetsMap, like every AssetsMap in these structs, is keyed by TEAssetType.
    /// </summary>
    public class TAlliance : ThriftStruct
    {
        /// <summary>
        /// Because Icon and ICON share a value, they address the same entry in this map.
        /// </summary>
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        [ThriftField(2)] public string Id { get; set; }
        [ThriftField(3)] public string Name { get; set; }
        [ThriftField(4)] public List<string> PaletteList { get; set; }
        /// <summary>
        /// RequiredPlayerLevel is a short, so it holds at most 32767.
        /// </summary>
        [ThriftField(5)] public short RequiredPlayerLevel { get; set; }
        [ThriftField(6)] public List<string> SourceList { get; set; }
        [ThriftField(7)] public bool Leader { get; set; }
        /// <summary>
        /// Palette and Source take ids 8 and 9 after Leader, outside the alphabetical order of ids
        /// 1 to 6, as single strings next to PaletteList and SourceList; the struct keeps no link
        /// between the single and list forms.
        /// </summary>
        [ThriftField(8)] public string Palette { get; set; }
        [ThriftField(9)] public string Source { get; set; }
    }
}
