/*
 * Stores the player's login credentials, a social-login flag and a name-set marker under prefixed
 * PlayerPrefs keys through PlayerPrefsPersistenceService. A login counts as present only when the
 * owner, user id and password keys all exist; the social flag is optional. Callback methods run
 * synchronously before they return. The social owner string lives only in memory, so it is neither
 * persisted nor cleared by DeleteAll.
 */
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Core.Storage.PersistenceServices;

namespace Branevia.Pepe.Core.Storage.DataProvider
{
	public class AccountDataProvider : IAccountDataProvider
	{
		public AccountDataProvider()
		{

		}

		public void Save()
		{
			PlayerPrefsPersistenceService.Save();
		}

		/// <summary>
		/// Removes all five account keys, so HasLogin and HasSetPlayerName both return false
		/// afterwards; it does not call Save.
		/// </summary>
		public void DeleteAll()
		{
			PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.AccountOwner);
			PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.AccountUserId);
			PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.AccountUserPass);
			PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.SocialLogin);
			PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.PlayerNameSet);
		}

		/// <summary>
		/// Only the key's presence is checked, so any stored value, including 0, counts as set.
		/// </summary>
		public bool HasSetPlayerName()
		{
			return PlayerPrefsPersistenceService.HasSavedData(EPersistentDataKey.PlayerNameSet);
		}

		public void SavePlayerNameSet()
		{
			PlayerPrefsPersistenceService.SetInt(EPersistentDataKey.PlayerNameSet, 1);
		}

		public bool HasLogin()
		{
			bool hasSavedOwner = PlayerPrefsPersistenceService.HasSavedData(EPersistentDataKey.AccountOwner);
			bool hasSavedUserId = PlayerPrefsPersistenceService.HasSavedData(EPersistentDataKey.AccountUserId);
			bool hasSavedUserPass = PlayerPrefsPersistenceService.HasSavedData(EPersistentDataKey.AccountUserPass);
			return (hasSavedOwner && hasSavedUserId && hasSavedUserPass);
		}

		/// <summary>
		/// Both callbacks are invoked without a null check, so callers must supply both. When
		/// HasLogin is false, the failure callback receives a NoLoginFound error from the Account
		/// group.
		/// </summary>
		public void GetLogin(System.Action<LoginData> onSucceedCallback, System.Action<BaseServiceError> onFailedCallback)
		{
			bool hasLogin = HasLogin();

			LoginData loginData = new LoginData();
			if (hasLogin)
			{
				loginData.Owner = PlayerPrefsPersistenceService.GetString(EPersistentDataKey.AccountOwner);
				loginData.Login = PlayerPrefsPersistenceService.GetString(EPersistentDataKey.AccountUserId);
				loginData.Password = PlayerPrefsPersistenceService.GetString(EPersistentDataKey.AccountUserPass);
				// SocialLogin is not part of HasLogin, so a missing flag reads as false.
				loginData.SocialLoginBound = PlayerPrefsPersistenceService.GetBool(EPersistentDataKey.SocialLogin);
				onSucceedCallback(loginData);
			}
			else
			{
				onFailedCallback(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.NoLoginFound));
			}
		}

		/// <summary>
		/// Writes the four keys, flushes them, then re-checks HasLogin to decide which callback
		/// runs; either callback may be null.
		/// </summary>
		public void SaveLogin(LoginData login, System.Action onSucceedCallback, System.Action<BaseServiceError> onFailedCallback)
		{
			PlayerPrefsPersistenceService.SetString(EPersistentDataKey.AccountOwner, login.Owner);
			PlayerPrefsPersistenceService.SetString(EPersistentDataKey.AccountUserId, login.Login);
			PlayerPrefsPersistenceService.SetString(EPersistentDataKey.AccountUserPass, login.Password);
			PlayerPrefsPersistenceService.SetBool(EPersistentDataKey.SocialLogin, login.SocialLoginBound);
			Save();
			if (!HasLogin())
			{
				if (onFailedCallback != null)
				{
					onFailedCallback(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.SaveInternalError));
				}
			}
			else if (onSucceedCallback != null)
			{
				onSucceedCallback();
			}
		}

		/// <summary>
		/// Always reports success; the failure callback is never used.
		/// </summary>
		public void DeleteAccount(System.Action onSucceedCallback, System.Action<BaseServiceError> onFailedCallback)
		{
			DeleteAll();
			onSucceedCallback();
		}

		public void Reset() { }
		
		private string _socialOwner;

		public void SetSocialOwner(string owner)
		{	
			_socialOwner = owner; 
		}
		
		public string GetSocialOwner()
		{
			return _socialOwner;
		}
	}
}
