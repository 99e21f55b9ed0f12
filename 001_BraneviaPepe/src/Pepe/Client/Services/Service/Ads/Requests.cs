// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Ads;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Ads
{
    /// <summary>
    /// Built on the base form with only response and error type arguments. The constructor takes no
    /// request struct and forwards just the path Ads/ClaimAdRewards and the three optional
    /// callbacks, the success ones typed for TClaimAdRewardsResponse.
    /// </summary>
    public class ClaimAdRewards : Request<TClaimAdRewardsResponse, ErrorResponse>
    {
        public ClaimAdRewards(Action<TClaimAdRewardsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimAdRewardsResponse>> successParsedServiceResponseCallback = null)
            : base("Ads/ClaimAdRewards", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
