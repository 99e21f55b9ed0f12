/*
 * Lazily builds a single shared instance on first access; its constructor spawns a GameObject with
 * an EditorInternetReachabilityControl component, and Reachability reads that component's value.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem.InternetReachability
{
	public class EditorInternetReachability : IInternetReachability
	{
		private const string COMPONENT_NAME = "EditorInternetReachabilityControl";

		private static EditorInternetReachability _instance = null;

		private readonly EditorInternetReachabilityControl _control;

		public static EditorInternetReachability Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new EditorInternetReachability();
				}

				return _instance;
			}
		}

		public NetworkReachability Reachability
		{
			get { return _control.Reachability; }
		}

		private EditorInternetReachability()
		{
			var go = new GameObject(COMPONENT_NAME);
			// Keeps the GameObject alive across scene loads, so the component behind _control
			// persists.
			GameObject.DontDestroyOnLoad(go);

			_control = go.AddComponent<EditorInternetReachabilityControl>();
		}
	}
}
