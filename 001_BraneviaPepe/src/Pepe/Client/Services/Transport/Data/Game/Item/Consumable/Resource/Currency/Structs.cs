// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Resource.Currency
{
    /// <summary>
    /// The type-specific field CurrencyBehaviour sits at id 2; the other ids match TPotion and
    /// TToken.
    /// </summary>
    public class TCurrency : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// An unassigned CurrencyBehaviour holds 0, which is none of the three members.
        /// </summary>
        [ThriftField(2)] public TECurrencyBehaviour CurrencyBehaviour { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(5)] public string Name { get; set; }
        [ThriftField(6)] public short RequiredPlayerLevel { get; set; }
    }

    /// <summary>
    /// Three behaviours numbered 1 to 3 in alphabetical name order.
    /// </summary>
    public enum TECurrencyBehaviour
    {
        HARD_CURRENCY = 1,
        SOFT_CURRENCY = 2,
        TROPHY = 3,
    }
}
