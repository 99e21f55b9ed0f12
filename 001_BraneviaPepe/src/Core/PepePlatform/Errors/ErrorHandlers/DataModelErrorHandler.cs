/*
 * Recovers from a server reply saying the client's data model is outdated. It holds the request
 * queue in Queued mode and runs a static content update for the app version. If that update
 * succeeds without essential changes, it reloads the game item data model, replays the failed
 * request and restores the previous queue mode; a failed or essential update instead raises a
 * critical error notification. Handle and StaticContentUpdateFinished are paired through the
 * stored event handler and the _isHandlingError flag, so only one update runs at a time.
 */
using System;
using Branevia.Messaging;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Core.PepePlatform.Events;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem;
using Frictionless;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Handler;
using Pepe.Client.Services.Common.Model;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.error;
using Thrift.Protocol;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers
{
    public class DataModelErrorHandler: IErrorHandler
    {
        /// <summary>
        /// True from Handle until the update finishes. Outdated errors that arrive in the meantime
        /// are dropped, and only the first error's request is replayed.
        /// </summary>
        private bool _isHandlingError;

        /// <summary>
        /// Kept so the same delegate instance, which captures the failed request, can be
        /// unsubscribed when the update finishes.
        /// </summary>
        private EventHandler<UpdateStaticContentEventArgs> _updateStaticContentEventHandler;

        /// <summary>
        /// The queue mode in force before Handle set Queued; it is restored only on the successful
        /// path, after the replay.
        /// </summary>
        private ERequestQueueMode _previousQueueMode;

        public bool CanHandle(ErrorResponse error)
        {
            return error.Code == 299 && error.customError.Type == TECustomErrorType.DM_CLIENT_OUTDATED;
        }

        public void Handle<TR, TE>(ErrorResponse error, Request<TR, TE> request) where TR: TBase where TE: ErrorResponse
        {
            if (_isHandlingError)
            {
                return;
            }

            _isHandlingError = true;

            _previousQueueMode = PepePlatformFacade.Instance().RequestQueueMode;

            // This gets done so the only call to our server is the static content update
            PepePlatformFacade.Instance().RequestQueueMode = ERequestQueueMode.Queued;

            _updateStaticContentEventHandler = (sender, e) => StaticContentUpdateFinished(sender, e, request);
            // The handler is subscribed before the update starts, so a finished event raised
            // during the call is still received.
            PepeStaticContentManager.Instance.UpdateStaticContentFinished += _updateStaticContentEventHandler;
            PepeStaticContentManager.Instance.UpdateStaticContent(Application.version);
        }

        private void StaticContentUpdateFinished<TR, TE>(object sender, UpdateStaticContentEventArgs e, Request<TR, TE> originalRequest) where TR: TBase where TE: ErrorResponse
        {
            _isHandlingError = false;
            ((PepeStaticContentManager)sender).UpdateStaticContentFinished -= _updateStaticContentEventHandler;

            bool hadEssentialUpdates = false;

            // One essential manager among the updated ones is enough: with three updated managers
            // where only the second is essential, the flag is set and the loop stops there.
            for (int i = 0; i < e.UpdatedContentManagers.Count; i++)
            {
                if (e.UpdatedContentManagers[i].IsEssentialManager)
                {
                    hadEssentialUpdates = true;
                    break;
                }
            }

            // In the failure branch and the essential-update branch the queue stays Queued and the
            // original request is not replayed.
            if (!e.WasSuccessful)
            {
                MessageRouter.RaiseMessage(new ErrorNotificationMessage
                {
                    Behaviour = EErrorBehaviour.CriticalError, Message = "critical_error_message", Title = "critical_error_title", Code = -9002
                });

                Debug.LogError("[DataModelErrorHandler::StaticContentUpdateFinished] We had an unrecoverable error during static content update when updating the data model (details unavailable)");
            }
            else if (hadEssentialUpdates)
            {
                MessageRouter.RaiseMessage(new ErrorNotificationMessage
                {
                    Behaviour = EErrorBehaviour.CriticalError, Message = "update_detected_message", Title = "update_detected_title", Code = 21
                });
            }
            else
            {
                // The replay happens inside the UpdateDataModel callback: the request is sent
                // first, and the saved queue mode is restored after it.
                ServiceFactory.Instance.Resolve<ClientServices>().Get<BaseGameItemService>().UpdateDataModel(() =>
                {
                    PepePlatformFacade.Instance().MakeRequest(originalRequest, true);
                    PepePlatformFacade.Instance().RequestQueueMode = _previousQueueMode;
                });
            }

            // Raised in every branch, right after the UpdateDataModel call returns rather than
            // from its callback.
            MessageRouter.RaiseMessage(new DataModelUpdated());
        }
    }
}
