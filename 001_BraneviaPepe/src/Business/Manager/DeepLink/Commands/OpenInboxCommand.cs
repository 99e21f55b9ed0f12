/*
 * Deep link command that switches the UI to the INBOX state only when the inbox feature is
 * available; otherwise Run does nothing.
 */
using Branevia.Pepe.Core.PepePlatform.Facade.Inbox;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public class OpenInboxCommand : SetUiStatesCommand
    {
        public OpenInboxCommand() : base("INBOX"){}

        protected override void Run()
        {
            if (ServiceFactory.Instance.Resolve<InboxFacade>().IsFeatureAvailable)
            {
                base.Run();
            }
        }
    }
}
