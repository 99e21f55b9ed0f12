// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Account.Player.V1
{
    /// <summary>
    /// Player account structs: TGetPlayerResponse wraps a TPlayer with name, rating and active
    /// title, and a name change sends the new name and gets back only a Success flag.
    /// </summary>
    public class TGetPlayerResponse : ThriftStruct
    {
        [ThriftField(1)] public TPlayer Player { get; set; }
    }

    public class TPlayer : ThriftStruct
    {
        [ThriftField(1)] public string PlayerName { get; set; }
        [ThriftField(2)] public int PlayerRating { get; set; }
        /// <summary>
        /// ActiveTitle is a plain string here, not a title struct.
        /// </summary>
        [ThriftField(3)] public string ActiveTitle { get; set; }
    }

    public class TPlayerNameChangeRequest : ThriftStruct
    {
        [ThriftField(1)] public string PlayerName { get; set; }
    }

    public class TPlayerNameChangeResponse : ThriftStruct
    {
        [ThriftField(1)] public bool Success { get; set; }
    }
}
