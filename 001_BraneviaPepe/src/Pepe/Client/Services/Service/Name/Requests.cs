// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Game.Config.Name;
using Pepe.Client.Services.Transport.Name;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Name
{
    /// <summary>
    /// Takes no request body and decodes the reply as TGameNameConfig, a type imported from the
    /// Data.Game.Config.Name transport namespace.
    /// </summary>
    public class GameNameConfig : Request<TGameNameConfig, ErrorResponse>
    {
        /// <summary>
        /// Only callbacks are accepted, so every call sends the same empty request.
        /// </summary>
        public GameNameConfig(Action<TGameNameConfig> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGameNameConfig>> successParsedServiceResponseCallback = null)
            : base("Name/GameNameConfig", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Also bodiless; its reply is a TGetPlayerNameStatusResponse.
    /// </summary>
    public class GetPlayerNameStatus : Request<TGetPlayerNameStatusResponse, ErrorResponse>
    {
        public GetPlayerNameStatus(Action<TGetPlayerNameStatusResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetPlayerNameStatusResponse>> successParsedServiceResponseCallback = null)
            : base("Name/GetPlayerNameStatus", successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Declared with a request type, TBuyNameChangeRequest, even though its constructor accepts no
    /// request argument.
    /// </summary>
    public class BuyChangePlayerName : Request<TBuyNameChangeRequest, TBuyNameChangeResponse, ErrorResponse>
    {
        /// <summary>
        /// Passes default(TBuyNameChangeRequest) to the base as the body. That value is null when
        /// the type is a reference type, so every call sends the same default body and the caller
        /// cannot set its fields here.
        /// </summary>
        public BuyChangePlayerName(Action<TBuyNameChangeResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBuyNameChangeResponse>> successParsedServiceResponseCallback = null)
            : base("Name/BuyChangePlayerName", default(TBuyNameChangeRequest), successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
