/*
 * Social provider whose results come from a MockFBServiceSetup asset. Initialize loads the asset
 * and its SocialData. Each connect call then picks success or failure from the asset's settings
 * and calls the matching callback synchronously, before returning. A private connected flag is set
 * by a successful manual connect and cleared by DisconnectFromFB or Reset. The Simulate
 * auto-connect mode and GetSocialData both read it. Failures are built through ServiceErrorFactory
 * and kept for GetLastError.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account.Services {
	using System;
	using Branevia.Pepe.Core.PepePlatform.Errors;
	using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
	using UnityEngine;
	public class MockFBServiceProvider : IFBServiceProvider {
		private MockFBServiceSetup _fbServiceSetup;
		private bool _connected;
		private SocialData _data;
		private BaseServiceError _lastError;

		public MockFBServiceProvider(ClientServices pParent) : base(pParent) {}

		public override void Initialize() {
			// Initialize must run first because the connect calls read _fbServiceSetup. If no
			// asset exists at this path, Resources.Load returns null and the next line throws.
			_fbServiceSetup = Resources.Load<MockFBServiceSetup>("data/Account/FBServiceScriptableObject");
			_data = _fbServiceSetup.OnConnectedSocialData;
			// An empty id or token is replaced with a fixed non-empty string, so callers never
			// receive empty values here.
			if (string.IsNullOrEmpty(_data.SocialId)) {
				_data.SocialId = "EMPTY_MOCK_SID";
			}
			if (string.IsNullOrEmpty(_data.AccessToken)) {
				_data.AccessToken = "EMPTY_MOCK_ATOKEN";
			}
		}

		public override void AfterInitialize() {
		}

		public override int GetLastError() {
			// Successful calls never clear _lastError, so this still reports the last failure
			// after a later success.
			return _lastError.ErrorCode;
		}

		public override void ConnectToFB(Action<SocialData> onSucceedCallback, Action<BaseServiceError> onFailedCallback) {
			switch (_fbServiceSetup.ManualConnectResult) {
				case MockFBServiceSetup.EFBManualConnectResult.AlwaysSuccess:
					_connected = true;
					onSucceedCallback(_data);
					break;
				// Cancel and fail both record an error and call only the failure callback. They
				// differ only in the error type, and AlwaysFail reaches the default branch.
				case MockFBServiceSetup.EFBManualConnectResult.AlwaysCancel:
					_lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.LoginCancelled);
					onFailedCallback(_lastError);
					break;
				default:
					_lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.SocialLoginFailed);
					onFailedCallback(_lastError);
					break;
			}
		}

		public override void AutoConnectToFB(Action<SocialData> onSucceedCallback, Action<BaseServiceError> onFailedCallback) {
			switch (_fbServiceSetup.AutoConnectResult) {
				// Simulate succeeds only after a successful ConnectToFB with no DisconnectFromFB
				// or Reset since. For example, connect, then reset, then auto-connect fails.
				case MockFBServiceSetup.EFBAutoConnectResult.Simulate:
					if (_connected) {
						onSucceedCallback(_data);
					} else {
						_lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.SocialProviderAutoConnectFailed);
						onFailedCallback(_lastError);
					}
					break;
				case MockFBServiceSetup.EFBAutoConnectResult.AlwaysSuccess:
					onSucceedCallback(_data);
					break;
				default:
					_lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.SocialProviderAutoConnectFailed);
					onFailedCallback(_lastError);
					break;
			}
		}

		public override void DisconnectFromFB() {
			_connected = false;
		}

		public override bool GetSocialData(out SocialData social) {
			if (_connected) {
				social = _data;
				return true;
			}
			// On failure this records an error and returns false with a default SocialData. It
			// calls no callback.
			_lastError = ServiceErrorFactory.Instance.GetServiceError(EServiceErrorGroup.Account, EClientErrorType.DisconnectedFromSocial);
			social = new SocialData();
			return false;
		}

		public override void Reset() {
			_connected = false;
		}
	}
}
