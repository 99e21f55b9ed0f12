// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Mission.Action
{
    /// <summary>
    /// Lists a player's actions, each tying a PlayerCharacterId to an ItemId with start and
    /// completion times.
    /// </summary>
    public class TListPlayerActionResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerAction> PlayerActionList { get; set; }
    }

    public class TPlayerAction : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        /// <summary>
        /// CompleteMillis (ID 2) and StartMillis (ID 7) are independent i64 fields, and nothing
        /// here checks that completion comes after start.
        /// </summary>
        [ThriftField(2)] public long CompleteMillis { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public string PlayerCharacterId { get; set; }
        [ThriftField(6)] public int Quantity { get; set; }
        [ThriftField(7)] public long StartMillis { get; set; }
    }
}
