/*
 * Loading step that resolves the localization service and holds its coroutine, checking each
 * frame, until the service reports Ready; there is no timeout, so the step does not finish while
 * Ready stays false.
 */
using System.Collections;
using Branevia.Pepe.Common.Localization;

namespace Branevia.Pepe.Business.Loading
{
    public class InitializeLocalization : BaseLoadingStep
    {
        public InitializeLocalization (IMessageRouter messageRouter) : base (messageRouter)
        {
        }

        protected override IEnumerator StartStep ()
        {
            LocalizationService locale = Frictionless.ServiceFactory.Instance.Resolve<LocalizationService>();

            yield return new UnityEngine.WaitUntil (() => { return locale.Ready; });
        }
    }
}
