// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.ReverseLookup
{
    public class TGetReverseLookupTargetsRequest : ThriftStruct
    {
        [ThriftField(1)] public List<string> RequestedModels { get; set; }
    }

    public class TReverseLookupResult : ThriftStruct
    {
        [ThriftField(1)] public List<string> RelatedModels { get; set; }
        [ThriftField(2)] public TReverseLookupTarget ReverseLookupTarget { get; set; }
    }

    public class TReverseLookupSearchResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TReverseLookupResult> Results { get; set; }
    }

    public class TReverseLookupTarget : ThriftStruct
    {
        [ThriftField(1)] public string DeepLink { get; set; }
        [ThriftField(2)] public string IconUrl { get; set; }
        [ThriftField(3)] public string LocalizedDescription { get; set; }
        [ThriftField(4)] public string LocalizedTitle { get; set; }
        [ThriftField(5)] public string Id { get; set; }
    }
}
