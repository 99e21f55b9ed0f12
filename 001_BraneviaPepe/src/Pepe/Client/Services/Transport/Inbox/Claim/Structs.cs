// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Inbox.Claim
{
    public class TClaimPlayerInboxMessageRequest : ThriftStruct
    {
        [ThriftField(1)] public string MessageId { get; set; }
    }

    public class TClaimPlayerInboxMessageResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ModifiedItems { get; set; }
    }
}
