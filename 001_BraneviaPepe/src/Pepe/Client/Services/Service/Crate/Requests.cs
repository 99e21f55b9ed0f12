// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Data.Player.Item.Crate;
using Pepe.Client.Services.Transport.Data.Player.Item.Delivery;
using Pepe.Client.Services.Transport.Data.Player.Item.Placeable.Building.Bank;
using Pepe.Client.Services.Transport.Data.Shared.Item.Crate;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Crate
{
    /// <summary>
    /// Wraps six Crate server calls, each a Request subclass that fixes a route under Crate/ and
    /// the Thrift types for body and result. Player-crate and shared-crate calls come in matching
    /// assign and discard pairs, but their result types differ. AssignPlayerCrate and
    /// DiscardSharedCrate return concrete responses, while DiscardPlayerCrate and AssignSharedCrate
    /// report success only as TBase. HandleCrateDelivery accepts any TBase as its body and returns
    /// THandleDeliveriesResponse. Constructors only forward the request and callbacks, so all
    /// transport behaviour lives in the base.
    /// </summary>
    public class AssignPlayerCrate : Request<TAssignPlayerCrateToPlayerBankRequest, TAssignPlayerCrateToPlayerBankResponse, ErrorResponse>
    {
        /// <summary>
        /// The Thrift types carry ToPlayerBank in their names, but the route sent is the shorter
        /// Crate/AssignPlayerCrate.
        /// </summary>
        public AssignPlayerCrate(TAssignPlayerCrateToPlayerBankRequest request, Action<TAssignPlayerCrateToPlayerBankResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TAssignPlayerCrateToPlayerBankResponse>> successParsedServiceResponseCallback = null)
            : base("Crate/AssignPlayerCrate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Success is typed as TBase, so callers get no concrete discard result to read without
    /// casting.
    /// </summary>
    public class DiscardPlayerCrate : Request<TDiscardPlayerCrateRequest, TBase, ErrorResponse>
    {
        public DiscardPlayerCrate(TDiscardPlayerCrateRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Crate/DiscardPlayerCrate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class HandleCrateDelivery : Request<TBase, THandleDeliveriesResponse, ErrorResponse>
    {
        /// <summary>
        /// The request parameter is TBase, so any Thrift struct is accepted as the body. The result
        /// type, THandleDeliveriesResponse, is the only type in this file taken from the Delivery
        /// transport namespace.
        /// </summary>
        public HandleCrateDelivery(TBase request, Action<THandleDeliveriesResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<THandleDeliveriesResponse>> successParsedServiceResponseCallback = null)
            : base("Crate/HandleCrateDelivery", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class AssignSharedCrate : Request<TAssignSharedCrateToPlayerBankRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// Unlike AssignPlayerCrate, this shared-crate variant types its success callback only as
        /// TBase.
        /// </summary>
        public AssignSharedCrate(TAssignSharedCrateToPlayerBankRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Crate/AssignSharedCrate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class DiscardSharedCrate : Request<TDiscardSharedCrateRequest, TDiscardSharedCrateResponse, ErrorResponse>
    {
        public DiscardSharedCrate(TDiscardSharedCrateRequest request, Action<TDiscardSharedCrateResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TDiscardSharedCrateResponse>> successParsedServiceResponseCallback = null)
            : base("Crate/DiscardSharedCrate", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class ListSharedCrates : Request<TListSharedCrateRequest, TListSharedCrateResponse, ErrorResponse>
    {
        /// <summary>
        /// Sends a TListSharedCrateRequest and types success as TListSharedCrateResponse; like
        /// every constructor here, all three callbacks default to null.
        /// </summary>
        public ListSharedCrates(TListSharedCrateRequest request, Action<TListSharedCrateResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListSharedCrateResponse>> successParsedServiceResponseCallback = null)
            : base("Crate/ListSharedCrates", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
