// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Feature.Coppa
{
    public class TListPlayerCoppaFeatureResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerCoppaFeature> PlayerCoppaFeatureList { get; set; }
    }

    public class TPlayerCoppaFeature : ThriftStruct
    {
        [ThriftField(1)] public string Id { get; set; }
    }
}
