// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Player.Persisted.Battle;
using Pepe.Client.Services.Transport.PlayerModel;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Battlelog
{
    /// <summary>
    /// Wraps two Battlelog server calls by binding each route string and its Thrift request and
    /// response types to the generic Request base. ClaimDefenderReward sends a
    /// TClaimBattleLogRewardRequest and types success only as TBase. ListDefenseLogs accepts any
    /// TBase as its request and returns a TPlayerDefenseLogList.
    /// </summary>
    public class ClaimDefenderReward : Request<TClaimBattleLogRewardRequest, TBase, ErrorResponse>
    {
        public ClaimDefenderReward(TClaimBattleLogRewardRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Battlelog/ClaimDefenderReward", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class ListDefenseLogs : Request<TBase, TPlayerDefenseLogList, ErrorResponse>
    {
        /// <summary>
        /// Any Thrift struct satisfies the TBase request parameter, and the constructor forwards it
        /// unchanged together with the route.
        /// </summary>
        public ListDefenseLogs(TBase request, Action<TPlayerDefenseLogList> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TPlayerDefenseLogList>> successParsedServiceResponseCallback = null)
            : base("Battlelog/ListDefenseLogs", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
