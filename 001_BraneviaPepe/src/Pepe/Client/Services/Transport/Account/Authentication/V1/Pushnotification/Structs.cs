// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Account.Authentication.V1.Pushnotification
{
    public class TPushNotificationInfoRequest : ThriftStruct
    {
        [ThriftField(1)] public bool Enabled { get; set; }
        [ThriftField(2)] public string PushNotificationToken { get; set; }
    }
}
