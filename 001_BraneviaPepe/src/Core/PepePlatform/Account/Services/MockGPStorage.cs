/*
 * Acts as an account data provider that keeps nothing. The login, save-login and delete-account
 * calls report an account-group error through the failure callback. The queries answer false or
 * null, and the save, reset, delete and setter methods do nothing. Callers therefore never get a
 * stored login, a player-name flag or a social owner back.
 */
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.Storage.DataProvider;
using System;

namespace Branevia.Pepe.Core.PepePlatform.Account.Services
{
    using LoginData = Branevia.Pepe.Core.PepePlatform.Services.Account.LoginData;

    public class MockGPStorage : IAccountDataProvider
    {
        public MockGPStorage() { }

        public bool HasLogin()
        {
            return false;
        }

        #region DataProvider
        /// <summary>
        /// The success callback is never invoked. The failure is reported synchronously, before
        /// this method returns.
        /// </summary>
        public void DeleteAccount(Action onSucceedCallback, Action<BaseServiceError> onFailedCallback)
        {
            onFailedCallback(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account,
                                                                          EClientErrorType.DeleteAccountError));
        }

        /// <summary>
        /// Fails with InvalidSocialLoginEntry rather than returning a login, matching HasLogin
        /// answering false.
        /// </summary>
        public void GetLogin(Action<LoginData> onSucceedCallback, Action<BaseServiceError> onFailedCallback)
        {
            onFailedCallback(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account,
                                                                          EClientErrorType.InvalidSocialLoginEntry));
        }

        /// <summary>
        /// The login argument is ignored and nothing is written. SaveLogin reports the same error
        /// as GetLogin.
        /// </summary>
        public void SaveLogin(LoginData login, Action onSucceedCallback, Action<BaseServiceError> onFailedCallback)
        {
            onFailedCallback(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account,
                                                                          EClientErrorType.InvalidSocialLoginEntry));
        }

       
        public void Reset()
        {
        }

        public void Save()
        {
        }

        public void DeleteAll()
        {
        }

        /// <summary>
        /// Stays false whatever SavePlayerNameSet was called with, because that method records
        /// nothing.
        /// </summary>
        public bool HasSetPlayerName()
        {
            return false;
        }

        public void SavePlayerNameSet()
        {
        }

        public void SetSocialOwner(string owner)
        {
        }

        /// <summary>
        /// SetSocialOwner discards its value, so this is null on every call.
        /// </summary>
        public string GetSocialOwner()
        {
            return null;
        }
        #endregion
    }
}
