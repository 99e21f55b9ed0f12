using System;
using System.Linq;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

namespace Branevia.Pepe.Core.Storage.DataProvider
{
    /// <summary>
    /// Data provider to interact with account infrastructure and logic communication
    /// with account gameservice.
    /// </summary>
    public interface IAccountDataProvider : IDataProvider
    {
        /// <summary>
        /// Determines whether this instance has login.
        /// </summary>
        /// <returns><c>true</c> if this instance has login; otherwise, <c>false</c>.</returns>
        bool HasLogin();

        /// <summary>
        /// Determines whether this instance has set player name.
        /// This means whether or not the user information retrieved from
        /// <see cref="GetLogin" /> has a valid name, different than
        /// the default one
        /// </summary>
        /// <returns><c>true</c> if this instance has set player name; otherwise, <c>false</c>.</returns>
        bool HasSetPlayerName();

        /// <summary>
        /// Saves that the user has changed his name from the default one
        /// </summary>
        void SavePlayerNameSet();
        
        /// <summary>
        /// Gets the login async.
        /// </summary>
        /// <param name="onSucceedCallback">On succeed callback.</param>
        /// <param name="onFailedCallback">On failed callback.</param>
        void GetLogin(Action<LoginData> onSucceedCallback, Action<BaseServiceError> onFailedCallback);

        /// <summary>
        /// Saves the login async.
        /// </summary>
        /// <param name="login">Login.</param>
        /// <param name="onSucceedCallback">On succeed callback.</param>
        void SaveLogin(LoginData login, Action onSucceedCallback, Action<BaseServiceError> onFailedCallback);

        /// <summary>
        /// Tries to delete the current user account
        /// </summary>
        /// <param name="onSucceedCallback">On succeed callback.</param>
        void DeleteAccount(Action onSucceedCallback, Action<BaseServiceError> onFailedCallback);

        /// <summary>
        /// Reset this instance.
        /// </summary>
        void Reset();
		/// <summary>
		/// These social owner accessors are synchronous and take no error callback, unlike
		/// GetLogin, SaveLogin and DeleteAccount, which answer through success and failure
		/// callbacks.
		/// </summary>
		void SetSocialOwner(string owner);
		string GetSocialOwner();

    }
}
