/*
 * Registers itself as a singleton and, in a coroutine, re-initialises the AccountFacade every
 * refrashRateTime seconds, 60 by default. A connection failure clears the flag, which ends the
 * loop.
 */
using UnityEngine;
using Frictionless;
using System.Collections;
using Branevia.Util;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;

namespace Branevia.Pepe.Business.UI.Account
{
	public class TokenRefresh : MonoBehaviour 
	{	  
		private bool _keepRefreshing;
		public int refrashRateTime = 60;
		private Coroutine _refreshRoutine;

		void Start ()
		{
			ServiceFactory.Instance.Resolve<AccountFacade>();
			ServiceFactory.Instance.Resolve<AccountFacade>().OnConnectionFailure += ConnectionFailure;
			ServiceFactory.Instance.RegisterSingleton<TokenRefresh>(this);
			StartRefresh();
		}

		public void StopRefresh()
		{
			_keepRefreshing = false;
			if (_refreshRoutine != null)
			{
				StopCoroutine(_refreshRoutine);
				_refreshRoutine = null;
			}
		}

		public void StartRefresh()
		{
			// Starts nothing while the flag is already set.
			if(!_keepRefreshing)
			{
				_keepRefreshing = true;
				_refreshRoutine = StartCoroutine(refreshToken());
			}
		}
		private IEnumerator refreshToken()
		{
			
			while(_keepRefreshing)
			{
				// The wait comes first, so the first refresh runs one interval after starting. A
				// failure during the wait still allows one more Initialize before the loop ends.
				yield return new WaitForSeconds(refrashRateTime);
				ServiceFactory.Instance.Resolve<AccountFacade>().Initialize();
			}
		} 


		private void ConnectionFailure(BaseServiceError error)
		{
			_keepRefreshing = false;
			DebugLog.Message("Refresh Token failed.. "+error.ErrorCode,ELogCategory.Account);
		}
	}
}
