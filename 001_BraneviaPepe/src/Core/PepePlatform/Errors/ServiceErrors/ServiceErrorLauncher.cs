/*
 * Converts error responses for one service group into service errors and forwards them to a
 * notifier callback, then runs the caller's callback. While paused, responses are queued with
 * their callback and flag instead. Resuming replays them in arrival order through the same path.
 * The factory converts a response only at send time, so a queued response is converted when it is
 * replayed.
 */
using System;
using System.Collections.Generic;
using Branevia.DataStructures;
using Pepe.Client.Services.Common.Model.Response;
using Branevia.Pepe.Battle.Common;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class ServiceErrorLauncher
    {
        /// <summary>
        /// Holds everything NotifyError needs to replay a call later exactly as it was made.
        /// </summary>
        private struct ErrorItem
        {
            public ErrorResponse Error;
            public Action        Callback;
            public bool          NotifyService;
        }

        private readonly Action<BaseServiceError> _serviceErrorNotifier;
        private readonly EServiceErrorGroup       _serviceGroup;
        private readonly List<ErrorItem>          _storedErros;
        private          bool                     _isPaused;

        public ServiceErrorLauncher(EServiceErrorGroup serviceGroup, Action<BaseServiceError> serviceErrorNotifier)
        {
            _serviceErrorNotifier = serviceErrorNotifier;
            _serviceGroup         = serviceGroup;
            _storedErros          = new List<ErrorItem>();
        }


        public void NotifyError(ErrorResponse errorResponse, Action callback, bool notifyService = true)
        {
            // While paused, neither the notifier nor the callback runs; both wait for
            // ResumeErrorNotifications.
            if (_isPaused)
            {
                _storedErros.Add(item: new ErrorItem()
                                       {
                                           Error         = errorResponse,
                                           Callback      = callback,
                                           NotifyService = notifyService
                                       });
                return;
            }

            // The notifier runs only when notifyService is set, and then before the callback, so
            // handlers see the error before the caller continues.
            BaseServiceError error = ServiceErrorFactory.Instance.GetServiceError(
                serviceError: _serviceGroup, serviceErrorResponse: errorResponse);
            if (notifyService)
            {
                _serviceErrorNotifier(obj: error);
            }

            if (callback != null)
            {
                callback();
            }
        }


        public void PauseErrorNotifications()
        {
            _isPaused = true;
        }

        /// <summary>
        /// The flag is cleared first so the replay below goes through NotifyError instead of being
        /// queued again.
        /// </summary>
        public void ResumeErrorNotifications()
        {
            _isPaused = false;

            if (_storedErros.Count > 0)
            {
                SendStoredErrors();
            }
        }


        private void SendStoredErrors()
        {
            // The queue is copied and cleared before the replay because a callback may pause
            // again, which would add to _storedErros while it was being enumerated; with the copy,
            // such items simply wait for the next resume.
            using (PooledList<ErrorItem> pooledList = PooledList<ErrorItem>.Get())
            {
                pooledList.AddRange(collection: _storedErros);
                _storedErros.Clear();

                foreach (ErrorItem storedError in pooledList)
                {
                    NotifyError(errorResponse: storedError.Error, callback: storedError.Callback,
                        notifyService: storedError.NotifyService);
                }
            }
        }
    }
}
