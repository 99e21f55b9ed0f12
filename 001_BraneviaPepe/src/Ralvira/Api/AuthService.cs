/*
 * Runs a browser-based social login and keeps its auth token. LoginFacebook and LoginGoogle first
 * post a random preregistration id to the server. They then save the id in PlayerPrefs, open the
 * provider's consent page with the id as the OAuth state, and start WaitForPregistrationKey. That
 * coroutine polls the server for the token bound to the id. A received token is held in _authToken
 * and PlayerPrefs, so Start restores it on the next launch and Logout clears both, with each
 * change raising OnLoginStatusChanged. CompletePriorSessionLogin resumes polling for an id saved
 * by an earlier run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Praxis.Model;
using UnityEngine;
using UnityEngine.Profiling;
using Frictionless;

namespace Ralvira.Api
{
	public class AuthTokenResponse : RalviraResponse
	{
		public string authToken;
	}
	public class AuthService : MonoBehaviour
	{
		private string _authToken;
		public event Action OnLoginStatusChanged;
		private const string AuthTokenPrefsKey = "Ralvira.AuthKey";
		private const string PreregIdPrefsKey = "Ralvira.PreregId";

		void Start()
		{
			// With a null default, IsLoggedIn stays false when no token was ever stored.
			_authToken = PlayerPrefs.GetString(AuthTokenPrefsKey, null);
		}

		public bool IsLoggedIn
		{
			get { return !string.IsNullOrEmpty(_authToken); }
		}

		public string AuthToken
		{
			get { return _authToken; }
		}

		public void Logout()
		{
			_authToken = null;
			PlayerPrefs.DeleteKey(AuthTokenPrefsKey);

			if (OnLoginStatusChanged != null)
			{
				OnLoginStatusChanged();
			}
		}

		const string facebookClientId = "YOUR_FACEBOOK_APP_ID";
		const string googleClientId = "YOUR_GOOGLE_CLIENT_ID";
		const string webRootUrl = "";
		const string apiRootUrl = "";

		public bool IsPriorSessionLoginPending
		{
			get { return PlayerPrefs.HasKey(PreregIdPrefsKey); }
		}

		/// <summary>
		/// Checks for pending login. This is used when the thick client takes over a login started by
		/// the browser, i.e. when the player uses the moment where they bring the game window to the
		/// foreground to kick off auto login.
		/// </summary>
		public void CompletePriorSessionLogin( Action onComplete )
		{
			// The id is read before the key is deleted below, and the coroutine gets it as an
			// argument, so deleting it at once does not stop the poll.
			var preregKey = PlayerPrefs.GetString(PreregIdPrefsKey, null);
			if (!string.IsNullOrEmpty(preregKey))
			{
				StartCoroutine(WaitForPregistrationKey(preregKey, onComplete));
			}
			else
			{
				// Without a saved id there is nothing to wait for, so the caller is told right
				// away.
				if (null != onComplete)
					onComplete();
			}
			PlayerPrefs.DeleteKey(PreregIdPrefsKey);
		}

		public void LoginFacebook(Action onComplete = null)
		{
			// preregister
			PreregisterRequest request = new PreregisterRequest();
			// Format "n" gives 32 hex digits without hyphens, so the id fits in both the URL path
			// and the state parameter.
			request.preregistrationId = Guid.NewGuid().ToString("n");
			RalviraApi api = Frictionless.ServiceFactory.Instance.Resolve<RalviraApi>();
			api.Post<RalviraResponse>("users/preregister", request, delegate(RalviraResponse response) 
			{
				// handle error response
				if (response.httpStatusCode != System.Net.HttpStatusCode.OK)
				{
					Debug.LogError("error while preregistering for login: " + response.httpStatusCode + " " + response.error);
					if (onComplete != null)
						onComplete();
					return;
				}

				// remember preregistration key
				PlayerPrefs.SetString(PreregIdPrefsKey, request.preregistrationId );

				// launch
				string returnUri = api.ApiRootUrl + "facebooklogin";
				Application.OpenURL(string.Format("https://www.facebook.com/v2.12/dialog/oauth?client_id={0}&state={1}&redirect_uri={2}", facebookClientId ,request.preregistrationId, returnUri));

				// invoke poll
				StartCoroutine(WaitForPregistrationKey( request.preregistrationId, onComplete));
			});
		}

		public void LoginGoogle(Action onComplete = null)
		{
			// preregister
			PreregisterRequest request = new PreregisterRequest();
			request.preregistrationId = Guid.NewGuid().ToString("n");
			RalviraApi api = Frictionless.ServiceFactory.Instance.Resolve<RalviraApi>();
			api.Post<RalviraResponse>("users/preregister", request, delegate(RalviraResponse response) 
			{
				// handle error response
				if (response.httpStatusCode != System.Net.HttpStatusCode.OK)
				{
					Debug.LogError("error while preregistering for login: " + response.httpStatusCode + " " + response.error);
					if (onComplete != null)
						onComplete();
					return;
				}

				// remember preregistration key
				PlayerPrefs.SetString(PreregIdPrefsKey, request.preregistrationId );

				// launch
				string returnUri = api.ApiRootUrl + "googlelogin";
				Application.OpenURL(string.Format("https://accounts.google.com/o/oauth2/v2/auth?client_id={0}&scope=profile&response_type=code&state={1}&redirect_uri={2}", googleClientId, request.preregistrationId, returnUri));

				// invoke poll
				StartCoroutine(WaitForPregistrationKey(request.preregistrationId, onComplete));
			});
		}

		/// <summary>
		/// The coroutine polls every 2 seconds, for at most 60 seconds of real time, until a token
		/// arrives.
		/// </summary>
		private IEnumerator WaitForPregistrationKey(string preregKey, Action onComplete = null)
		{
			// get login status
			float startTime = Time.realtimeSinceStartup;
			WaitForSeconds waiter = new WaitForSeconds(2);
			bool polled = false;
			RalviraApi api = Frictionless.ServiceFactory.Instance.Resolve<RalviraApi>();
			// realtimeSinceStartup ignores Time.timeScale, so a paused game still times out after
			// 60 seconds.
			while (!IsLoggedIn && Time.realtimeSinceStartup - startTime < 60)
			{
				// While the browser has focus nothing is requested, and polling resumes once the
				// player returns to the game window. Editors poll regardless of focus.
				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor || Application.isFocused)
				{
					bool isRequesting = true;
					polled = true;
					api.Get<AuthTokenResponse>( "users/fulfilledAuthToken/" + preregKey, delegate(AuthTokenResponse response)
					{
						isRequesting = false;
						if (response.httpStatusCode == System.Net.HttpStatusCode.OK && !string.IsNullOrEmpty(response.authToken))
						{
							_authToken = response.authToken;
							PlayerPrefs.SetString(AuthTokenPrefsKey, _authToken);
							if (OnLoginStatusChanged != null)
							{
								OnLoginStatusChanged();
							}
						}
						if (onComplete != null)
							onComplete();
					});
					// The next request waits for this one's callback, so requests never overlap.
					yield return new WaitWhile(() => isRequesting);
				}
				yield return waiter;
			}
			// If the window never had focus, or the player was already logged in, no request ran,
			// so the caller is notified here instead.
			if (!polled && onComplete != null)
				onComplete();
		}

	}
}
