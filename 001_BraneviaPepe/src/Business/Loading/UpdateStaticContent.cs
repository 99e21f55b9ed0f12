/*
 * Loading step that updates static content for the running application version and waits until it
 * is up to date. The completion handler is attached before the update starts and removes itself on
 * its first call. While waiting, each frame shows the no-internet popup when there is no
 * connection; a failed update raises a critical error notification with code -9002 and logs an
 * error.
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
    public class UpdateStaticContent : BaseLoadingStep
    {
        private readonly IPepeStaticContentManager _pepeStaticContentManager = null;

        public UpdateStaticContent(IMessageRouter messageRouter, IPepeStaticContentManager pepeStaticContentManager) : base(messageRouter)
        {
            _pepeStaticContentManager = pepeStaticContentManager;
        }

        protected override IEnumerator StartStep()
        {
            // Attached before UpdateStaticContent so a completion raised inside that call is not
            // missed.
            _pepeStaticContentManager.UpdateStaticContentFinished += CheckStaticContentUpdate;

            // Application.version is the player's version string from the build settings.
            _pepeStaticContentManager.UpdateStaticContent(Application.version);

            // show popup while there is no internet connection
            var connectionStatus = ServiceFactory.Instance.Resolve<ConnectionStatus>();

            while (!_pepeStaticContentManager.IsUpToDate)
            {
                if (!connectionStatus.HasConnection)
                { 
                    yield return connectionStatus.ShowNoInternetPopup();
                }

                yield return null;
            }

        }

        private void CheckStaticContentUpdate(object sender, UpdateStaticContentEventArgs e)
        {
            // One-shot: detaches itself before inspecting the result.
            _pepeStaticContentManager.UpdateStaticContentFinished -= CheckStaticContentUpdate;

            if (e.WasSuccessful == false)
            {
                MessageRouter.RaiseMessage(new ErrorNotificationMessage()
                {
                    Behaviour = EErrorBehaviour.CriticalError,
                    Message = "critical_error_message",
                    Title = "critical_error_title",
                    Code = -9002
                });
                Debug.LogError($"[{nameof(UpdateStaticContent)}::{nameof(CheckStaticContentUpdate)}] We had an unrecoverable error during static content update in the loading scene (details unavailable)");
            }
        }
    }
}
