// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Pvp.Component.Revenge
{
    /// <summary>
    /// Describes a revenge item: TPlayerRevenge names the prankster, the bank and crates involved,
    /// and its current TEPlayerRevengeState.
    /// </summary>
    public enum TEPlayerRevengeState
    {
        /// <summary>
        /// Members are numbered 1 to 8 in alphabetical order of their names. Only the numbers
        /// travel in Thrift, so renaming a member leaves the wire unchanged but renumbering one
        /// does not.
        /// </summary>
        Claimed = 1,
        Closed = 2,
        Expired = 3,
        GearsClaimed = 4,
        GearsOpen = 5,
        Idle = 6,
        Open = 7,
        Timer = 8,
    }

    public class TPlayerRevenge : ThriftStruct
    {
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public string CrateId { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public string PlayerBankId { get; set; }
        [ThriftField(6)] public string PranksterId { get; set; }
        [ThriftField(7)] public int PranksterLevel { get; set; }
        [ThriftField(8)] public string PranksterName { get; set; }
        [ThriftField(9)] public int Quantity { get; set; }
        [ThriftField(10)] public TEPlayerRevengeState State { get; set; }
        [ThriftField(11)] public string StolenCrateId { get; set; }
    }
}
