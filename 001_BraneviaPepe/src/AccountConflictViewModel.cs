/*
 * Shows account connection and social-profile binding events in a text log, and lets the user pick
 * which account wins a bind conflict. Awake resolves the AccountFacade and subscribes ten
 * handlers, and OnDestroy removes them. Each handler builds a short line and passes it to
 * DisplayMessage, which logs it and appends it to InputField. ConflictDetected stores both
 * conflicting logins and publishes their fields through the bindings. SelectConflictAccount1 or
 * SelectConflictAccount2 later hands the stored login back to the facade. The public action
 * methods clear the text first, so the log shows only what follows that action.
 */
using UnityEngine;
using UnityEngine.UI;
using Frictionless;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Account;
using Branevia.Pepe.Core.PepePlatform.Account.Services;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Util;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;

public class AccountConflictViewModel : ViewModel
{
	private AccountFacade _facade;
	private LoginData _account1;
	private LoginData _account2;

	/// <summary>
	/// Set only at the end of Awake, so OnDestroy unsubscribes only when Awake made every
	/// subscription.
	/// </summary>
	private bool _started;
	
	public InputField InputField;

	public PropertyBinding < string > ConflictAccount1UserID;
	public PropertyBinding < string > ConflictAccount2UserID;
	public PropertyBinding < string > ConflictAccount1SocialID;
	public PropertyBinding < string > ConflictAccount2SocialID;
	public PropertyBinding < string > ConflictAccount1Owner;
	public PropertyBinding < string > ConflictAccount2Owner;
	public PropertyBinding < bool > InConflict;

	public PropertyBinding < bool > IsMenuOpenned;

	public AccountConflictViewModel()
	{

	}
	
	public void OpenMenu()
	{
		IsMenuOpenned.Value = true;
	}

	public void CloseMenu()
	{
		IsMenuOpenned.Value = false;
	}
	
	private void DisplayMessage(string msg)
	{
		DebugLog.Message(msg,ELogCategory.Account);
		// Appends with a trailing newline, so each message takes its own line until a public
		// action clears the field.
		InputField.text += msg + "\n";
	}
	
	private void ConnectionStablished()
	{
		string message = "ConnectionStablished";
		LoginData loginData;
		// The owner line is added only when the facade reports a current account; otherwise only
		// the status word is shown.
		if (_facade.GetUserAccount(out loginData))
		{
			message += "\nOwner: " + loginData.Owner;
		}

		DisplayMessage(message);
	}

	private void ConnectionFailure(BaseServiceError error)
	{
		string message = "Connection Failure: " + error.ErrorCode;
		DisplayMessage(message);
	}

	private void BindSucess()
	{
		string message = "Bind Sucess";
		DisplayMessage(message);
	}

	private void BindFailure(BaseServiceError error)
	{
		string message = "Bind Failure " + error.ErrorCode;
		DisplayMessage(message);
	}
	
	private void UnBindSucess()
	{
		string message = "UnBind Sucess";
		DisplayMessage(message);
	}

	private void UnBindFailure(BaseServiceError error)
	{
		string message = "UnBind Failure " + error.ErrorCode;
		DisplayMessage(message);
	}

	private void ConflictDetected(LoginData login1 , LoginData login2)
	{
		string message = "Conflict Detected";
		DisplayMessage(message);

		// Kept so the Select methods pass back the same LoginData objects the facade reported.
		_account1 = login1;
		_account2 = login2;

		ConflictAccount1Owner.Value = _account1.Owner;
		ConflictAccount1UserID.Value = _account1.Login;
		ConflictAccount1SocialID.Value = _account1.SocialData.SocialId;
		
		ConflictAccount2Owner.Value = _account2.Owner;
		ConflictAccount2UserID.Value = _account2.Login;
		ConflictAccount2SocialID.Value = _account2.SocialData.SocialId;

		// Set last, after all six fields hold the new values, so a view reacting to InConflict
		// sees both accounts filled in.
		InConflict.Value = true;
	}

	private void ConflictSolved()
	{
		string message = "Conflict Solved";
		DisplayMessage(message);

		InConflict.Value = false;
	}

	private void DisconnectedFromServer()
	{
		string message = "Disconnected From Server";
		DisplayMessage(message);
	}
	private void AccountDeleted()
	{
		string message = "Account Deleted";
		DisplayMessage(message);
	}

	override protected void Awake ()
	{
		base.Awake ();

		// Empty placeholders, so the Select methods pass a LoginData even before any conflict has
		// been reported.
		_account1 = new LoginData();
		_account2 = new LoginData();
		
		_facade = ServiceFactory.Instance.Resolve <AccountFacade > ();

		_facade.OnConnectionEstablished += ConnectionStablished;
		_facade.OnConnectionFailure += ConnectionFailure;
		_facade.OnBindSuccess += BindSucess;
		_facade.OnBindFailure += BindFailure;
		_facade.OnBindConflictDetected += ConflictDetected;
		_facade.OnBindConflictSolved += ConflictSolved;
		_facade.OnUnBindSuccess += UnBindSucess;
		_facade.OnUnBindFailure += UnBindFailure;
		_facade.OnDisconnectedFromServer += DisconnectedFromServer;
		_facade.OnAccountDeleted += AccountDeleted;
		
		_started = true;
	}

	protected void OnDestroy()
	{
		// Skips removal when Awake did not run to its end.
		if(_started )
		{
			if(_facade != null)
			{
				_facade.OnConnectionEstablished -= ConnectionStablished;
				_facade.OnConnectionFailure -= ConnectionFailure;
				_facade.OnBindSuccess -= BindSucess;
				_facade.OnBindFailure -= BindFailure;
				_facade.OnBindConflictDetected -= ConflictDetected;
				_facade.OnBindConflictSolved -= ConflictSolved;
				_facade.OnUnBindSuccess -= UnBindSucess;
				_facade.OnUnBindFailure -= UnBindFailure;
				_facade.OnDisconnectedFromServer -= DisconnectedFromServer;
				_facade.OnAccountDeleted -= AccountDeleted;
			}
		}
	}
	
	public void SelectConflictAccount1()
	{
		_facade.SolveBindConflictWith(_account1);
	}
	
	public void SelectConflictAccount2()
	{
		_facade.SolveBindConflictWith(_account2);
	}

	public void DisconnectFromFB()
	{
		// Cleared before the call, so the confirmation line below is the first entry.
		InputField.text = string.Empty;
		AccountServiceFactory.Instance.GetFBService().DisconnectFromFB();
		DisplayMessage("Disconnected From FB");
	}

	public void ConnectAccount()
	{
		InputField.text = string.Empty;
		_facade.Initialize();
	}
	
	public void BindSocialProfile()
	{
		InputField.text = string.Empty;
		_facade.BindSocialProfile();
	}

	public void UnBindSocialProfile()
	{
		InputField.text = string.Empty;
		_facade.UnBindSocialProfile();
	}
	
	public void DeleteAccount()
	{
		InputField.text = string.Empty;
		_facade.DeleteAccount();
	}
}
