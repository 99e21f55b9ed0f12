// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Transport.Data.Game.Item.GameTitle;

namespace Pepe.Client.Services.Transport.Data.Game.Item.Title
{
    public class TListGameTitleResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TGameTitle> GameTitleList { get; set; }
    }
}
