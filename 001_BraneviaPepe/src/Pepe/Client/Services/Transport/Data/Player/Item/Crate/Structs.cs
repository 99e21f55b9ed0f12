// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Crate
{
    /// <summary>
    /// Defines the player crate record, its lifecycle states, and the request that discards a crate
    /// by its PlayerCrateId.
    /// </summary>
    public class TDiscardPlayerCrateRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerCrateId { get; set; }
    }

    /// <summary>
    /// Members start at 1, so a TECrateState property on a freshly constructed struct holds 0,
    /// which names no member. TSharedCrate in the shared crate namespace reuses this enum.
    /// </summary>
    public enum TECrateState
    {
        DISCARDED = 1,
        UNASSIGNED = 2,
        ASSIGNED = 3,
        OPENED = 4,
    }

    public class TPlayerCrate : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public TECrateState CrateState { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public string OwnerId { get; set; }
        [ThriftField(6)] public int Quantity { get; set; }
        [ThriftField(7)] public long ReadyAtMillis { get; set; }
    }
}
