// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Leaderboards.Event.Alliance;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Leaderboards.Event.Alliance
{
    /// <summary>
    /// Binds the Leaderboards/Event/Alliance/GetAllianceIndividualContribution route to its
    /// matching Thrift request and response types on the generic Request base. The constructor does
    /// nothing but forward the request and up to three optional callbacks, each defaulting to null,
    /// so every transport detail is left to the base.
    /// </summary>
    public class GetAllianceIndividualContribution : Request<TGetAllianceIndividualContributionRequest, TGetAllianceIndividualContributionResponse, ErrorResponse>
    {
        public GetAllianceIndividualContribution(TGetAllianceIndividualContributionRequest request, Action<TGetAllianceIndividualContributionResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetAllianceIndividualContributionResponse>> successParsedServiceResponseCallback = null)
            : base("Leaderboards/Event/Alliance/GetAllianceIndividualContribution", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
