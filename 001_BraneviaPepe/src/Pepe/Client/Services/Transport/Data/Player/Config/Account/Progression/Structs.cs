// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Config.Account.Progression
{
    /// <summary>
    /// A response wrapper whose single field is the list at id 1; a new instance holds null.
    /// </summary>
    public class TListPlayerAccountProgressionResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerAccountProgression> PlayerAccountProgressionList { get; set; }
    }

    /// <summary>
    /// Level, Quantity, CurrentLevelExperience and TotalExperience are separate i32 fields; nothing
    /// here derives one from another.
    /// </summary>
    public class TPlayerAccountProgression : ThriftStruct
    {
        /// <summary>
        /// ClientData is carried as a single string; this struct does not parse it.
        /// </summary>
        [ThriftField(1)] public string ClientData { get; set; }
        [ThriftField(2)] public int CurrentLevelExperience { get; set; }
        [ThriftField(3)] public string Id { get; set; }
        [ThriftField(4)] public string ItemId { get; set; }
        [ThriftField(5)] public int Level { get; set; }
        [ThriftField(6)] public int Quantity { get; set; }
        [ThriftField(7)] public int TotalExperience { get; set; }
    }
}
