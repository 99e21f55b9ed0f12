/*
 * Signs in to Google Play Games and reports progress through _connectionState. Init starts only
 * from None, and the public Authenticate configures and activates the platform, then runs a
 * coroutine that starts the sign-in and polls every frame until Authenticated or until _timeout
 * seconds pass. A successful sign-in is followed by a request for a fresh server auth code, and
 * that token decides between Authenticated and Initialized. _time is shared by the coroutine and
 * both platform callbacks; once it passes _timeout, late callbacks return without touching state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Services.Account.Services;
using Branevia.Util;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Branevia.Pepe.Core.PepePlatform.Services.Account.Social
{
    public class SocialProfileGooglePlay : ISocialProfile
    {
        private ESocialConnectionState _connectionState;

        /// <summary>
        /// Measured in seconds against _time, which adds up Time.deltaTime, so it follows the
        /// game's time scale.
        /// </summary>
        private const int _timeout = 5;
        /// <summary>
        /// Reset to 0 at each sign-in attempt and again when the auth-code request starts, so the
        /// five-second window restarts at that point.
        /// </summary>
        private float _time;
        
        #region Public methods

        public ESocialConnectionState ConnectionState { get { return _connectionState; } }

        /// <summary>
        /// Each read asks the platform for the current server auth code; nothing is cached here.
        /// </summary>
        public string AuthToken { get { return PlayGamesPlatform.Instance.GetServerAuthCode(); } }

        public string AccountName { get { return PlayGamesPlatform.Instance.GetUserDisplayName(); } }

        public string UserId { get { return PlayGamesPlatform.Instance.GetUserId(); } }

        /// <summary>
        /// Follows this class's own state, whereas ReportAchievement and GetSocialCredentials ask
        /// the platform's IsAuthenticated instead.
        /// </summary>
        public bool IsAuthenticated { get { return (_connectionState == ESocialConnectionState.Authenticated); } }

        public bool AchievementsEnabled { get { return true; } }

        public void Init()
        {
            // Any call after the first is ignored, even if the first ended in failure. Later
            // sign-ins go through Authenticate or GenerateNewAccessToken.
            if (_connectionState != ESocialConnectionState.None)
            {
                return;
            }

            _connectionState = ESocialConnectionState.Initializing;

            // Platform not supported
            if (!PlatformUtils.Supported)
            {
                // On an unsupported platform the profile is marked Initialized without signing in,
                // so anyone polling sees a finished, unauthenticated profile.
                _connectionState = ESocialConnectionState.Initialized;
                return;
            }

            Authenticate();
        }

        /// <summary>
        /// Rebuilds the client configuration and reactivates the platform on every call, then
        /// starts a new timed sign-in with no callback.
        /// </summary>
        public void Authenticate()
        {
            var builder = new PlayGamesClientConfiguration.Builder()
                .RequestServerAuthCode(false);

            PlayGamesPlatform.InitializeInstance(builder.Build());
            PlayGamesPlatform.Activate();
            
            EventProxy.StartCoroutine(AuthenticateWithTimeout());
        }
        
        public void GenerateNewAccessToken(Action<string> callback)
        {
            EventProxy.StartCoroutine(ReAuthenticate(callback));
        }

        /// <summary>
        /// Skipped silently when the platform is not signed in, and failures are only logged.
        /// Progress 100 counts as a full unlock in the Social API.
        /// </summary>
        public void ReportAchievement(string achievementId)
        {
            if (PlayGamesPlatform.Instance.IsAuthenticated())
            {
                Action<bool> callback = delegate(bool success)
                {
                    if (!success)
                    {
                        Debug.LogErrorFormat("[SocialProfileGooglePlay::ReportAchievement] Failure reporting achievement \"{0}\"", achievementId);
                    }
                };

                UnityEngine.Social.ReportProgress(achievementId, 100, callback);
            }
        }

        public void ShowAchievementUI()
        {
            UnityEngine.Social.ShowAchievementsUI();
        }
        
        #endregion

        /// <summary>
        /// Polls once per frame until Authenticated. If the time runs out it drops back to
        /// Initialized, a caller still waiting gets an empty token, and late callbacks are then
        /// ignored.
        /// </summary>
        private IEnumerator AuthenticateWithTimeout(Action<string> callback = null)
        {
			Authenticate(callback);
            // After a failed sign-in the state is already Initialized, so the loop keeps polling
            // until the timeout. At that point the Authenticating check fails, and the callback,
            // which already got an empty string, is not called again.
            while (_connectionState != ESocialConnectionState.Authenticated)
            {
                yield return null;
                _time += Time.deltaTime;
                if (_time > _timeout)
                {
                    // A caller still waiting on sign-in or the token is told of the failure as a
                    // failed sign-in tells it, with an empty string.
                    if (_connectionState == ESocialConnectionState.Authenticating && callback != null)
                    {
                        callback(string.Empty);
                    }
                    _connectionState = ESocialConnectionState.Initialized;
                    yield break;
                }
            }
        }

        /// <summary>
        /// Marks the attempt Authenticating and resets the timer before calling the platform, so
        /// the coroutine's first check sees a fresh window.
        /// </summary>
        private void Authenticate(Action<string> callback)
        {            
            _connectionState = ESocialConnectionState.Authenticating;
            _time = 0;
			
            PlayGamesPlatform.Instance.Authenticate(delegate (bool success)
            {                
                // A reply after the timeout is dropped, because the coroutine has already set
                // Initialized and told the caller.
                if (_time > _timeout)
                {
                    return;
                }
                
                if (success)
                {                    
                    // Sign-in success
                    RefreshAuthToken(callback);
                }
                else
                {                    
                    _connectionState = ESocialConnectionState.Initialized;
                    if (callback != null)
                    {                        
                        callback(string.Empty);
                    }
                }
            
            });
        }

        /// <summary>
        /// Runs only after a successful sign-in, and the state stays Authenticating until the token
        /// arrives. A null or empty token counts as failure, and the callback still gets the token
        /// exactly as received.
        /// </summary>
        private void RefreshAuthToken(Action<string> callback)
        {
            _time = 0;
            
            PlayGamesPlatform.Instance.GetAnotherServerAuthCode(true, 
                delegate(string token)
            {                
                if (_time > _timeout)
                {
                    return;
                }
                
                if (string.IsNullOrEmpty(token))
                {
                    _connectionState = ESocialConnectionState.Initialized;
                }
                else
                {
                    _connectionState = ESocialConnectionState.Authenticated;
                }

                if (callback != null)
                {                    
                    callback(token);
                }
            });
        }

        /// <summary>
        /// Waits one frame after signing out before the timed sign-in. Yielding the nested
        /// enumerator runs it to completion inside this coroutine.
        /// </summary>
        private IEnumerator ReAuthenticate(Action<string> callback)
        {
            SignOut();
            yield return null;
            yield return AuthenticateWithTimeout(callback);
        }

        /// <summary>
        /// Resets the state but not _time.
        /// </summary>
        private void SignOut()
        {
            PlayGamesPlatform.Instance.SignOut();
            _connectionState = ESocialConnectionState.Initialized;
        }

        /// <summary>
        /// When the platform is not signed in, a new sign-in starts in the background and null is
        /// returned at once, so the caller must try again later. Otherwise PlayerId and
        /// GooglePlayAccessToken are read fresh from the platform.
        /// </summary>
        public Dictionary<ESocialCredentialParmType, string> GetSocialCredentials()
        {
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                Authenticate();
                return null;
            }
            Dictionary<ESocialCredentialParmType, string> retVal = new Dictionary<ESocialCredentialParmType, string> {
                {ESocialCredentialParmType.PlayerId, UserId },
                {ESocialCredentialParmType.GooglePlayAccessToken, AuthToken}
            };
            return retVal;
        }
    }
}
