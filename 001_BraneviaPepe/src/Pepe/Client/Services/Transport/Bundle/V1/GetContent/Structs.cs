// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Bundle.V1;
using Pepe.Client.Services.Transport.Bundle.V1.TestContent;

namespace Pepe.Client.Services.Transport.Bundle.V1.GetContent
{
    public class TGetContentRequest : ThriftStruct
    {
        [ThriftField(1)] public string ClientVersion { get; set; }
        [ThriftField(2)] public TEPlatformType PlatformType { get; set; }
    }

    public class TGetContentResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TBundleData> AvailableBundles { get; set; }
    }
}
