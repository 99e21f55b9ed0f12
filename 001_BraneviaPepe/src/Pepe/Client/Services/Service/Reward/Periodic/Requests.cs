// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Player.Item.Reward.Periodic;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Reward.Periodic
{
    /// <summary>
    /// Declares the one request that asks the server to execute a scheduled periodic reward: the
    /// body is a TExecuteScheduledPeriodicRewardRequest, and a success reply is typed as
    /// TScheduledPeriodicReward and an error reply as ErrorResponse.
    /// </summary>
    public class ExecuteScheduledPeriodicReward : Request<TExecuteScheduledPeriodicRewardRequest, TScheduledPeriodicReward, ErrorResponse>
    {
        /// <summary>
        /// All three callbacks default to null, so a caller passes only the ones it needs; the
        /// route string, body and callbacks go to the base Request unchanged.
        /// </summary>
        public ExecuteScheduledPeriodicReward(TExecuteScheduledPeriodicRewardRequest request, Action<TScheduledPeriodicReward> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TScheduledPeriodicReward>> successParsedServiceResponseCallback = null)
            : base("Reward/Periodic/ExecuteScheduledPeriodicReward", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
