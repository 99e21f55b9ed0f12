/*
 * Editor asset settings that choose an authentication mode and list LoginData entries kept as
 * registered users.
 */
namespace Branevia.Pepe.Core.PepePlatform.Account {
	using System.Collections.Generic;
	using UnityEngine;

	public class UnityEditorAccountServiceSetup : ScriptableObject {
		public EAuthenticationType AuthenticationType;
		public List<LoginData> RegisteredUserLogins = new List<LoginData>();

		public enum EAuthenticationType {
			AlwaysConnect,
			Simulate
		}
	}
}
