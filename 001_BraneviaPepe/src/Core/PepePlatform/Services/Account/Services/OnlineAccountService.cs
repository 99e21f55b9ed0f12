/*
 * Wraps the player-account calls to the platform backend: device registration, credential login,
 * Facebook, Google Play and Game Center login and profile bind/unbind/find, player info and the
 * push-notification token. Each public or private call builds a transport request, wraps it in a
 * service object with a success lambda and an error lambda, and hands it to
 * PepePlatformFacade.Instance().MakeRequest. Results return only through those lambdas. Failed
 * login, registration and bind paths all go through SendErrorCallback, which records the error in
 * _lastError. Initialize must run before any member that reads _mobile, which holds the shared
 * social state.
 */
using System;
using Branevia.Pepe.Core.Mobile.Social;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice.Services;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Account.Authentication;
using Pepe.Client.Services.Service.Account.Player;
using Pepe.Client.Services.Service.Account.Pushnotification;
using Pepe.Client.Services.Service.Account.Social;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Login;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Pushnotification;
using Pepe.Client.Services.Transport.Account.Authentication.V1.Registration;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Account.Social.V1;
using Cymetec;
using UnityEngine;
using ESocialConnectionState = Branevia.Pepe.Core.Mobile.Social.ESocialConnectionState;
using MobileFacade = Branevia.Pepe.Core.PepePlatform.Facade.MobileFacade;
using SocialData = Branevia.Pepe.Core.PepePlatform.Account.SocialData;
using LoginData = Branevia.Pepe.Core.PepePlatform.Account.LoginData;
using DeviceType = Branevia.Pepe.Core.PepePlatform.Services.UserDevice.DeviceType;
using DebugLog = Branevia.Util.DebugLog;
using ELogCategory = Branevia.Util.ELogCategory;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Services
{
    using LoginData = Branevia.Pepe.Core.PepePlatform.Account.LoginData;

    public class OnlineAccountService : Branevia.Pepe.Core.PepePlatform.Account.Services.IOnlineAccountService
    {
        /// <summary>
        /// Holds the most recent mapped error from SendErrorCallback and is overwritten by each
        /// failure; the fire-and-forget social requests log their errors and never set it.
        /// </summary>
        private BaseServiceError _lastError;
        /// <summary>
        /// Resolved in Initialize; holds the social connection state, the SocialLogin flag and the
        /// Google and Apple credential getters used by the social paths below.
        /// </summary>
        private MobileFacade _mobile;

        public OnlineAccountService(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            // Until this runs _mobile is null, so PerformLoginAfterSocial,
            // SetPushNotificationInfo, BindPlayerSocialProfile and every Google or Game Center
            // method would throw a NullReferenceException.
            _mobile = ServiceFactory.Instance.Resolve<MobileFacade>();
            Status = EStatus.Ready;
        }

        public override void AfterInitialize()
        {
        }

        private void SendErrorCallback(ErrorResponse error, Action<BaseServiceError> errorCallback)
        {
            // The raw ErrorResponse is turned into a BaseServiceError under the Account group; the
            // same instance is kept in _lastError, given to the caller and then sent to
            // NotifyCriticalError.
            _lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, error);
            // The caller's callback runs before NotifyCriticalError, so the caller sees the error
            // first; a null errorCallback throws here and the critical notification is skipped.
            errorCallback(_lastError);

            NotifyCriticalError(_lastError);
        }

        private void SocialLoginSuccess(TSocialLoginResponse facebookLoginResponse, SocialData socialData,
            Action<LoginData> onLoginDelegate)
        {
            // The server returns the account credentials, and the caller's socialData is carried
            // over unchanged, so the returned LoginData holds both the backend login and the
            // Facebook identity.
            var loginData = new LoginData
            {
                SocialData = socialData,
                Owner = facebookLoginResponse.Credentials.Owner,
                Login = facebookLoginResponse.Credentials.Login,
                Password = facebookLoginResponse.Credentials.Password,
            };

            onLoginDelegate(loginData);
        }

        public override void GetSocialLogin(SocialData socialData, Action<LoginData> onSucceedCallback, Action<BaseServiceError> onFailedCallback)
        {
            // The Facebook id and access token are sent as stored in socialData; nothing here
            // checks whether they are empty.
            var login = new TFacebookLoginRequest
            {
                Data = new TFacebookCredentials
                {
                    Fbid = socialData.SocialId,
                    FbAccessToken = socialData.AccessToken,
                }
            };

            var request = new FacebookLogin(login,
                response => SocialLoginSuccess(response, socialData, onSucceedCallback),
                error => SendErrorCallback(error, onFailedCallback));

            PepePlatformFacade.Instance().MakeRequest(request);
        }


        private void RegisterNewLoginSuccess(TRegisterResponse obj, Action<LoginData> onLoginCreatedDelegate)
        {
            var credentials = obj.Credentials;
            // Unlike the social login path, SocialData is left at its default, since a freshly
            // registered device account has no social identity yet.
            var loginData = new LoginData
            {
                Owner = credentials.Owner,
                Login = credentials.Login,
                Password = credentials.Password
            };

            onLoginCreatedDelegate(loginData);
        }

        private TEDeviceType GetDeviceType(DeviceType deviceType)
        {
            // Only DeviceType.iOS maps to DT_IOS; every other value, including any type added
            // later, is reported to the server as DT_ANDROID.
            switch (deviceType)
            {
                case DeviceType.iOS:
                    return TEDeviceType.DT_IOS;
                default:
                    return TEDeviceType.DT_ANDROID;
            }
        }

        private static void CheckDeviceIdentification(string caller, DeviceData deviceData)
        {
            // The device counts as unidentifiable only when all three ids are null or empty; for
            // example, an empty platform token and advertising id with a non-empty vendor id
            // passes.
            bool isInvalidDevice = string.IsNullOrEmpty(CymetecPlatform.Instance.DeviceToken) &&
                                   string.IsNullOrEmpty(deviceData.AdvertisingId) &&
                                   string.IsNullOrEmpty(deviceData.DeviceVendorId);
            // This only logs an error; the caller still sends its request with whatever ids are
            // present.
            if (isInvalidDevice)
            {
                Debug.LogErrorFormat("[{0}] Failed to retrieve part of device identification. DeviceData={1}; TitanDeviceToken={2}.",
                    caller, deviceData, CymetecPlatform.Instance.DeviceToken);
            }
        }

        public override void RegisterNewLogin(Action<LoginData> onLoginCreated, Action<BaseServiceError> onLoginCreateFailed)
        {
            // Device info is read fresh on every call rather than cached, so it reflects the
            // DeviceService state at the moment of registration.
            var deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;
            CheckDeviceIdentification("RegisterNewLogin", deviceData);

            var registerRequest = new TRegisterRequest
            {
                DeviceId = deviceData.DeviceUniqueIdentifier,
                DeviceType = GetDeviceType(deviceData.DeviceType),
                AdvertisingId = deviceData.AdvertisingId,
                VendorId = deviceData.DeviceVendorId,
            };

            var registerService = new Register(registerRequest,
                obj => RegisterNewLoginSuccess(obj, onLoginCreated),
                error => SendErrorCallback(error, onLoginCreateFailed));

            PepePlatformFacade.Instance().MakeRequest(registerService);
        }


        private void OnBindSuccess(LoginData loginData, Action<LoginData> onBindSuccess)
        {
            // The success callback gets back the caller's own loginData; the server response is
            // ignored, so no credentials change on bind.
            onBindSuccess(loginData);
        }

        public override void BindSocial(LoginData loginData, Action<LoginData> onBindSuccess, Action<BaseServiceError> onBindFailure)
        {
            var credentials = new TFacebookCredentials
            {
                Fbid = loginData.SocialData.SocialId,
                FbAccessToken = loginData.SocialData.AccessToken
            };
            var request = new TBindFacebookProfileRequest
            {
                SocialCredentials = credentials
            };

            var bindFacebookProfileService = new FacebookProfileBind(request,
                response => OnBindSuccess(loginData, onBindSuccess),
                error => SendErrorCallback(error, onBindFailure));

            PepePlatformFacade.Instance().MakeRequest(bindFacebookProfileService);
        }


        private void OnUnbindSuccess(LoginData loginData, Action<LoginData> onUnbindSuccess)
        {
            // LoginData is a value: the social fields are cleared on this copy, which the callback
            // receives; the caller's own copy keeps them.
            loginData.SocialData.SocialId = string.Empty;
            loginData.SocialData.AccessToken = string.Empty;
            onUnbindSuccess(loginData);
        }

        public override void UnbindSocial(LoginData loginData, Action<LoginData> onUnbindSuccess, Action<BaseServiceError> failureCallback)
        {
            // The same id and token that were bound are sent back, so the caller must pass the
            // LoginData whose SocialData still holds them.
            var credentials = new TFacebookCredentials
            {
                Fbid = loginData.SocialData.SocialId,
                FbAccessToken = loginData.SocialData.AccessToken
            };
            var request = new TUnbindFacebookProfileRequest
            {
                Credentials = credentials
            };

            var unbindFacebookProfileService = new FacebookProfileUnbind(request,
                response => OnUnbindSuccess(loginData, onUnbindSuccess),
                error => SendErrorCallback(error, failureCallback));

            PepePlatformFacade.Instance().MakeRequest(unbindFacebookProfileService);
        }


        private void InternalLoginSuccess(LoginData loginData, Action<LoginData> onLoginDelegate)
        {
            // The caller's callback runs before Initialized is set, so code inside onLoginDelegate
            // still sees the previous Initialized value.
            onLoginDelegate(loginData);
            // Set only on a successful internal, Google Play or Game Center login; failed logins
            // leave it unchanged.
            Initialized = true;
        }

        public override void Login(LoginData loginData, Action<LoginData> onLoginSuccess, Action<BaseServiceError> onLoginFailure)
        {
            // Always takes the credential path; the social-login choice in PerformLoginAfterSocial
            // is not consulted here.
            InternalLogin(loginData, onLoginSuccess, onLoginFailure);
        }

        /// <summary>
        /// Being an iterator, this does nothing until enumerated by a coroutine runner; each yield
        /// return null waits one step while the social state is still Initialized.
        /// </summary>
        private System.Collections.IEnumerator PerformLoginAfterSocial(LoginData loginData, Action<LoginData> onLoginSuccess,
            Action<BaseServiceError> onLoginFailure)
        {
            // Give time to social manager to update the social state
            while (_mobile.ConnectionState == ESocialConnectionState.Initialized)
                yield return null;

            // Google Play login needs both an authenticated social connection and SocialLogin set
            // to true, which BindGooglePlay or BindGameCenter set on success; any other state
            // falls back to credential login.
            if (_mobile.ConnectionState == ESocialConnectionState.Authenticated && _mobile.SocialLogin)
            {
                GoogleLogin(loginData, onLoginSuccess, onLoginFailure);
            }
            else
            {
                InternalLogin(loginData, onLoginSuccess, onLoginFailure);
            }
        }

        private void InternalLogin(LoginData loginData, Action<LoginData> onLoginSuccess, Action<BaseServiceError> onLoginFailure)
        {
            // Device ids are added to the credential request so the server receives the current
            // advertising and vendor ids on each login.
            var deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;
            CheckDeviceIdentification("InternalLogin", deviceData);

            var credentials = new TCredentials
            {
                Login = loginData.Login,
                Owner = loginData.Owner,
                Password = loginData.Password,
            };
            var request = new TInternalLoginRequest
            {
                Data = credentials,
                AdvertisingId = deviceData.AdvertisingId,
                VendorId = deviceData.DeviceVendorId,
            };

            // On success the caller's loginData is passed through as-is; the response object obj
            // is not read.
            var internalLoginService = new InternalLogin(request,
                obj => InternalLoginSuccess(loginData, onLoginSuccess),
                error => SendErrorCallback(error, onLoginFailure));

            // This is the only MakeRequest call here that passes a second argument (true); every
            // other request uses the one-argument form.
            PepePlatformFacade.Instance().MakeRequest(internalLoginService, true);
        }

        public override void Refresh(LoginData loginData, Action onRefreshSuccess, Action<BaseServiceError> onRefreshFailed)
        {
            // Refresh is just a re-login with the stored credentials; the LoginData from the
            // success path is dropped and both callbacks may be null.
            Login(loginData, obj =>
                {
                    // The null checks matter because Login's error path invokes its callback
                    // unguarded; wrapping it here keeps a null onRefreshFailed from throwing.
                    if (onRefreshSuccess != null)
                        onRefreshSuccess();
                },
                err =>
                {
                    if (onRefreshFailed != null)
                        onRefreshFailed(err);
                });
        }

        public override void GetPlayerInfo()
        {
            // An empty TPlayer is sent, so the request carries no filter of its own.
            var playerMessage = new TPlayer();
            var request = new GetPlayer(playerMessage, GetPlayerResponse, GetPlayerError);
            PepePlatformFacade.Instance().MakeRequest(request);
        }

        private void GetPlayerResponse(TGetPlayerResponse response)
        {
            // Subscribers get the server's Player object; if nothing is subscribed the response is
            // discarded.
            if (OnGetPlayerInfo != null)
                OnGetPlayerInfo(response.Player);
        }

        private void GetPlayerError(ErrorResponse response)
        {
            if (OnGetPlayerInfo != null)
                OnGetPlayerInfo(new TPlayer { PlayerName = "Player", PlayerRating = 1 });
        }

        public override void SetPushNotificationInfo()
        {
            // Without a device token there is nothing to register, so no request is sent; the
            // token is read again below for the request body.
            if (string.IsNullOrEmpty(_mobile.GetDeviceToken())) return;

            var request = new TPushNotificationInfoRequest
            {
                Enabled = true,
                PushNotificationToken = _mobile.GetDeviceToken()
            };

            // The outcome is only logged; callers get no callback and _lastError is not touched.
            var pushNotificationInfoService = new PushNotificationInfo(request, infoData =>
                {
                    DebugLog.Message("PushNotificationInfo SUCCESS", ELogCategory.Account);
                }, 
                error =>
                {
                    DebugLog.Error("PushNotificationInfo ERROR: " + error.customError, ELogCategory.Account);
                });

            PepePlatformFacade.Instance().MakeRequest(pushNotificationInfoService);
        }

        public override void BindPlayerSocialProfile()
        {
            // Only the Google Play profile is bound from here; for any state other than
            // Authenticated the call does nothing.
            if (_mobile.ConnectionState == ESocialConnectionState.Authenticated)
            {
                BindGooglePlay();
            }
        }

        private void GoogleLogin(LoginData loginData, Action<LoginData> onLoginSuccess, Action<BaseServiceError> onLoginFailure)
        {
            // Unlike InternalLogin, this path skips CheckDeviceIdentification and sends the ids as
            // they are.
            var deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;

            // The access token and player id are read from _mobile when the request is built, so
            // they must be valid at this moment.
            var credentials = new TGooglePlayCredentials
            {
                GooglePlayAccessToken = _mobile.GetGoogleAccessToken(),
                PlayerId = _mobile.GetGoogleUserId()
            };
            var request = new TGooglePlayLoginRequest
            {
                Data = credentials,
                AdvertisingId = deviceData.AdvertisingId,
                VendorId = deviceData.DeviceVendorId,
            };

            // Shares InternalLoginSuccess with the credential path, so a Google Play login also
            // passes the caller's loginData through and sets Initialized.
            var googlePlayLoginService = new GooglePlayLogin(request,
                obj => InternalLoginSuccess(loginData, onLoginSuccess),
                error => SendErrorCallback(error, onLoginFailure));

            PepePlatformFacade.Instance().MakeRequest(googlePlayLoginService);
        }

        private void BindGooglePlay()
        {
            var credentials = new TGooglePlayCredentials
            {
                GooglePlayAccessToken = _mobile.GetGoogleAccessToken(),
                PlayerId = _mobile.GetGoogleUserId()
            };
            var request = new TBindGooglePlayProfileRequest
            {
                SocialCredentials = credentials
            };

            var googlePlayBindService = new GooglePlayProfileBind(request,
                infoData =>
                {
                    // SocialLogin records whether the bind succeeded; PerformLoginAfterSocial
                    // reads it to decide between Google Play and credential login.
                    _mobile.SocialLogin = true;
                    DebugLog.Message("GooglePlayProfileBind SUCCESS", ELogCategory.Account);
                },
                error =>
                {
                    // A failed bind clears the flag, so the next PerformLoginAfterSocial uses
                    // credential login even when the social connection is authenticated.
                    _mobile.SocialLogin = false;
                    DebugLog.Error("GooglePlayProfileBind ERROR: " + error.customError, ELogCategory.Account);
                });
            
            PepePlatformFacade.Instance().MakeRequest(googlePlayBindService);
        }

        private void UnbindGooglePlay()
        {
            var credentials = new TGooglePlayCredentials
            {
                GooglePlayAccessToken = _mobile.GetGoogleAccessToken(),
                PlayerId = _mobile.GetGoogleUserId()
            };
            var request = new TUnbindGooglePlayProfileRequest
            {
                Credentials = credentials
            };

            // Only logs the outcome; SocialLogin is not changed on either path.
            var googlePlayUnbindService = new GooglePlayProfileUnbind(request,
                infoData =>
                {
                    DebugLog.Message("GooglePlayProfileUnbind SUCCESS", ELogCategory.Account);
                },
                error =>
                {
                    DebugLog.Error("GooglePlayProfileUnbind ERROR: " + error.customError, ELogCategory.Account);
                });

            PepePlatformFacade.Instance().MakeRequest(googlePlayUnbindService);
        }

        private void FindGooglePlay()
        {
            var credentials = new TGooglePlayCredentials
            {
                GooglePlayAccessToken = _mobile.GetGoogleAccessToken(),
                PlayerId = _mobile.GetGoogleUserId()
            };
            var request = new TFindGooglePlayProfileRequest
            {
                Credentials = credentials
            };

            var googlePlayFindService = new GooglePlayProfileFind(request,
                infoData =>
                {
                    // A found profile's name and level are stored on _mobile through
                    // SetRecoverAccountData.
                    _mobile.SetRecoverAccountData(infoData.PlayerName, infoData.PlayerLevel);
                    DebugLog.MessageFormat(ELogCategory.Uncategorized, "GooglePlayProfileFind SUCCESS [{0}] {1}", infoData.PlayerLevel, infoData.PlayerName);
                },
                error =>                
                {
                    // When no profile is found, a new access token is requested and the bind is
                    // attempted inside its callback, after that call completes.
                    _mobile.GenerateNewAccessToken(accessTokenSuccess => 
                    {
                        // BindGooglePlay reads the token from _mobile when it runs, and it runs
                        // whatever value accessTokenSuccess carries.
                        BindGooglePlay();
                        DebugLog.Message("GooglePlayProfileFind ERROR: " + error.customError, ELogCategory.Account);
                    });
                });
            
            PepePlatformFacade.Instance().MakeRequest(googlePlayFindService);
        }

        private void AppleLogin(LoginData loginData, Action<LoginData> onLoginSuccess, Action<BaseServiceError> onLoginFailure)
        {
            var deviceData = ServiceFactory.Instance.Resolve<DeviceService>().DeviceInfo;

            // The Game Center identity is sent as five parts (player id, salt, signature,
            // timestamp and public key URL), all read from _mobile when the request is built.
            var credentials = new TAppleGameCenterCredentials
            {
                PlayerId = _mobile.GetAppleUserId(),
                Salt = _mobile.GetAppleSalt(),
                Signature = _mobile.GetAppleSignature(),
                Timestamp = _mobile.GetAppleTimestamp(),
                PublicKeyUrl = _mobile.GetApplePublicKeyUrl()
            };
            var request = new TAppleGameCenterLoginRequest
            {
                Data = credentials,
                AdvertisingId = deviceData.AdvertisingId,
                VendorId = deviceData.DeviceVendorId,
            };

            // Like GoogleLogin, success goes through InternalLoginSuccess and sets Initialized;
            // failure goes through SendErrorCallback.
            var appleGameCenterLogin = new AppleGameCenterLogin(request,
                obj => InternalLoginSuccess(loginData, onLoginSuccess),
                error => SendErrorCallback(error, onLoginFailure));

            PepePlatformFacade.Instance().MakeRequest(appleGameCenterLogin);
        }

        private void BindGameCenter()
        {
            var credentials = new TAppleGameCenterCredentials
            {
                PlayerId = _mobile.GetAppleUserId(),
                Salt = _mobile.GetAppleSalt(),
                Signature = _mobile.GetAppleSignature(),
                Timestamp = _mobile.GetAppleTimestamp(),
                PublicKeyUrl = _mobile.GetApplePublicKeyUrl()
            };
            var request = new TBindAppleGameCenterProfileRequest
            {
                SocialCredentials = credentials
            };

            var appleGameCenterBindService = new AppleGameCenterProfileBind(request,
                infoData =>
                {
                    // Game Center binding sets the same SocialLogin flag as Google Play, so
                    // PerformLoginAfterSocial cannot tell which provider set it.
                    _mobile.SocialLogin = true;
                    DebugLog.Message("AppleGameCenterProfileBind SUCCESS", ELogCategory.Account);
                },
                error =>
                {
                    _mobile.SocialLogin = false;
                    DebugLog.Error("AppleGameCenterProfileBind ERROR: " + error.customError, ELogCategory.Account);
                });

            PepePlatformFacade.Instance().MakeRequest(appleGameCenterBindService);
        }

        private void UnbindGameCenter()
        {
            var credentials = new TAppleGameCenterCredentials
            {
                PlayerId = _mobile.GetAppleUserId(),
                Salt = _mobile.GetAppleSalt(),
                Signature = _mobile.GetAppleSignature(),
                Timestamp = _mobile.GetAppleTimestamp(),
                PublicKeyUrl = _mobile.GetApplePublicKeyUrl()
            };
            var request = new TUnbindAppleGameCenterProfileRequest
            {
                Credentials = credentials
            };

            // Only logs the outcome; SocialLogin is not changed on either path.
            var appleGameCenterUnbindService = new AppleGameCenterProfileUnbind(request,
                infoData =>
                {
                    DebugLog.Message("AppleGameCenterProfileUnbind SUCCESS", ELogCategory.Account);
                },
                error =>
                {
                    DebugLog.Error("AppleGameCenterProfileUnbind ERROR: " + error.customError, ELogCategory.Account);
                });

            PepePlatformFacade.Instance().MakeRequest(appleGameCenterUnbindService);
        }

        private void FindGameCenter()
        {
            var credentials = new TAppleGameCenterCredentials
            {
                PlayerId = _mobile.GetAppleUserId(),
                Salt = _mobile.GetAppleSalt(),
                Signature = _mobile.GetAppleSignature(),
                Timestamp = _mobile.GetAppleTimestamp(),
                PublicKeyUrl = _mobile.GetApplePublicKeyUrl()
            };
            var request = new TFindAppleGameCenterProfileRequest
            {
                Credentials = credentials
            };

            var appleGameCenterFindService = new AppleGameCenterProfileFind(request,
                infoData =>
                {
                    // As with Google Play, a found profile's name and level are stored on _mobile
                    // for account recovery.
                    _mobile.SetRecoverAccountData(infoData.PlayerName, infoData.PlayerLevel);
                    DebugLog.MessageFormat(ELogCategory.Uncategorized, "AppleGameCenterProfileFind SUCCESS [{0}] {1}", infoData.PlayerLevel, infoData.PlayerName);
                },
                error =>                
                {
                    // Unlike FindGooglePlay, no new token is requested first; the bind is sent
                    // right away with the current Game Center credentials.
                    BindGameCenter();
                    DebugLog.Message("AppleGameCenterProfileFind ERROR: " + error.customError, ELogCategory.Account);
                });
                        
            PepePlatformFacade.Instance().MakeRequest(appleGameCenterFindService);
        }
    }
}
