// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Name
{
    public class TBuyNameChangeRequest : ThriftStruct
    {
        [ThriftField(1)] public string DesiredName { get; set; }
    }

    public class TBuyNameChangeResponse : ThriftStruct
    {
        [ThriftField(1)] public TEChangeNameResult ChangeNameResult { get; set; }
        [ThriftField(2)] public int CurrentNameChanges { get; set; }
    }

    public enum TEChangeNameResult
    {
        CHANGE_NAME_SUCCESS = 1,
        Unknown = 3,
    }

    public class TGetPlayerNameStatusResponse : ThriftStruct
    {
        [ThriftField(1)] public int CurrentChanges { get; set; }
        [ThriftField(2)] public long FirstNameChangeTimestamp { get; set; }
    }
}
