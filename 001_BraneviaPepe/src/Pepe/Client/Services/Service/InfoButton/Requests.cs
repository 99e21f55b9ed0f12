// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.InfoButton;
using Pepe.Client.Services.Transport.InfoButton.Hash;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.InfoButton
{
    /// <summary>
    /// Wraps four InfoButton reward-info calls on the generic Request base. GetRewardInfo and
    /// GetGachaRewardInfo share both Thrift types and differ only in route. GetProductRewardInfo
    /// takes its own TGetProductRewardInfoRequest yet returns the same TGetRewardInfoResponse.
    /// ListRewardInfo has its own list request and response types. Because constructors only
    /// forward the route, request and optional callbacks, a handler written for
    /// TGetRewardInfoResponse can serve the first three calls.
    /// </summary>
    public class GetRewardInfo : Request<TGetRewardInfoRequest, TGetRewardInfoResponse, ErrorResponse>
    {
        public GetRewardInfo(TGetRewardInfoRequest request, Action<TGetRewardInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetRewardInfoResponse>> successParsedServiceResponseCallback = null)
            : base("InfoButton/GetRewardInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetGachaRewardInfo : Request<TGetRewardInfoRequest, TGetRewardInfoResponse, ErrorResponse>
    {
        /// <summary>
        /// Identical to GetRewardInfo except for the route string, so a request object of the same
        /// shape goes to a different endpoint.
        /// </summary>
        public GetGachaRewardInfo(TGetRewardInfoRequest request, Action<TGetRewardInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetRewardInfoResponse>> successParsedServiceResponseCallback = null)
            : base("InfoButton/GetGachaRewardInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GetProductRewardInfo : Request<TGetProductRewardInfoRequest, TGetRewardInfoResponse, ErrorResponse>
    {
        /// <summary>
        /// Only the request type differs from GetRewardInfo; the callbacks are still typed for
        /// TGetRewardInfoResponse.
        /// </summary>
        public GetProductRewardInfo(TGetProductRewardInfoRequest request, Action<TGetRewardInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TGetRewardInfoResponse>> successParsedServiceResponseCallback = null)
            : base("InfoButton/GetProductRewardInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class ListRewardInfo : Request<TListRewardInfoRequest, TListRewardInfoResponse, ErrorResponse>
    {
        /// <summary>
        /// The list variant sends a TListRewardInfoRequest and returns a TListRewardInfoResponse,
        /// with all callbacks defaulting to null.
        /// </summary>
        public ListRewardInfo(TListRewardInfoRequest request, Action<TListRewardInfoResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TListRewardInfoResponse>> successParsedServiceResponseCallback = null)
            : base("InfoButton/ListRewardInfo", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
