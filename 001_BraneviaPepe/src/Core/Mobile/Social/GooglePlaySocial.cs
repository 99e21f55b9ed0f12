/*
 * Signs the local player into Google Play Games, keeps the player id, and stores the server auth
 * code as AccessToken. PreInit and GenerateNewAccessToken both start authentication, and both
 * paths end in ProcessAuthentication. On success it asks for the auth code asynchronously.
 * ChangeState then records the outcome and fires any pending callback once.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Branevia.Pepe.Core.Mobile.Social {
    public class GooglePlaySocial {
	private Action<bool> _tokenCallback = null;
	public ESocialConnectionState ConnectionState { get; private set; }
	public string UserId { get; private set; }
	public string AccessToken { get; private set; }
	
	public void PreInit() {
	    ConnectionState = ESocialConnectionState.Initialized;
	    
	    UserId = string.Empty;
	    AccessToken = string.Empty;
	    PlayGamesPlatform.Activate();
	    PlayGamesPlatform.DebugLogEnabled = true;
	    PlayGamesPlatform.Instance.localUser.Authenticate(ProcessAuthentication);
	}

	public void GenerateNewAccessToken(Action<bool> callback) {
	    // Only one callback is held, so a second call before the first completes replaces it and
	    // the earlier callback is never invoked.
	    _tokenCallback = callback;
	    PlayGamesPlatform.Instance.localUser.Authenticate(ProcessAuthentication);
	}

	void ProcessAuthentication(bool success) {
	    if (success) {
		UserId = PlayGamesPlatform.Instance.GetUserId();
		PlayGamesPlatform.Instance.GetServerAuthCode(delegate(CommonStatusCodes status, string code) {
			if(status == CommonStatusCodes.Success) {
			    AccessToken = code;
			    ChangeState(ESocialConnectionState.Authenticated, true);
			}
			else {
			    ChangeState(ESocialConnectionState.Error, false);
			}
		    });
	    }
	    else {
		ChangeState(ESocialConnectionState.Error, false);
	    }
	}

	void ChangeState(ESocialConnectionState state, bool sucess) {
	    ConnectionState = state;
	    if (_tokenCallback != null) {
		_tokenCallback(sucess);
		_tokenCallback = null;
	    }
	}
    }
}
