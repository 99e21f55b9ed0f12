// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;

namespace Pepe.Client.Services.Transport.Data.Shared.Item.Crate
{
    public class TAssignSharedCrateToPlayerBankRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerBankId { get; set; }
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
    }
}
