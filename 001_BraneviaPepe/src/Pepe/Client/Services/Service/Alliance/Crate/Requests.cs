// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Alliance.crate;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Alliance.Crate
{
    /// <summary>
    /// The path spells its segment Crate, as this namespace does, while the transport namespace
    /// imported here is spelled crate. The literal, not either namespace, is what the base
    /// receives, along with the request and three optional callbacks.
    /// </summary>
    public class ClaimAllianceCrate : Request<TClaimAllianceCrateRequest, TClaimAllianceCrateResponse, ErrorResponse>
    {
        public ClaimAllianceCrate(TClaimAllianceCrateRequest request, Action<TClaimAllianceCrateResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TClaimAllianceCrateResponse>> successParsedServiceResponseCallback = null)
            : base("Alliance/Crate/ClaimAllianceCrate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
