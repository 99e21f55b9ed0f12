// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.PlayerProfileRequest;
using Pepe.Client.Services.Transport.PlayerProfileResponse;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.PlayerProfile
{
    /// <summary>
    /// A bodiless profile fetch that shares its reply type, TPlayerProfileResponse, with
    /// GetPlayerProfile, so one handler can serve both.
    /// </summary>
    public class GetMyProfile : Request<TPlayerProfileResponse, ErrorResponse>
    {
        /// <summary>
        /// Takes only callbacks, all defaulting to null, so nothing varies from call to call.
        /// </summary>
        public GetMyProfile(Action<TPlayerProfileResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TPlayerProfileResponse>> successParsedServiceResponseCallback = null)
            : base("PlayerProfile/GetMyProfile", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Unlike GetMyProfile, it sends a body: a TPlayerProfileRequest from the PlayerProfileRequest
    /// transport namespace. The reply type comes from the separate PlayerProfileResponse namespace.
    /// </summary>
    public class GetPlayerProfile : Request<TPlayerProfileRequest, TPlayerProfileResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, while the callbacks stay optional.
        /// </summary>
        public GetPlayerProfile(TPlayerProfileRequest request, Action<TPlayerProfileResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TPlayerProfileResponse>> successParsedServiceResponseCallback = null)
            : base("PlayerProfile/GetPlayerProfile", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
