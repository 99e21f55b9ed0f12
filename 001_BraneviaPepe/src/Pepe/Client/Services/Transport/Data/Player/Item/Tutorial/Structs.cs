// The game server's Thrift structs and enums of this namespace; binary Thrift through Common.ThriftCodec.
using System.Collections.Generic;
using Pepe.Client.Services.Common;

namespace Pepe.Client.Services.Transport.Data.Player.Item.Tutorial
{
    /// <summary>
    /// Lists a player's tutorial steps, each with its begin time, end times and Started and
    /// Completed flags.
    /// </summary>
    public class TListPlayerTutorialStepResponse : ThriftStruct
    {
        [ThriftField(1)] public List<TPlayerTutorialStep> PlayerTutorialStepList { get; set; }
    }

    public class TPlayerTutorialStep : ThriftStruct
    {
        [ThriftField(1)] public string ItemId { get; set; }
        [ThriftField(2)] public long BeginTime { get; set; }
        [ThriftField(3)] public string ClientData { get; set; }
        [ThriftField(4)] public bool Completed { get; set; }
        [ThriftField(5)] public string Id { get; set; }
        [ThriftField(6)] public int Quantity { get; set; }
        /// <summary>
        /// Started and Completed are independent booleans, so all four combinations can be held.
        /// EndTimes is a list of i64 while BeginTime is a single value, so one step can record
        /// several end times.
        /// </summary>
        [ThriftField(7)] public bool Started { get; set; }
        [ThriftField(8)] public List<long> EndTimes { get; set; }
    }
}
