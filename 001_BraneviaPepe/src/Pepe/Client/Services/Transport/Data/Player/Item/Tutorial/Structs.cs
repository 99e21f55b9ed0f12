// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Tutorial
{
    public class TListPlayerTutorialStepResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerTutorialStep> PlayerTutorialStepList { get; set; }
    }

    public class TPlayerTutorialStep : ThriftStruct
    {
        [ThriftField(1)] public string ItemId { get; set; }
    }
}
