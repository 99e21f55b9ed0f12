/*
 * Tracks the native-layer social sign-in state and exposes the identity verification fields that
 * the native user-info callback delivers: public key URL, signature, salt and timestamp. PreInit
 * resets the state to Initialized. The listener callbacks then set it to Authenticated or Error
 * and unregister this object from BraneviaNative. Every getter except GetUserId reads _userInfo,
 * which stays null until the success callback arrives.
 */
using System;
using Branevia;
using Branevia.Native;
using UnityEngine;

namespace Branevia.Pepe.Core.Mobile.Social {
    public class GameCenterSocial : IBraneviaNativeListener {
	public ESocialConnectionState ConnectionState { get; private set; }

	private string _userId;
	private BraneviaUserInfo _userInfo;

	public void PreInit() {
	    ConnectionState = ESocialConnectionState.Initialized;
	    _userId = string.Empty;
	    _userInfo = null;
	}

	void ProcessAuthentication(bool success) {
	}

	public string GetPublicKeyUrl() {
	    return _userInfo.PublicKeyUrl;
	}

	public string GetUserId() {
	    return _userId;
	}

	public string GetSignature() {
	    return _userInfo.Signature;
	}

	public string GetSalt() {
	    return _userInfo.Salt;
	}

	public long GetTimestamp() {
	    // Convert.ToInt64 turns whatever type Timestamp holds into a 64-bit integer, so a
	    // non-numeric value throws here.
	    return Convert.ToInt64(_userInfo.Timestamp);
	}

	#region IBraneviaNativeListener implementation

	public void OnUserInfoRequestSuccess(BraneviaUserInfo userInfo) {
	    _userInfo = userInfo;
	    ConnectionState = ESocialConnectionState.Authenticated;
	    BraneviaNative.RemoveListener(this);
	}

	public void OnUserInfoRequestError(string error) {
	    ConnectionState = ESocialConnectionState.Error;
	    BraneviaNative.RemoveListener(this);
	}

	public void OnPermissionRequestComplete(bool status) {}
	public void OnDeviceTokenRequestComplete(string token) {}
	
	#endregion

    }
}
