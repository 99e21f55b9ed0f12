// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Account.Authentication.V1.Titan
{
    public class TRegisterTitanTokenRequest : ThriftStruct
    {
        [ThriftField(1)] public string DeviceToken { get; set; }
    }
}
