// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;

namespace Pepe.Client.Services.Transport.Account.Authentication.V1.Registration
{
    public class TRegisterRequest : ThriftStruct
    {
        [ThriftField(1)] public string AdvertisingId { get; set; }
        [ThriftField(2)] public string DeviceId { get; set; }
        [ThriftField(3)] public TEDeviceType DeviceType { get; set; }
        [ThriftField(4)] public string VendorId { get; set; }
    }

    public class TRegisterResponse : ThriftStruct
    {
        [ThriftField(1)] public TCredentials Credentials { get; set; }
    }
}
