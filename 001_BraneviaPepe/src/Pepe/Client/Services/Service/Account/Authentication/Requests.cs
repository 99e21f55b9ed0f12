// The game server's service requests of this namespace; binary Thrift through Common.ThriftCodec.
using System;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Registration;
using Pepe.Client.Services.Transport.Account.Authentication.V2.Login;
using Thrift.Protocol;

namespace Pepe.Client.Services.Service.Account.Authentication
{
    /// <summary>
    /// Type arguments are request struct, success type and error type. The success type here is
    /// plain TBase, so no concrete response struct is named, and both success callbacks see the
    /// result only as TBase.
    /// </summary>
    public class AppleGameCenterLogin : Request<TAppleGameCenterLoginRequest, TBase, ErrorResponse>
    {
        /// <summary>
        /// The path literal is this namespace below Service, joined with slashes, plus the class
        /// name. Being a plain string, it does not follow a class rename or namespace move. Every
        /// callback defaults to null and is passed to the base unchanged.
        /// </summary>
        public AppleGameCenterLogin(TAppleGameCenterLoginRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/AppleGameCenterLogin", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Of the V1 logins here, only this one names a concrete response struct, TSocialLoginResponse,
    /// as its success type.
    /// </summary>
    public class FacebookLogin : Request<TFacebookLoginRequest, TSocialLoginResponse, ErrorResponse>
    {
        public FacebookLogin(TFacebookLoginRequest request, Action<TSocialLoginResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TSocialLoginResponse>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/FacebookLogin", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Same shape as AppleGameCenterLogin: its own request struct and a success type of plain
    /// TBase.
    /// </summary>
    public class GooglePlayLogin : Request<TGooglePlayLoginRequest, TBase, ErrorResponse>
    {
        public GooglePlayLogin(TGooglePlayLoginRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/GooglePlayLogin", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Also answers with plain TBase; only the request struct and the path differ from
    /// GooglePlayLogin.
    /// </summary>
    public class InternalLogin : Request<TInternalLoginRequest, TBase, ErrorResponse>
    {
        public InternalLogin(TInternalLoginRequest request, Action<TBase> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TBase>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/InternalLogin", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Registration names both ends: TRegisterRequest goes in, and TRegisterResponse reaches the
    /// success callbacks.
    /// </summary>
    public class Register : Request<TRegisterRequest, TRegisterResponse, ErrorResponse>
    {
        public Register(TRegisterRequest request, Action<TRegisterResponse> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TRegisterResponse>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/Register", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// The V2 calls name dedicated request and response structs instead of a plain TBase success
    /// type.
    /// </summary>
    public class LoginV2 : Request<TLoginV2Request, TLoginV2Response, ErrorResponse>
    {
        public LoginV2(TLoginV2Request request, Action<TLoginV2Response> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TLoginV2Response>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/LoginV2", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }

    /// <summary>
    /// Follows the LoginV2 pattern with social types, and its path, like every other path here,
    /// ends in the class name.
    /// </summary>
    public class SocialLoginV2 : Request<TSocialLoginV2Request, TSocialLoginV2Response, ErrorResponse>
    {
        public SocialLoginV2(TSocialLoginV2Request request, Action<TSocialLoginV2Response> successResponseCallback = null, Action<ErrorResponse> errorResponseCallback = null, Action<ParsedServiceResponse<TSocialLoginV2Response>> successParsedServiceResponseCallback = null)
            : base("Account/Authentication/SocialLoginV2", request, successResponseCallback, errorResponseCallback, successParsedServiceResponseCallback) { }
    }
}
