/*
 * Retries requests that failed with status code 0, 502, 504 or 306. Handle either shows a
 * no-internet notification or starts a coroutine on EventProxy. The coroutine suspends the
 * platform facade, polls network reachability once a second, then resubmits the request and
 * resumes the facade.
 */
using System.Collections;
using Branevia.Messaging;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.Account.StateMachine;
using Branevia.Util;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Thrift.Protocol;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class NetworkErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Submission count above which, once client services are initialized, the player sees a
        /// no-internet message instead of another retry.
        /// </summary>
        private const int _maxRetry = 3;

        #region Methods

        public bool CanHandle(ErrorResponse error)
        {
            return error.Code == 0 || 
	                error.Code == 502 ||
	                error.Code == 504 ||
	                error.Code == 306;
        }

        public void Handle<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR : TBase where TE : ErrorResponse
        {
            // Example: with SubmissionCounter at 4, 4 > 3 and the handler gives up; at 3 it
            // retries. Before client services are initialized, or while the tutorial intro is
            // playing, retries go on with no limit.
            if (Frictionless.ServiceFactory.Instance.Resolve<ClientServices>().Initialized &&
                request.SubmissionCounter > _maxRetry)
	        {
                var tutorialFacade = Frictionless.ServiceFactory.Instance.Resolve<Branevia.Pepe.Business.Gameplay.TutorialV2.TutorialFacade>();
                if (tutorialFacade == null || !tutorialFacade.IsPlayingIntro)
                {
		            SendNoInternetErrorMessage(error);
                    return;
                }
	        }

	        // The wait is 1 second when the code is 408 and 15 seconds otherwise.
	        EventProxy.StartCoroutine(WaitAndRetry(error.Code == 408 ? 1 : 15, request));
        }

        private void SendNoInternetErrorMessage(ErrorResponse error)
        {
            MessageRouter.RaiseMessage(new ErrorNotificationMessage
            {
                Severity = EErrorSeverity.Error,
                Behaviour = EErrorBehaviour.NetworkError,
                Code = error.Code,
                Message = string.Empty
            });
        }

        private IEnumerator WaitAndRetry<TR, TE>(int seconds, Request<TR, TE> request)where TR : TBase where TE : ErrorResponse
        {
            PepePlatformFacade.Instance().Suspend();
            var counter = 0;
            var available = false;
            while (counter < seconds && !available)
            {
                // Realtime waits are not slowed by Time.timeScale. The loop ends early once the
                // device reports LAN or carrier reachability, for example after 3 of 15 seconds.
                yield return new WaitForSecondsRealtime(1f);
                counter++;
                available = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
            }
            // The request is resubmitted whether or not reachability came back, and the facade is
            // resumed only after that.
            PepePlatformFacade.Instance().MakeRequest(request, true);
            PepePlatformFacade.Instance().Resume();
        }

        #endregion
    }
}
