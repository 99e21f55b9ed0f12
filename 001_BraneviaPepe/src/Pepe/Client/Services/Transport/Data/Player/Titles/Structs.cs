// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Titles
{
    public class TListPlayerTitlesResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerTitles> PlayerTitlesList { get; set; }
    }

    public class TPlayerTitles : ThriftStruct
    {
        [ThriftField(1)] public List<string> AvailableTitles { get; set; }
    }
}
