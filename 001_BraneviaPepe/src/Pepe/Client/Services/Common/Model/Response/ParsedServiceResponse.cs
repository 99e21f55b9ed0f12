using System.Collections.Generic;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;
using Thrift.Collections;
using Thrift.Protocol;

namespace Pepe.Client.Services.Common.Model.Response
{
    /// <summary>
    /// The body of a successful answer: besides the service's own response, the player and
    /// shared models the call changed or removed, and the event leaderboard deltas it caused.
    /// </summary>
    public class ParsedServiceResponse : ThriftStruct
    {
        [ThriftField(2)] public TListPlayerModelsResponse ModifiedPlayerModels { get; set; }
        [ThriftField(3)] public TListSharedModelsResponse ModifiedSharedModels { get; set; }
        [ThriftField(4)] public THashSet<string> RemovedItemsIds { get; set; }
        /// <summary>Score deltas per event leaderboard instance id.</summary>
        [ThriftField(5)] public Dictionary<string, List<int>> EventLeaderboardsDeltas { get; set; }
    }

    public class ParsedServiceResponse<T> : ParsedServiceResponse where T : TBase
    {
        [ThriftField(1)] public T ServiceResponse { get; set; }
    }
}
