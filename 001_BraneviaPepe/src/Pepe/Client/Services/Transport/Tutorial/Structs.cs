// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Utils;

namespace Pepe.Client.Services.Transport.Tutorial
{
    public class TCompleteStepRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerTutorialStepIdentifier { get; set; }
        [ThriftField(2)] public int SubstepId { get; set; }
    }

    public class TCompleteStepResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TItemDrop> ItemDrops { get; set; }
    }

    public class TStartStepRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerTutorialStepIdentifier { get; set; }
    }
}
