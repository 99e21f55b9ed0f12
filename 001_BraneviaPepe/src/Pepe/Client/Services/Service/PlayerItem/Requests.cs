// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Model;
using Pepe.Client.Services.Transport.PlayerModel;
using Pepe.Client.Services.Transport.Simple;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.PlayerItem
{
    /// <summary>
    /// The first of three lookups that all decode to TListPlayerModelsResponse. They differ only in
    /// route and request type, so a handler written for one reply fits all three.
    /// </summary>
    public class ListPlayerModels : Request<TListPlayerModelsRequest, TListPlayerModelsResponse, ErrorResponse>
    {
        /// <summary>
        /// The TListPlayerModelsRequest is handed to the base untouched, and the callbacks default
        /// to null.
        /// </summary>
        public ListPlayerModels(TListPlayerModelsRequest request, Action<TListPlayerModelsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListPlayerModelsResponse>> successParsedServiceResponseCallback = null)
            : base("PlayerItem/ListPlayerModels", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Same reply type as ListPlayerModels, but the body is a TListPlayerModelsByIdsRequest and the
    /// route ends in ListPlayerModelsByIds.
    /// </summary>
    public class ListPlayerModelsByIds : Request<TListPlayerModelsByIdsRequest, TListPlayerModelsResponse, ErrorResponse>
    {
        /// <summary>
        /// The request is required, and the callbacks remain optional.
        /// </summary>
        public ListPlayerModelsByIds(TListPlayerModelsByIdsRequest request, Action<TListPlayerModelsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListPlayerModelsResponse>> successParsedServiceResponseCallback = null)
            : base("PlayerItem/ListPlayerModelsByIds", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The third variant, with a TListPlayerModelsByModelIdsRequest. "ByIds" and "ByModelIds" are
    /// distinct routes and distinct request types, so swapping one class for the other changes what
    /// is sent.
    /// </summary>
    public class ListPlayerModelsByModelIds : Request<TListPlayerModelsByModelIdsRequest, TListPlayerModelsResponse, ErrorResponse>
    {
        /// <summary>
        /// Passes the request and callbacks straight to the base.
        /// </summary>
        public ListPlayerModelsByModelIds(TListPlayerModelsByModelIdsRequest request, Action<TListPlayerModelsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListPlayerModelsResponse>> successParsedServiceResponseCallback = null)
            : base("PlayerItem/ListPlayerModelsByModelIds", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The request type is TUpdatePlayerItemClientDataRequest, named "PlayerItem" while the class
    /// says "PlayerModel". The reply is a TBoolean from the Simple transport namespace rather than
    /// a TBase.
    /// </summary>
    public class UpdatePlayerModelClientData : Request<TUpdatePlayerItemClientDataRequest, TBoolean, ErrorResponse>
    {
        /// <summary>
        /// The success callback receives the TBoolean object itself, not a C# bool.
        /// </summary>
        public UpdatePlayerModelClientData(TUpdatePlayerItemClientDataRequest request, Action<TBoolean> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBoolean>> successParsedServiceResponseCallback = null)
            : base("PlayerItem/UpdatePlayerModelClientData", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Sends a TUpdatePlayerBankDefendersRequest, imported from the bank building data namespace.
    /// Like UpdatePlayerModelClientData, it answers with a TBoolean.
    /// </summary>
    public class UpdatePlayerBankDefenders : Request<TUpdatePlayerBankDefendersRequest, TBoolean, ErrorResponse>
    {
        /// <summary>
        /// The request is required; the callbacks are optional and null by default.
        /// </summary>
        public UpdatePlayerBankDefenders(TUpdatePlayerBankDefendersRequest request, Action<TBoolean> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBoolean>> successParsedServiceResponseCallback = null)
            : base("PlayerItem/UpdatePlayerBankDefenders", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Both the request and the response type parameters are TListSharedModelsResponse.
    /// </summary>
    public class ListSharedModels : Request<TListSharedModelsResponse, TListSharedModelsResponse, ErrorResponse>
    {
        /// <summary>
        /// A caller therefore builds a TListSharedModelsResponse instance to send as the body, and
        /// that same type comes back on success.
        /// </summary>
        public ListSharedModels(TListSharedModelsResponse request, Action<TListSharedModelsResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListSharedModelsResponse>> successParsedServiceResponseCallback = null)
            : base("PlayerItem/ListSharedModels", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
