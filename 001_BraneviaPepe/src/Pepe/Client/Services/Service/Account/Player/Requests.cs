// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Account.Player
{
    /// <summary>
    /// Pairs a name-change request struct with its own response struct; the path follows the
    /// namespace-plus-class-name form used throughout.
    /// </summary>
    public class ChangePlayerName : Request<TPlayerNameChangeRequest, TPlayerNameChangeResponse, ErrorResponse>
    {
        public ChangePlayerName(TPlayerNameChangeRequest request, Action<TPlayerNameChangeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TPlayerNameChangeResponse>> successParsedServiceResponseCallback = null)
            : base("Account/Player/ChangePlayerName", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The request body is a TPlayer struct itself rather than a dedicated request type, while the
    /// success callbacks receive TGetPlayerResponse. The base gets the path, that struct and the
    /// three optional callbacks.
    /// </summary>
    public class GetPlayer : Request<TPlayer, TGetPlayerResponse, ErrorResponse>
    {
        public GetPlayer(TPlayer request, Action<TGetPlayerResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetPlayerResponse>> successParsedServiceResponseCallback = null)
            : base("Account/Player/GetPlayer", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
