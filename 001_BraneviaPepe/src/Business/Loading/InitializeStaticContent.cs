/*
 * Loading step that initializes static content and waits for it to finish. A one-shot handler is
 * subscribed before Initialize is called, and the coroutine polls IsInitialized every frame,
 * showing the no-internet popup whenever the connection status reports no connection. If the
 * finish event reports failure, the handler raises a critical error notification and logs it.
 */
using Branevia.Messaging;
using Branevia.Pepe.Common.AssetFileSystem;
using Branevia.Pepe.Common.FileManagement;
using Branevia.Pepe.Core.PepePlatform.Events;
using Frictionless;
using System.Collections;
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class InitializeStaticContent : BaseLoadingStep
    {
        private readonly IPepeStaticContentManager _pepeStaticContentManager = null;

        public InitializeStaticContent(IMessageRouter messageRouter, IPepeStaticContentManager pepeStaticContentManager) : base(messageRouter)
        {
            _pepeStaticContentManager = pepeStaticContentManager;
        }

        protected override IEnumerator StartStep()
        {
            // Subscribed before Initialize so that a completion raised during that call is still
            // seen.
            _pepeStaticContentManager.InitializeStaticContentFinished += CheckStaticContentInitialization;

            _pepeStaticContentManager.Initialize();

            // show popup while there is no internet connection
            var connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();

            while (!_pepeStaticContentManager.IsInitialized)
            {
                if (!connectionStatus.HasConnection)
                {
                    yield return connectionStatus.ShowNoInternetPopup();
                }

                yield return null;
            }
        }

        private void CheckStaticContentInitialization(object sender, InitializeStaticContentEventArgs e)
        {
            // Unsubscribes itself, so the handler reacts to one finish event per subscription.
            _pepeStaticContentManager.InitializeStaticContentFinished -= CheckStaticContentInitialization;

            if (e.WasSuccessful == false)
            {
                // Code -9001 marks the initialization failure; the update step uses -9002 with the
                // same title and message keys.
                MessageRouter.RaiseMessage(new ErrorNotificationMessage()
                {
                    Behaviour = EErrorBehaviour.CriticalError,
                    Message = "critical_error_message",
                    Title = "critical_error_title",
                    Code = -9001
                });
                Debug.LogError($"[{nameof(InitializeStaticContent)}::{nameof(CheckStaticContentInitialization)}] We had an unrecoverable error during static content initialization in the loading scene (details unavailable)");
            }
        }
    }
}
