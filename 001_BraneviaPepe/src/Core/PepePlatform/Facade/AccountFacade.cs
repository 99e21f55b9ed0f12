/*
 * Wraps the account service and three workers (initialize, social bind, social unbind) behind one
 * state machine held in _accountState. Public calls such as Initialize, BindSocialProfile,
 * UnBindSocialProfile and Refresh move the state to Connecting, Binding or Unbinding and start a
 * worker. Each worker reports success, failure or conflict to a private listener, which sets the
 * state, stores the current LoginData, raises a MessageRouter event and then invokes the matching
 * public Action. A change from Connected to Disconnected goes through the disconnect handler,
 * which resets the providers and workers. After connecting, player name and rating are requested
 * and cached in properties.
 */
using Frictionless;
using System;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Account;
using Branevia.Pepe.Core.PepePlatform.Account.Services;
using Branevia.Pepe.Core.PepePlatform.Account.Workers;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.Storage;
using Branevia.Pepe.Core.Storage.DataProvider;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Service.Account;
using Pepe.Client.Services.Service.Account.Player;
using Pepe.Client.Services.Transport.Account.Player.V1;
using Pepe.Client.Services.Transport.Account.Push.V1;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
	/// <summary>
	/// Provides access to account services in order to implement the user login and authentication, as well as player creation within the game server.
	/// </summary>
	public class AccountFacade
	{
	    /// <summary>
	    /// Filled only by OnGetPlayerInfo, so these are null and 0 until the first player-info
	    /// reply arrives; Reset does not clear them.
	    /// </summary>
	    public string PlayerName { get; private set; }
	    public int PlayerRating { get; private set; }

	    /// <summary>
	    /// Returns the same value as GetState; the field behind it is written by ChangeGlobalState
	    /// and directly by the disconnect handler.
	    /// </summary>
	    public EAccountState State
	    {
	        get { return _accountState; }
	    }

		private EAccountState _accountState;
		/// <summary>
		/// Last LoginData reported by a worker. It is kept when the state leaves Connected, and
		/// only Reset sets it back to the default value.
		/// </summary>
		private LoginData _userAccount;
		private AccountInitializeWorker _initWorker;
		private AccountSocialBindWorker _bindWorker;
		private AccountSocialUnbindWorker _unbindWorker;

		


		/// <summary>
		/// Called when connection is lost with the game server.
		/// </summary>
		public Action OnDisconnectedFromServer;

		public Action OnAccountDeleted;
        /// <summary>
        /// Called when the account is initialized and validated correctly
        /// </summary>
        public Action OnConnectionEstablished;

		/// <summary>
		/// Called when the account cannot be initialized and validated correctly
		/// </summary>
		public Action<BaseServiceError> OnConnectionFailure;
		/// <summary>
		/// The arguments are the local login first and the social-side login second, in the same
		/// order the listeners receive them from the workers.
		/// </summary>
		public Action<LoginData,LoginData> OnInitConflictDetected;
		public Action OnInitConflictSolved;
		public Action<LoginData,LoginData> OnBindConflictDetected;
		public Action OnBindConflictSolved;
		public Action OnBindSuccess;
		public Action<BaseServiceError> OnBindFailure;			
		public Action OnUnBindSuccess;
		public Action<BaseServiceError> OnUnBindFailure;

	    /// <summary>
	    /// Holds only the callback of the latest ChangePlayerName call, so a second call made
	    /// before the reply arrives replaces the first.
	    /// </summary>
	    private Action<bool> _requestNameChangeCallback;

		/// <summary>
		/// Faciliter constructor
		/// </summary>
		public AccountFacade ()
		{
			// Starts Disconnected, so bind, unbind and refresh only report failure until
			// Initialize has connected the account.
			_accountState = EAccountState.Disconnected;
			_initWorker = new AccountInitializeWorker ();
			_bindWorker = new AccountSocialBindWorker ();
			_unbindWorker = new AccountSocialUnbindWorker ();

			// Every worker event is wired to a private listener here, and these subscriptions are
			// what drive the state changes below.
			_initWorker.OnInitializeSuccess += ConnectionEstablishedListener;
			_initWorker.OnInitializeFailure += ConnectionFailureListener;
			_initWorker.OnConflict += AccountInitConflictListener;
			_initWorker.OnConflictSolved += AccountInitConflictSolvedListener;
			_bindWorker.OnBindingSuccess += BindingSuccessListener;
			_bindWorker.OnBindingFailure += BindingFailureListener;
			_bindWorker.OnConflict += AccountBindConflictListener;
			_bindWorker.OnConflictSolved += AccountBindConflictSolvedListener;
            _unbindWorker.OnUnbindingSuccess += UnbindingSuccessListener;
            _unbindWorker.OnUnbindingFailure += UnbindingFailureListener;
            // Lost connections and player-info replies from the account service arrive through
            // these two subscriptions.
            AccountServiceFactory.Instance.GetAccountService().OnDisconnectedFromServer += DisconnectedFromServerListener;
		    AccountServiceFactory.Instance.GetAccountService().OnGetPlayerInfo += OnGetPlayerInfo;
		}

		
	    /// <summary>
	    /// Removes every handler that the constructor added.
	    /// </summary>
	    ~AccountFacade()
		{
			_initWorker.OnInitializeSuccess -= ConnectionEstablishedListener;
			_initWorker.OnInitializeFailure -= ConnectionFailureListener;
			_initWorker.OnConflict -= AccountInitConflictListener;
			_initWorker.OnConflictSolved -= AccountInitConflictSolvedListener;
			_bindWorker.OnBindingSuccess -= BindingSuccessListener;
			_bindWorker.OnBindingFailure -= BindingFailureListener;
			_bindWorker.OnConflict -= AccountBindConflictListener;
			_bindWorker.OnConflictSolved -= AccountBindConflictSolvedListener;
			_unbindWorker.OnUnbindingSuccess -= UnbindingSuccessListener;
			_unbindWorker.OnUnbindingFailure -= UnbindingFailureListener;
			AccountServiceFactory.Instance.GetAccountService().OnDisconnectedFromServer -= DisconnectedFromServerListener;
		    AccountServiceFactory.Instance.GetAccountService().OnGetPlayerInfo -= OnGetPlayerInfo;

	    }


	    // Internal: Reset the account data
	    private void ResetProviders()
		{
			AccountServiceFactory.Instance.GetInternalProvider ().Reset ();
			AccountServiceFactory.Instance.GetCloudProvider ().Reset ();
		}

		/// <summary>
		/// Resets the account management to its initial state.
		/// </summary>
		public void Reset ()
		{
			// ChangeGlobalState runs first, so when the account was Connected the disconnect
			// handler runs with the login still stored. It raises its event and callback and
			// resets once itself, before this call clears the login, providers and workers.
			ChangeGlobalState(EAccountState.Disconnected);
			_userAccount=default(LoginData);
			ResetProviders ();
			_initWorker.Reset ();
			_bindWorker.Reset ();
			_unbindWorker.Reset ();
		}

		// Internal: Error while deleting an account
		private void OnDeleteError (BaseServiceError error)
		{
			MessageRouter.RaiseMessage(new EventAccount_DeleteError());
		}

		/// <summary>
		/// Deletes the system account, erasing the user profile and any other game data associated with the user.
		/// </summary>
		public void DeleteAccount ()
		{
			// Clears all client-side storage through IClientDataStorage and leaves the account
			// state and the stored login as they are.
			ServiceFactory.Instance.Resolve<IClientDataStorage>().DeleteAll();
		}
		/// <summary>
		/// Raises the disconnect event with the current login and an empty reason, invokes the
		/// public callback, then resets everything. It is called by the account service and by
		/// ChangeGlobalState on a change from Connected to Disconnected.
		/// </summary>
		private void DisconnectedFromServerListener ()
		{
		    MessageRouter.RaiseMessage(
                new EventAccount_DisconnectedFromServer()
		        {
		            Account=_userAccount,
		            Reason=string.Empty,
		        });
			if (OnDisconnectedFromServer != null) {
				OnDisconnectedFromServer ();
			}
			// Reset calls ChangeGlobalState(Disconnected), which returns early here because the
			// state is set to Disconnected just before it.
			_accountState = EAccountState.Disconnected;
			Reset ();
		}
		/// <summary>
		/// needReset comes from the bind worker. When true, Reset clears the whole account; when
		/// false, the session is kept and refreshed with the new login.
		/// </summary>
		private void BindingSuccessListener (bool needReset, LoginData newLogin)
		{
			// State and login are set before the event and callback, so handlers already see
			// Connected and the new login.
			ChangeGlobalState(EAccountState.Connected);
			_userAccount = newLogin;
            MessageRouter.RaiseMessage(new EventAccount_BindSuccess());
			if (OnBindSuccess != null) {
				OnBindSuccess ();
			}
			if (needReset) {
				Reset ();
			} else {
				Refresh ();
			}
		}
		private void BindingFailureListener (BaseServiceError error)
		{
		    var failEvent = new EventAccount_BindError()
		    {
		        ErrorCode = error,
		    };

            MessageRouter.RaiseMessage(failEvent);

			// Connected is restored and a refresh runs only when a bind was in progress. A failure
			// that BindSocialProfile reports while not connected leaves the state alone.
			if (_accountState == EAccountState.Binding) {
				ChangeGlobalState(EAccountState.Connected);
				Refresh ();
			}
			if (OnBindFailure != null) {
				OnBindFailure (error);
			}
		}
		private void UnbindingSuccessListener (LoginData login)
		{
			ChangeGlobalState(EAccountState.Connected);
			_userAccount = login;
            MessageRouter.RaiseMessage(new EventAccount_UnbindSuccess());
			if (OnUnBindSuccess != null) {
				OnUnBindSuccess ();
			}
			// After a successful unbind, the service returned by GetFBService is also
			// disconnected, and then the account data are refreshed.
			AccountServiceFactory.Instance.GetFBService ().DisconnectFromFB ();
			Refresh ();
		}
		private void UnbindingFailureListener (BaseServiceError error)
		{
		    var unbindEvent = new EventAccount_UnbindError()
		    {
		        Error = error,
		    };

		    MessageRouter.RaiseMessage(unbindEvent);

			// As with binding, the state is only restored when an unbind was actually running.
			if (_accountState == EAccountState.Unbinding) {
	            ChangeGlobalState(EAccountState.Connected);
				Refresh ();
            }

            if (OnUnBindFailure != null)
            {
                OnUnBindFailure(error);
            }
		}
		private void ConnectionEstablishedListener (LoginData login)
		{
			// The login is stored before the state change, so GetUserAccount returns it as soon as
			// the state reads Connected.
			_userAccount = login;
            ChangeGlobalState(EAccountState.Connected);
		    MessageRouter.RaiseMessage(new EventAccount_ConnectionStablished
                                        {
                                             Account = login
                                        });
		    if (OnConnectionEstablished != null)
		    {
		        OnConnectionEstablished();
		    }
            // Both requests go out after listeners are notified. The player name arrives later
            // through OnGetPlayerInfo.
            UpdatePlayerName();
		    UpdatePushNotificationInfo();
		}

		public void UpdatePlayerName()
		{
			// The answer comes back asynchronously in OnGetPlayerInfo, which fills PlayerName and
			// PlayerRating.
			AccountServiceFactory.Instance.GetAccountService().GetPlayerInfo();
		}
        
        public void UpdatePushNotificationInfo()
        {
            AccountServiceFactory.Instance.GetAccountService().SetPushNotificationInfo();
        }

		public void BindPlayerSocialProfile()
		{
			AccountServiceFactory.Instance.GetAccountService().BindPlayerSocialProfile();
		}

	    private void OnGetPlayerInfo(TPlayer player)
	    {
	        PlayerName = player.PlayerName;
	        PlayerRating = player.PlayerRating;
	        MessageRouter.RaiseMessage(new PlayerNameMessage());
        }
		private void ConnectionFailureListener (BaseServiceError error)
		{
		    // Coming from Connecting, this change does not run the disconnect handler, because
		    // that handler fires only when leaving Connected.
		    ChangeGlobalState(EAccountState.Disconnected);

		    var message = new EventAccount_ConnectionFailure()
		    {
		        Error = error,
		    };
			
			// Only a ServerError whose type equals ErrorAuthenticationUnauthorized, compared as
			// ints across the two enums, wipes local storage before the failure is announced.
			// Other errors only change the state and notify.
			var serverError = error as ServerError;

		    if (serverError != null && (int)serverError.ServerErrorType == (int)EServerErrorType.ErrorAuthenticationUnauthorized)
		    {
		        DeleteAccount();
		    }

            MessageRouter.RaiseMessage(message);

		    if (OnConnectionFailure != null)
		    {
		        OnConnectionFailure(error);
		    }
		}
		/// <summary>
		/// userLogin becomes internalLogin and socialLogin becomes serverLogin in the raised event.
		/// </summary>
		private void AccountInitConflictListener (LoginData userLogin, LoginData socialLogin)
		{
			MessageRouter.RaiseMessage(new EventAccount_InitConflict()
			{
				internalLogin = userLogin,
				serverLogin = socialLogin
			});
			if (OnInitConflictDetected != null) {
				OnInitConflictDetected (userLogin, socialLogin);
			}
		}
		private void AccountInitConflictSolvedListener ()
		{
            MessageRouter.RaiseMessage(new EventAccount_InitConflictSolved());
			if (OnInitConflictSolved != null) {
				OnInitConflictSolved ();
			}
		}
		private void AccountBindConflictListener (LoginData userLogin, LoginData socialLogin)
		{
		    MessageRouter.RaiseMessage(new EventAccount_BindConflict
		    {
		        internalLogin = userLogin,
		        serverLogin = socialLogin
		    });
			if (OnBindConflictDetected != null) {
				OnBindConflictDetected (userLogin, socialLogin);
			}
		}
		private void AccountBindConflictSolvedListener ()
		{
            MessageRouter.RaiseMessage(new EventAccount_BindConflictSolved());
			if(OnBindConflictSolved!=null)
			{
				OnBindConflictSolved();
			}
		}
		/// <summary>
		/// Notifies OnAccountDeleted first and then resets the account.
		/// </summary>
		private void AccountDeletedListener ()
		{
			if (OnAccountDeleted != null) {
				OnAccountDeleted ();			
			}
			Reset();
		}
		/// <summary>
		/// Binds player social profile.
		/// </summary>
		public void BindSocialProfile()
		{
			// Binding only starts from Connected. In any other state, a DisconnectedAccount error
			// goes to the failure listener; since the state is not Binding, the listener just
			// raises the event and callback.
			if (_accountState == EAccountState.Connected) 
			{
				ChangeGlobalState(EAccountState.Binding);
				_bindWorker.Init (_userAccount);
			} 
			else 
			{
				BindingFailureListener(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account,EClientErrorType.DisconnectedAccount));
			}
		}

		/// <summary>
		/// True only when the account is Connected, the stored social id and access token are
		/// non-empty, and the social data from GetFBService exists and equals the stored social
		/// data. For example, a stored token with no current social session gives false.
		/// </summary>
		public bool IsBinded()
		{
            if (GetUserAccount(out var userAccount) && 
                !string.IsNullOrEmpty(userAccount.SocialData.SocialId) && 
                !string.IsNullOrEmpty(userAccount.SocialData.AccessToken) && 
                AccountServiceFactory.Instance.GetFBService().GetSocialData(out var socialProfile) && 
                socialProfile.Equals(userAccount.SocialData))
		    {			                
                return true;
		    }

			return false;
		}

		/// <summary>
		/// Unbinds player social profile.
		/// </summary>
		public void UnBindSocialProfile()
		{
			// Same guard as BindSocialProfile, here using Unbinding and the unbind worker.
			if (_accountState == EAccountState.Connected) 
			{
				ChangeGlobalState(EAccountState.Unbinding);
				_unbindWorker.Init (_userAccount);
			} 
			else 
			{
				UnbindingFailureListener(ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account,EClientErrorType.DisconnectedAccount));
			}
		}

		/// <summary>
		/// Selected the login information that will be used after a conflict while binding an account.
		/// </summary>
		/// <param name="selected">User login information.</param>
		public void SolveBindConflictWith(LoginData selected)
		{
			// Ignored unless the bind worker reports a pending conflict, so a late or repeated
			// choice has no effect.
			if (_bindWorker.IsInConflict()) {
				_bindWorker.SoveConflictWith (selected);
			}
		}

		/// <summary>
		/// Selected the login information that will be used after a conflict while initializing the account.
		/// </summary>
		/// <param name="selected">User login information.</param>
		public void SolveInitConflictWith(LoginData selected)
		{
			if (_initWorker.IsInConflict()) {
				_initWorker.SoveConflictWith (selected);
			}
		}

		/// <summary>
		/// Initializes the account and the system.
		/// </summary>
		public void Initialize ()
		{
		    // Enters Connecting from any state. This change never runs the disconnect handler,
		    // which fires only on a change to Disconnected.
		    ChangeGlobalState(EAccountState.Connecting);
			_initWorker.Init ();
		}

		/// <summary>
		/// Failure path of Refresh. Moving from Connected to Disconnected runs the disconnect
		/// handler and resets the account before the caller's failure callback is invoked.
		/// </summary>
		private void ProcessRefreshFailure(Action onRefresFailure)
		{
            ChangeGlobalState(EAccountState.Disconnected);
            onRefresFailure.Invoke();
        }

		public void Refresh()
		{
		    // Refresh with no-op callbacks, for callers that only want its side effects.
		    Refresh(() => { }, () => { });
		}

		/// <summary>
		/// Updates the state of the account information.
		/// </summary>
		public void Refresh (Action onRefresSuccess, Action onRefresFailure)
		{
			// Only a Connected account is refreshed; otherwise the failure callback runs at once
			// and the state is left unchanged. The worker's error object is dropped, and only the
			// callback is forwarded.
			if (_accountState == EAccountState.Connected) 
			{
			    _initWorker.Refresh(_userAccount, 
			        onRefresSuccess, 
			        error => { ProcessRefreshFailure(onRefresFailure); });
			}
			else
			{
				onRefresFailure();
			}
		}

		public bool GetUserAccount(out LoginData loginData)
		{
			// The out value is always the stored login, even when the result is false, so callers
			// must check the result before using it.
			loginData = _userAccount;
			return (_accountState==EAccountState.Connected)?true:false;
		}

		public EAccountState GetState ()
		{
			return _accountState;
		}

		/// <summary>
		/// Central state setter. It does nothing when the state is unchanged, and its only side
		/// effect is the disconnect handler on a change from Connected to Disconnected. For
		/// example, going from Connecting to Disconnected changes the state silently.
		/// </summary>
		private void ChangeGlobalState (EAccountState newState)
		{
			var oldState = _accountState;
			_accountState = newState;

			if (_accountState == oldState) 
			{
				return;
			}
			
			_accountState = newState;

			if (newState == EAccountState.Disconnected && oldState==EAccountState.Connected)
			{
				DisconnectedFromServerListener();
			}
		}

		public void ChangePlayerName(string playerName, Action<bool> callback)
		{
            // The name is marked as set locally before the server answers, and that mark stays
            // even if the request fails.
            var accountDataProvider = ServiceFactory.Instance.Resolve<IClientDataStorage>().AccountDataProvider;
		    accountDataProvider.SavePlayerNameSet();
		    _requestNameChangeCallback = callback;
		    
            var request = new ChangePlayerName(
                new TPlayerNameChangeRequest
                {
                   PlayerName = playerName
                }, PlayerNameChangeResponse,OnChangePlayerNameFailed);

		    ((PepeServiceFacade)PepePlatformFacade.Instance()).MakeRequest(request, false);
        }

        /// <summary>
        /// Passes the server's Success flag to the pending callback, then asks the AccountFacade
        /// registered in ServiceFactory to reload player info. If no callback is stored, nothing
        /// happens.
        /// </summary>
        private void PlayerNameChangeResponse(TPlayerNameChangeResponse response)
        {
            if (_requestNameChangeCallback != null)
            {
                _requestNameChangeCallback(response.Success);
				ServiceFactory.Instance.Resolve<AccountFacade>().UpdatePlayerName();
            }
        }

        /// <summary>
        /// Any error response is reported to the pending callback as false.
        /// </summary>
        private void OnChangePlayerNameFailed(ErrorResponse obj)
        {
            if (_requestNameChangeCallback != null)
            {
                _requestNameChangeCallback(false);
            }
        }
    }

}
