// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Config.Asset;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Consumable.Token
{
    /// <summary>
    /// Five behaviours numbered 1 to 5 in alphabetical name order; 0 names none, so
    /// default(TETokenBehaviour) is not a member.
    /// </summary>
    public enum TETokenBehaviour
    {
        PREMIUM_SPIN_REFILL = 1,
        PVE = 2,
        PVP = 3,
        SHIELD = 4,
        SPIN_REFILL = 5,
    }

    /// <summary>
    /// Same layout as TPotion and TCurrency; only Behaviour at id 2 is specific to tokens.
    /// </summary>
    public class TToken : ThriftStruct
    {
        [ThriftField(1)] public Dictionary<TEAssetType, string> AssetsMap { get; set; }
        /// <summary>
        /// An unassigned Behaviour reads 0 and matches no TETokenBehaviour member.
        /// </summary>
        [ThriftField(2)] public TETokenBehaviour Behaviour { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public Dictionary<string, string> LocalizationKeysMap { get; set; }
        [ThriftField(5)] public string Name { get; set; }
        [ThriftField(6)] public short RequiredPlayerLevel { get; set; }
    }
}
