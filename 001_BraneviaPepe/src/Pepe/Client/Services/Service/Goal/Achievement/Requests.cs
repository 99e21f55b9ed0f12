// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Goals.V1;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Goal.Achievement
{
    /// <summary>
    /// Binds the Goal/Achievement/ClaimAchievement route to the Thrift pair TClaimGoalRequest and
    /// TClaimGoalResponse. ClaimRepeatableGoal uses the same pair, so only the route string
    /// separates the two calls.
    /// </summary>
    public class ClaimAchievement : Request<TClaimGoalRequest, TClaimGoalResponse, ErrorResponse>
    {
        public ClaimAchievement(TClaimGoalRequest request, Action<TClaimGoalResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimGoalResponse>> successParsedServiceResponseCallback = null)
            : base("Goal/Achievement/ClaimAchievement", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
