/*
 * Asset settings that pick the outcome of each mock social connect call and the SocialData that
 * MockFBServiceProvider hands out on success.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account {
	using UnityEngine;

	public class MockFBServiceSetup : ScriptableObject {
		public EFBAutoConnectResult AutoConnectResult;
		public EFBManualConnectResult ManualConnectResult;
		public SocialData OnConnectedSocialData;

		public enum EFBAutoConnectResult {
			Simulate,
			AlwaysSuccess,
			AlwaysFail,
		}

		public enum EFBManualConnectResult {
			AlwaysSuccess,
			AlwaysFail,
			AlwaysCancel,
		}
	}
}
