// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;

namespace Pepe.Client.Services.Transport.Data.Shared.Item.Crate
{
    /// <summary>
    /// Carries crates shared between players and the requests that assign or discard them.
    /// TSharedCrate reuses TECrateState from the player crate namespace and adds a contest state.
    /// It names the owner and the contestant both by ID and by a TSharedCrateContestant that holds
    /// a bank and its defenders. The list request and the discard response have no fields.
    /// </summary>
    public class TAssignSharedCrateToPlayerBankRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerBankId { get; set; }
        /// <summary>
        /// Despite the Set in its name, this is a List, sent as a Thrift list, so duplicates and
        /// order are kept as given. The player crate assign request uses a THashSet for the same
        /// role.
        /// </summary>
        [ThriftField(2)] public List<string> PlayerCharacterIdSet { get; set; }
        [ThriftField(3)] public string SharedCrateId { get; set; }
    }

    public class TDiscardSharedCrateRequest : ThriftStruct
    {
        [ThriftField(1)] public string SharedCrateId { get; set; }
    }

    public class TDiscardSharedCrateResponse : ThriftStruct
    {
    }

    /// <summary>
    /// Members start at 1, so a freshly constructed crate's ContestState holds 0, which names no
    /// member.
    /// </summary>
    public enum TECrateContestState
    {
        NOT_CONTESTED = 1,
        BEING_CONTESTED = 2,
        CONTEST_WIN = 3,
        REVENGE_AVAILABLE = 4,
        SAFE = 5,
    }

    public class TListSharedCrateRequest : ThriftStruct
    {
    }

    public class TListSharedCrateResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TSharedCrate> SharedCrateList { get; set; }
    }

    public class TSharedCrate : ThriftStruct
    {
        [ThriftField(1)] public TECrateState CrateState { get; set; }
        [ThriftField(2)] public string ItemId { get; set; }
        [ThriftField(3)] public TECrateContestState ContestState { get; set; }
        /// <summary>
        /// ContestantId (4) and ContestantInfo (5) are separate fields, as are OwnerId (7) and
        /// OwnerInfo (8). Nothing here keeps an ID in step with its info struct.
        /// </summary>
        [ThriftField(4)] public string ContestantId { get; set; }
        [ThriftField(5)] public TSharedCrateContestant ContestantInfo { get; set; }
        [ThriftField(6)] public string Id { get; set; }
        [ThriftField(7)] public string OwnerId { get; set; }
        [ThriftField(8)] public TSharedCrateContestant OwnerInfo { get; set; }
        [ThriftField(9)] public long ReadyAtMillis { get; set; }
    }

    public class TSharedCrateContestant : ThriftStruct
    {
        [ThriftField(1)] public string PlayerBankId { get; set; }
        [ThriftField(2)] public List<string> Defenders { get; set; }
    }
}
