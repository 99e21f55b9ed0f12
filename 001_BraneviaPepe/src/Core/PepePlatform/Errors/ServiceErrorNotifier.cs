/*
 * Dispatches a service error to the first registered handler that accepts it, and otherwise to a
 * default handler. Handlers are built once in the constructor and checked in list order, so an
 * earlier handler wins when two accept the same error. If the default handler also refuses, the
 * error is reported to analytics as an unhandled exception and, when not null, logged as a
 * warning.
 */
using System.Collections.Generic;
using Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Facade;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors
{
	public class ServiceErrorNotifier : IErrorNotifier
	{
		private readonly List<IServiceErrorHandler> _registeredHandlers;
		private readonly IServiceErrorHandler _defaultErrorHandler;

		public ServiceErrorNotifier()
		{
			// Order matters: the loop stops at the first handler whose CanHandle returns true.
			_registeredHandlers = new List<IServiceErrorHandler>
					{
						new CrateErrorHandler(),
						new AllianceAndChatErrorHandler(),
						new LeaderboardsErrorHandler(),
						new CharacterTaskErrorHandler(),
						new StoreErrorHandler(),
						new RaidRevengeErrorHandler(),
						new TutorialErrorHandler(),
						new MaintenanceErrorHandler(),
                        new InboxErrorHandler(),
                        new PlayerOrDeviceBannedErrorHandler(),
                        new ConnectionLostErrorHandler(),
                        new BundleErrorHandler(),
                        new PossibleDoubleClaimDailyQuestsAndQuestsErrorHandler(),
                        new EventLeadeboardErrorHandler()
                    };

			_defaultErrorHandler = new DefaultServiceErrorHandler();
		}

		private bool UseRegisteredHandler(BaseServiceError error)
		{
			// A null error skips every handler and goes straight to the fallback.
			if (error != null)
			{
				var handlers = _registeredHandlers;
				for (int i = 0; i < handlers.Count; ++i)
				{
					var handler = handlers[i];
					if (handler.CanHandle(error))
					{
						handler.HandleError(error);
						return true;
					}
				}
			}
			
			return false;
		}
		
		private void UseFallbackHandler(BaseServiceError error)
		{
			if (_defaultErrorHandler.CanHandle(error))
			{
				_defaultErrorHandler.HandleError(error);
			}
			else
			{
				// This runs even for a null error; only the warning log is skipped then.
				AnalyticsManager.Instance.TrackClientCrash(EClientCrashErrorType.UnhandledException, error);
				
				if (error != null)
				{
					Debug.LogWarning("Could not handle error " + error.ErrorCode + " from : " + error.Service);
				}
			}
		}

		public void NotifyServiceError(BaseServiceError error)
		{
			if (!UseRegisteredHandler(error))
			{
				UseFallbackHandler(error);
			}
		}
	}
}
