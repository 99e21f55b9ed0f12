/*
 * Simulates an online account service in the Unity editor with an in-memory list of logins, seeded
 * at Initialize from a Resources asset. Login, bind, unbind and refresh look entries up by login
 * and password. Social login looks them up by social id. Every method reports its outcome
 * synchronously through the callbacks it was given. When a lookup misses, the setup's
 * authentication type decides: AlwaysConnect registers a login and succeeds, and any other type
 * fails with UnexpectedError. Initialize has to run first because it creates the list that every
 * other call reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Account.Services
{
    public class UnityEditorAccountService : IOnlineAccountService
    {
        /// <summary>
        /// Sentinel returned by FindLogin and FindSocial when nothing matches; callers compare
        /// against it exactly.
        /// </summary>
        const int _invalidArrayIndex = -1;
        
        /// <summary>
        /// Entries are only ever appended, never removed. Login can add an entry with an empty
        /// Login more than once, because FindLogin never matches an empty Login.
        /// </summary>
        List<LoginData> _registeredUsers;
        UnityEditorAccountServiceSetup _accountServiceSetup;
        /// <summary>
        /// Per-instance counter, so generated names start again from 0 whenever a new service is
        /// created.
        /// </summary>
        int _newcode = 0;

        public UnityEditorAccountService(ClientServices pParent): base(pParent)
        {
        }

        public override void Initialize()
        {
            // If no asset of this type is found at the path, the list is still created empty, so
            // lookups simply miss.
            _accountServiceSetup = Resources.Load<UnityEditorAccountServiceSetup>("data/Account/OnlineServiceScriptableObject");
            _registeredUsers = new List<LoginData>();

            if(_accountServiceSetup != null)
            {
                _registeredUsers.AddRange(_accountServiceSetup.RegisteredUserLogins);
            }
        }

        public override void AfterInitialize()
        {
        }
        
        /// <summary>
        /// Builds credentials from the counter. The first call yields Login "hashcode0" and
        /// Password "hashanother0", and the next yields "hashcode1" and "hashanother1". Owner is
        /// the device identifier. The caller is responsible for adding the result to the list.
        /// </summary>
        LoginData GetNewLogin()
        {
            var newLogin = "hashcode" + _newcode;
            var newPassword = "hashanother" + _newcode;
            _newcode++;
            LoginData loginData = new LoginData()
            {
                Owner = SystemInfo.deviceUniqueIdentifier,
                Login = newLogin,
                Password = newPassword
            };

            return loginData;
        }

        public override void GetSocialLogin(SocialData socialData, Action<LoginData> onSucceedCallback, Action<Core.PepePlatform.Errors.ServiceErrors.BaseServiceError> onFailedCallback)
        {
            // Matches on SocialId only; a null or empty SocialId always misses.
            int index = FindSocial(socialData);

            if (index != _invalidArrayIndex)
            {
                onSucceedCallback(_registeredUsers[index]);
            }
            else
            {
                if(_accountServiceSetup.AuthenticationType == UnityEditorAccountServiceSetup.EAuthenticationType.AlwaysConnect)
                {
                    // Under AlwaysConnect the generated login is tagged with this social data and
                    // stored, so a second call with the same id takes the success branch above.
                    LoginData newLogin = GetNewLogin();
                    newLogin.SocialData = socialData;
                    _registeredUsers.Add(newLogin);
                    onSucceedCallback(newLogin);
                }
                else
                {
                    onFailedCallback(Core.PepePlatform.Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(Core.PepePlatform.Errors.EServiceErrorGroup.Account, Core.PepePlatform.Errors.ServiceErrors.EClientErrorType.UnexpectedError));
                }
            }
        }

        /// <summary>
        /// Always succeeds; the failure callback is never used.
        /// </summary>
        public override void RegisterNewLogin(Action<LoginData> onLoginCreated, Action<Core.PepePlatform.Errors.ServiceErrors.BaseServiceError> onLoginCreateFailed)
        {
            LoginData newLogin = GetNewLogin();
            _registeredUsers.Add(newLogin);
            onLoginCreated(newLogin);
        }

        public override void BindSocial(LoginData loginData, Action<LoginData> onBindSuccess, Action<Core.PepePlatform.Errors.ServiceErrors.BaseServiceError> onBindFailure)
        {
            // Matching needs both login and password, so an entry with a different password counts
            // as unknown and the bind fails.
            var index = FindLogin(loginData);

            if (index != _invalidArrayIndex)
            {
                LoginData resultLoginData = _registeredUsers[index];
                // Only the id and access token are copied from the argument. Any other social
                // fields on the stored entry are kept.
                resultLoginData.SocialData.SocialId = loginData.SocialData.SocialId;
                resultLoginData.SocialData.AccessToken = loginData.SocialData.AccessToken;
                // Writes the updated entry back into its slot before reporting it.
                _registeredUsers[index] = resultLoginData;
                onBindSuccess(resultLoginData);
            }
            else
            {
                onBindFailure(Core.PepePlatform.Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(Core.PepePlatform.Errors.EServiceErrorGroup.Account, Core.PepePlatform.Errors.ServiceErrors.EClientErrorType.UnexpectedError));
            }
        }

        public override void UnbindSocial(LoginData loginData, Action<LoginData> onUnbindSuccess, Action<Core.PepePlatform.Errors.ServiceErrors.BaseServiceError> onUnbindFailure)
        {
            var index = FindLogin(loginData);

            if (index != _invalidArrayIndex)
            {
                LoginData resultLoginData = _registeredUsers[index];
                // With the id cleared, FindSocial no longer matches this entry for any non-empty
                // query id.
                resultLoginData.SocialData.SocialId = null;
                resultLoginData.SocialData.AccessToken = null;
                _registeredUsers[index] = resultLoginData;
                onUnbindSuccess(resultLoginData);
            }
            else
            {
                onUnbindFailure(Core.PepePlatform.Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(Core.PepePlatform.Errors.EServiceErrorGroup.Account, Core.PepePlatform.Errors.ServiceErrors.EClientErrorType.UnexpectedError));
            }
        }

        public override void Refresh(LoginData loginData, Action onRefreshSuccess, Action<Core.PepePlatform.Errors.ServiceErrors.BaseServiceError> onRefreshFailed)
        {
            // Only checks that the credentials are known; nothing is updated.
            if (FindLogin(loginData) != _invalidArrayIndex)
            {
                onRefreshSuccess();
            }
            else
            {
                onRefreshFailed(Core.PepePlatform.Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(Core.PepePlatform.Errors.EServiceErrorGroup.Account, Core.PepePlatform.Errors.ServiceErrors.EClientErrorType.UnexpectedError));
            }
        }

        /// <summary>
        /// These hooks do nothing in the editor simulation.
        /// </summary>
        public override void GetPlayerInfo()
        {
        }

        public override void SetPushNotificationInfo()
        {
        }

        public override void BindPlayerSocialProfile()
        {
        }

        public override void Login(LoginData loginData, Action<LoginData> onLoginSuccess, Action<Core.PepePlatform.Errors.ServiceErrors.BaseServiceError> onLoginFailure)
        {
            var index = FindLogin(loginData); 

            if (index != _invalidArrayIndex)
            {
                onLoginSuccess(_registeredUsers[index]);
            }
            else
            {
                if (_accountServiceSetup.AuthenticationType == UnityEditorAccountServiceSetup.EAuthenticationType.AlwaysConnect)
                {                    
                    // Unknown credentials are stored exactly as passed, so the next Login with the
                    // same pair is found by FindLogin.
                    _registeredUsers.Add(loginData);
                    onLoginSuccess(loginData);
                }
                else
                {
                    onLoginFailure(Core.PepePlatform.Errors.ServiceErrors.ServiceErrorFactory.Instance.GetServiceError(Core.PepePlatform.Errors.EServiceErrorGroup.Account, Core.PepePlatform.Errors.ServiceErrors.EClientErrorType.UnexpectedError));
                }
            }
        }

        /// <summary>
        /// Linear scan returning the first index whose Login and Password both equal the query's,
        /// using ordinal string equality. For example, with entries {a,1} and {a,2}, the query
        /// {a,2} returns 1.
        /// </summary>
        private int FindLogin(LoginData loginData)
        {
            if (string.IsNullOrEmpty(loginData.Login))
            {
                return _invalidArrayIndex;
            }

            for (int i = 0; i < _registeredUsers.Count; ++i)
            {
                LoginData currentLogin = _registeredUsers[i];
                if (loginData.Login == currentLogin.Login && loginData.Password == currentLogin.Password)
                {
                    return i;
                }
            }

            return _invalidArrayIndex;
        }

        /// <summary>
        /// Same scan keyed on SocialId, returning the first entry that matches. Entries whose id is
        /// null never equal a non-empty query.
        /// </summary>
        private int FindSocial(SocialData socialData)
        {
            if (string.IsNullOrEmpty(socialData.SocialId))
            {
                return _invalidArrayIndex;
            }

            for (int i = 0; i < _registeredUsers.Count; ++i)
            {
                LoginData currentLogin = _registeredUsers[i];

                if (socialData.SocialId == currentLogin.SocialData.SocialId)
                {
                    return i;
                }
            }

            return _invalidArrayIndex;
        }
    }
}
