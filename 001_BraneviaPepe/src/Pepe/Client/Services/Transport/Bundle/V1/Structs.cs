// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.

namespace Pepe.Client.Services.Transport.Bundle.V1
{
    public enum TEPlatformType
    {
        BundleMobileAndroid = 1,
    }
}
