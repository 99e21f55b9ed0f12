/*
 * Declares the message types for account events: initialization, connection and disconnection,
 * conflicts between a locally stored login and the server's, and binding and unbinding. Most carry
 * the LoginData or BaseServiceError involved, while several are empty and carry meaning only
 * through their type.
 */
using Branevia.Pepe.Core.PepePlatform.Account;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Core.PepePlatform.Events {
    #region Initialize Account
    
    public class EventAccount_InitializeSuccess {
		
    }

	public class EventAccount_ConnectionStablished {
		public LoginData Account;
	}

	public class EventAccount_ConnectionFailure {
		public BaseServiceError Error;
	}

	public class EventAccount_DisconnectedFromServer {
		public LoginData Account;
		public string Reason;
	}

	public class EventAccount_DeleteError {
		public EventAccount_DeleteError() {
		}
	}
	
	#endregion

	#region Recover Account
	
	/// <summary>
	/// Carries both logins that disagree, the local one and the one the server returned.
	/// </summary>
	public class EventAccount_InitConflict {
		public LoginData internalLogin;
		public LoginData serverLogin;
	}

	public class EventAccount_InitConflictSolved {
		
	}
	#endregion

	#region Bind Account

	public class EventAccount_BindConflict {
		public LoginData internalLogin;
		public LoginData serverLogin;
	}

	public class EventAccount_BindConflictSolved {
		
	}

	public class EventAccount_BindSuccess {
		
	}

	public class EventAccount_BindError {
		public BaseServiceError ErrorCode;
	}

	public class EventAccount_UnbindSuccess {
		
	}

	public class EventAccount_UnbindError {
		public BaseServiceError Error;
	}
	#endregion
}
