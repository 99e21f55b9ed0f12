// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Account.Social.V1;
using Pepe.Client.Services.Transport.Account.Social.V2;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Account.Social
{
    /// <summary>
    /// Bind, find and unbind come as a trio per platform here. Binding and unbinding answer with
    /// plain TBase, while the find calls name TFindProfileResponse as their success type.
    /// </summary>
    public class AppleGameCenterProfileBind : Request<TBindAppleGameCenterProfileRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// Every constructor in this file passes the base a path literal built from this namespace
        /// below Service and the class name, the request, and three callbacks that default to null.
        /// </summary>
        public AppleGameCenterProfileBind(TBindAppleGameCenterProfileRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/AppleGameCenterProfileBind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Shares TFindProfileResponse with GooglePlayProfileFind, so one
    /// Action&lt;TFindProfileResponse&gt; handler can serve both.
    /// </summary>
    public class AppleGameCenterProfileFind : Request<TFindAppleGameCenterProfileRequest, TFindProfileResponse, ErrorResponse>
    {
        public AppleGameCenterProfileFind(TFindAppleGameCenterProfileRequest request, Action<TFindProfileResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TFindProfileResponse>> successParsedServiceResponseCallback = null)
            : base("Account/Social/AppleGameCenterProfileFind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Same plain TBase success type as the bind call, with its own request struct,
    /// TUnbindAppleGameCenterProfileRequest.
    /// </summary>
    public class AppleGameCenterProfileUnbind : Request<TUnbindAppleGameCenterProfileRequest, TBase, ErrorResponse>
    {
        public AppleGameCenterProfileUnbind(TUnbindAppleGameCenterProfileRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/AppleGameCenterProfileUnbind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The Facebook pair has no find call in this file; bind and unbind both succeed with plain
    /// TBase.
    /// </summary>
    public class FacebookProfileBind : Request<TBindFacebookProfileRequest, TBase, ErrorResponse>
    {
        public FacebookProfileBind(TBindFacebookProfileRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/FacebookProfileBind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class FacebookProfileUnbind : Request<TUnbindFacebookProfileRequest, TBase, ErrorResponse>
    {
        public FacebookProfileUnbind(TUnbindFacebookProfileRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/FacebookProfileUnbind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The GooglePlay trio matches the AppleGameCenter one in types: TBase for bind and unbind, and
    /// TFindProfileResponse for find.
    /// </summary>
    public class GooglePlayProfileBind : Request<TBindGooglePlayProfileRequest, TBase, ErrorResponse>
    {
        public GooglePlayProfileBind(TBindGooglePlayProfileRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/GooglePlayProfileBind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    public class GooglePlayProfileFind : Request<TFindGooglePlayProfileRequest, TFindProfileResponse, ErrorResponse>
    {
        public GooglePlayProfileFind(TFindGooglePlayProfileRequest request, Action<TFindProfileResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TFindProfileResponse>> successParsedServiceResponseCallback = null)
            : base("Account/Social/GooglePlayProfileFind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Its path, Account/Social/GooglePlayProfileUnbind, is a literal, so it stays fixed if the
    /// class is renamed.
    /// </summary>
    public class GooglePlayProfileUnbind : Request<TUnbindGooglePlayProfileRequest, TBase, ErrorResponse>
    {
        public GooglePlayProfileUnbind(TUnbindGooglePlayProfileRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/GooglePlayProfileUnbind", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Of the V2 calls, only BindV2 names a response struct, TBindV2Response.
    /// </summary>
    public class BindV2 : Request<TBindV2Request, TBindV2Response, ErrorResponse>
    {
        public BindV2(TBindV2Request request, Action<TBindV2Response> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBindV2Response>> successParsedServiceResponseCallback = null)
            : base("Account/Social/BindV2", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Takes a single TUnbindV2Request instead of a platform-named struct, and succeeds with plain
    /// TBase.
    /// </summary>
    public class UnbindV2 : Request<TUnbindV2Request, TBase, ErrorResponse>
    {
        public UnbindV2(TUnbindV2Request request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Social/UnbindV2", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
