/*
 * Wraps the client's account requests: password login, social login, bind, unbind and player-name
 * change. Each one is built from the current DeviceData and sent through PepePlatformFacade with
 * success and failure delegates. Both login paths end in LoginSuccess, which rebuilds LoginData
 * and PlayerInfo from the reply, tracks the elapsed time and hands the access token key to the
 * caller. It then sends a separate GetPlayer request that fills in the title id. Login failures go
 * through SendErrorCallback, which lets the caller absorb three custom error types before falling
 * back to a critical error, while bind and unbind failures are only logged and reported as false.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Social;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice.Services;
using Branevia.Pepe.Core.Storage;
using Branevia.Util;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Account.Authentication;
using Pepe.Client.Services.Service.Account.Player;
using Pepe.Client.Services.Service.Account.Social;
using Pepe.Client.Services.Service.Inventory.Character;
using Pepe.Client.Services.Transport.Account.Authentication.V1;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Registration;
using Pepe.Client.Services.Transport.Account.Authentication.V2.Login;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Account.Social.V1;
using Pepe.Client.Services.Transport.Account.Social.V2;
using Pepe.Client.Services.Transport.error;
using UnityEngine;
using DeviceType = Branevia.Pepe.Core.PepePlatform.Services.UserDevice.DeviceType;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Services
{
    public class AccountService
    {
        /// <summary>
        /// iOS maps to IOS, and every other value, not only Android, maps to ANDROID.
        /// </summary>
        private static TEDeviceType GetDeviceType(DeviceType deviceType)
		{
            switch (deviceType)
            {
                case DeviceType.iOS:
                    return TEDeviceType.IOS;
                case DeviceType.Android:
                    return TEDeviceType.ANDROID;
                default:
                    return TEDeviceType.ANDROID;
            }
		}
		
		/// <summary>
		/// Uses the same mapping as GetDeviceType for the social platform field, so any device that
		/// is not iOS is sent as ANDROID.
		/// </summary>
		private static TESocialPlatform GetSocialPlatform(DeviceType deviceType)
		{
            switch (deviceType)
            {
                case DeviceType.iOS:
                    return TESocialPlatform.IOS;
                case DeviceType.Android:
                    return TESocialPlatform.ANDROID;
                default:
                    return TESocialPlatform.ANDROID;
            }
		}

	    /// <summary>
	    /// Logs an error only when all three identifiers are empty: the platform device token and
	    /// both the advertising and vendor ids. If any one of them is present, nothing is logged.
	    /// It never stops the request, and both callers go on to send it either way.
	    /// </summary>
	    private static void CheckDeviceIdentification(string caller, DeviceData deviceData)
	    {
		    var titanDevice           = Cymetec.CymetecPlatform.Instance.DeviceToken;
		    var isTitanDeviceMissing  = string.IsNullOrEmpty(titanDevice);
		    var isAdvIdMissing = string.IsNullOrEmpty(deviceData.AdvertisingId);
		    var isVendorIdMissing = string.IsNullOrEmpty(deviceData.DeviceVendorId);
		    if (isTitanDeviceMissing && isAdvIdMissing && isVendorIdMissing)
		    {
			    Debug.LogErrorFormat("[{0}] Failed to retrieve part of device identification. DeviceData={1}; TitanDeviceToken={2}.",
			                    caller, deviceData.ToString(), titanDevice);
		    }
	    }
	    
		/// <summary>
		/// onLoginSuccess receives the LoginData rebuilt from the reply, the player profile and the
		/// access token key. onLoginFailure is offered only the three custom error types checked in
		/// SendErrorCallback, and it returns true when it has dealt with one.
		/// </summary>
		public void Login(LoginData loginData, Action<LoginData, PlayerInfo, string> onLoginSuccess, Func<TECustomErrorType, bool> onLoginFailure)
		{
            DeviceData deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;
            CheckDeviceIdentification("Login", deviceData);
            // Taken before the request is built, so the time tracked in LoginSuccess covers the
            // whole round trip.
            DateTime analyticsStartTime = DateTime.Now;

            // Credentials are attached only when Owner is set, and with a null Owner the field is
            // null and no login or password is sent. Missing advertising and vendor ids are
            // replaced here with a single space, whereas SocialLogin passes them on as null.
            TLoginV2Request request = new TLoginV2Request 
			{ 
#pragma warning disable 612
				Credentials = (loginData.Owner != null) ? new TCredentials 
				{ 
					Login = loginData.Login, 
					Owner = loginData.Owner, 
					Password = loginData.Password 
				} : null,
#pragma warning restore 612
				DeviceId = deviceData.DeviceUniqueIdentifier,
				DeviceType = GetDeviceType(deviceData.DeviceType),
                AdvertisingId = deviceData.AdvertisingId ?? " ",
                VendorId = deviceData.DeviceVendorId ?? " ",
                TimezoneOffset = GetTimeZone(),
				TitanToken = deviceData.TitanToken
			};

            // Both delegates capture analyticsStartTime and the caller's callbacks, and "Login" is
            // the analytics tag passed on to LoginSuccess.
            Action<TLoginV2Response> success = delegate(TLoginV2Response obj) { LoginSuccess(obj.Credentials, obj.SocialProfile, obj.Bound, obj.AccessToken, "Login", analyticsStartTime, onLoginSuccess); };
			Action<ErrorResponse> failure = delegate(ErrorResponse error) { SendErrorCallback(error, onLoginFailure); };

			var service = new LoginV2(request, success, failure);
			PepePlatformFacade.Instance().MakeRequest(service, autoAuthToken: true);
		}

		/// <summary>
		/// Follows the same flow as Login, but authenticates with social credentials.
		/// socialCredentials must not be null and every key must be one that
		/// ThriftSicialCredentialType knows; otherwise GetThriftCredentials throws before anything
		/// is sent.
		/// </summary>
		public void SocialLogin(Dictionary<ESocialCredentialParmType, string> socialCredentials, Action<LoginData, PlayerInfo, string> onLoginSuccess, Func<TECustomErrorType, bool> onLoginFailure)
		{
            DeviceData deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;
            CheckDeviceIdentification("SocialLogin", deviceData);
            DateTime analyticsStartTime = DateTime.Now;

            // Unlike Login, null advertising and vendor ids go out unchanged. Platform is derived
            // from the same device type as DeviceType.
            TSocialLoginV2Request request = new TSocialLoginV2Request 
			{			
				DeviceId = deviceData.DeviceUniqueIdentifier,				
				DeviceType = GetDeviceType(deviceData.DeviceType),								
				AdvertisingId = deviceData.AdvertisingId,
				VendorId = deviceData.DeviceVendorId,
                TimezoneOffset = GetTimeZone(),
				Platform = GetSocialPlatform(deviceData.DeviceType),  
				SocialCredentials = GetThriftCredentials(socialCredentials),
				TitanToken = deviceData.TitanToken
			};

            Action<TSocialLoginV2Response> success = delegate(TSocialLoginV2Response obj) { LoginSuccess(obj.Credentials, obj.SocialProfile, obj.Bound, obj.AccessToken, "SocialLogin", analyticsStartTime, onLoginSuccess); };
			Action<ErrorResponse> failure = delegate(ErrorResponse error) { SendErrorCallback(error, onLoginFailure); };

			var service = new SocialLoginV2(request, success, failure);			
			PepePlatformFacade.Instance().MakeRequest(service, autoAuthToken: true);
		}
				
		/// <summary>
		/// Decides whether a login failure goes back to the caller or becomes critical. Only a code
		/// 299 response has its customError inspected, and only three types reach the callback,
		/// whose return value then decides. A 299 with any other type, a null callback, or a
		/// callback returning false all end in ClientServices.CriticalError with an Account-group
		/// service error.
		/// </summary>
		private void SendErrorCallback(ErrorResponse error, Func<TECustomErrorType, bool> callback)
		{
            bool errorHandled = false;
            // Because the null check sits here, a null onLoginFailure sends every error down the
            // critical path.
            if (error.Code == 299 && callback != null)
            {
                if (error.customError.Type == TECustomErrorType.USER_TITAN_DEVICE_ALREADY_REGISTERED || 
                    error.customError.Type == TECustomErrorType.USER_TITAN_ALREADY_BOUND ||
                    error.customError.Type == TECustomErrorType.USER_TITAN_ALREADY_LOGIN)
                {
                    errorHandled = callback.Invoke(error.customError.Type);
                }
            }
            
            if(!errorHandled) 
            {
                var serviceError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, error);
                var clientServices = ServiceFactory.Instance.Resolve<ClientServices>();
                clientServices.CriticalError(null, serviceError);
            }
		}

        /// <summary>
        /// Shared success path for both login kinds. onLoginDelegate runs before GetPlayerTitle
        /// sends its request, so AccountSystem.Instance.PlayerInfo.TitleId is only updated later,
        /// when the GetPlayer reply arrives.
        /// </summary>
        private void LoginSuccess(TCredentials credentials, TSocialProfile socialProfile, bool bound, global::Pepe.Client.Services.Transport.Account.Authentication.V1.Login.TAccessToken accessToken, string analyticsTag, DateTime startTime, Action<LoginData, PlayerInfo, string> onLoginDelegate)
        {
            // Built from the response's credentials, not the request's, so the caller gets
            // whatever the server returned.
            LoginData loginData = new LoginData
            {
                Login = credentials.Login,
                Owner = credentials.Owner,
                Password = credentials.Password,
                SocialLoginBound = bound
            };

            PlayerInfo playerInfo = new PlayerInfo(socialProfile);
            // Example: a start at 10:00:00.000 and a reply at 10:00:01.250 give 1.25 s, which is
            // tracked under the tag.
            TimeSpan timeSpent = DateTime.Now - startTime;
            AnalyticsManager.Instance.TrackAuthenticationInternalLogin(timeSpent, analyticsTag);
            onLoginDelegate(loginData, playerInfo, accessToken.Key);
            GetPlayerTitle();
        }

        /// <summary>
        /// Fetches the player record and copies its ActiveTitle into the shared AccountSystem
        /// player info. Only a success handler is given, and MakeRequest gets false as its second
        /// argument, unlike the login requests.
        /// </summary>
        private void GetPlayerTitle()
        {
            DateTime analyticsStartTime = DateTime.Now;
            var getPlayerRequest = new GetPlayer(new TPlayer(), p =>
            {
                AnalyticsManager.Instance.TrackGetPlayerRequest(DateTime.Now - analyticsStartTime, "GetPlayer");
                AccountSystem.Instance.PlayerInfo.TitleId = p.Player.ActiveTitle;
            });

            PepePlatformFacade.Instance().MakeRequest(getPlayerRequest, false);
        }

        /// <summary>
        /// The local "player name set" flag is saved before the request goes out and is not undone
        /// if the request fails. The callback reflects only the server outcome.
        /// </summary>
        public void ChangePlayerName(String playerName, Action<bool> callback)
        {
            var dataProvider = ServiceFactory.Instance.Resolve<IClientDataStorage>().AccountDataProvider;
            dataProvider.SavePlayerNameSet();

            var changePlayerName = new ChangePlayerName(
                new TPlayerNameChangeRequest()
                {
                    PlayerName = playerName
                },
                p =>
                {
                    callback(true);
                },
                p =>
                {
                    callback(false);
                }
            );

            PepePlatformFacade.Instance().MakeRequest(changePlayerName);
        }

        /// <summary>
        /// Unbinds the given social credentials for the current device's platform. The callback
        /// gets true on success, or false after the error has been logged.
        /// </summary>
        public void Unbind(Dictionary<ESocialCredentialParmType, string> credentials, Action<bool> callback)
        {	
			DeviceData deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;
			
            var unbindRequest = new UnbindV2(
				new TUnbindV2Request {
					Platform = GetSocialPlatform(deviceData.DeviceType),            	
					SocialCredentials = GetThriftCredentials(credentials)
				},     
				p =>
                {
                    callback(true);
                },
                p =>
                {
				    OnUnbindError(p, callback);
                }
            );

            PepePlatformFacade.Instance().MakeRequest(unbindRequest);
        }
		
		/// <summary>
		/// The error details reach only the log; the caller just sees false.
		/// </summary>
		private void OnUnbindError(ErrorResponse response, Action<bool> callback)
		{
			Debug.LogError(GetErrorStr("Unbind", response));
			callback(false);
		}

        /// <summary>
        /// force is passed through unchanged. On a reply, the callback receives the response's
        /// Success flag rather than a fixed true, so a successful request can still report false.
        /// </summary>
        public void Bind(Dictionary<ESocialCredentialParmType, string> credentials, bool force, Action<bool, LoginData, PlayerInfo> callback)
        {
            var deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;
            var bindRequest = new BindV2(
				new TBindV2Request
            	{
					Force = force,					
					SocialCredentials = GetThriftCredentials(credentials),
					Platform = GetSocialPlatform(deviceData.DeviceType)					
            	}, 
                p =>
                {
					OnBindSuccess(p, callback);                    
                },
                p =>
                {
					OnBindError(p, callback);                    
                }
            );

            PepePlatformFacade.Instance().MakeRequest(bindRequest);
        }

	    /// <summary>
	    /// Credentials and profile are each optional in the reply, and a missing one becomes null
	    /// in the callback regardless of Success. SocialLoginBound mirrors Success.
	    /// </summary>
	    private void OnBindSuccess(TBindV2Response obj, Action<bool, LoginData, PlayerInfo> callback)
	    {
		    var loginData = (obj.Credentials == null)
			    ? null
			    : new LoginData
			    {
				    Login             = obj.Credentials.Login,
				    Owner             = obj.Credentials.Owner,
				    Password          = obj.Credentials.Password,
				    SocialLoginBound  = obj.Success,
			    };

		    var playerInfo = (obj.SocialProfile == null) ? null : new PlayerInfo(obj.SocialProfile);
		    callback(obj.Success, loginData, playerInfo);
	    }
	    
	    /// <summary>
	    /// The two data arguments are always null on error.
	    /// </summary>
	    private void OnBindError(ErrorResponse response, Action<bool, LoginData, PlayerInfo> callback)
		{
			Debug.LogError(GetErrorStr("Bind", response));
			callback(false, null, null);
		}
	    
		/// <summary>
		/// Example: tag "Bind" with code 299 gives "[Login][Bind] error : " followed by the custom
		/// type as an integer, " - " and its Info. Any other code, for example 404, gives
		/// "[Login][Bind] error : 404".
		/// </summary>
		private static string GetErrorStr(string tag, ErrorResponse response)
		{			
			var retVal = $"[Login][{tag}] error : ";
			if (response.Code == 299)
			{
				retVal += $"{(int) response.customError.Type} - {response.customError.Info}";
			}
			else
			{
				retVal += response.Code;
			}
			return retVal;
		}		
		
		/// <summary>
		/// TimeSpan.Hours keeps only the hour part of the offset, so a +05:30 zone yields 5 and a
		/// -03:30 zone yields -3.
		/// </summary>
		private static int GetTimeZone()
		{
			return DateTimeOffset.Now.Offset.Hours;
		}

        /// <summary>
        /// Copies each entry with its key translated and its value unchanged. A null dictionary
        /// throws at the foreach, and an empty one gives an empty result. Each source key maps to a
        /// distinct target, so Add cannot meet a duplicate.
        /// </summary>
        private static Dictionary<TESocialCredentialParameterType, string> GetThriftCredentials(Dictionary<ESocialCredentialParmType, string> credentials)
        {
            Dictionary<TESocialCredentialParameterType, string> retVal = new Dictionary<TESocialCredentialParameterType, string>();
            foreach (var entry in credentials)
            {
                retVal.Add(ThriftSicialCredentialType(entry.Key), entry.Value);
            }
            return retVal;
        }
        
        /// <summary>
        /// Translates each credential kind one to one. PlayerId is sent as GamecenterPlayerId
        /// whichever platform supplied it, and any value outside the six listed cases throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static TESocialCredentialParameterType ThriftSicialCredentialType(ESocialCredentialParmType type)
        {
            switch (type)
            {
                case ESocialCredentialParmType.GameCenterPublicKeyUrl:
                    return TESocialCredentialParameterType.GamecenterPublicKeyUrl;
                    
                case ESocialCredentialParmType.GameCenterSalt:
                    return TESocialCredentialParameterType.GamecenterSalt;
                    
                case ESocialCredentialParmType.GameCenterSignature:
                    return TESocialCredentialParameterType.GamecenterSignature;
                    
                case ESocialCredentialParmType.GameCenterTimestamp:
                    return TESocialCredentialParameterType.GamecenterTimestamp;
                    
                case ESocialCredentialParmType.GooglePlayAccessToken:
                    return TESocialCredentialParameterType.GoogleplayAccessToken;
                    
                case ESocialCredentialParmType.PlayerId:
                    return TESocialCredentialParameterType.GamecenterPlayerId;

                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
        
    }
}
