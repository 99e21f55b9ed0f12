/*
 * Ignores the link's contents and opens whatever UI state AllianceFacade, resolved from the
 * service factory, reports at processing time, wrapped in a SetUiStatesCommand.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class AllianceLinkProcessor : IDeepLinkProcessor
    {
        public AllianceLinkProcessor()
        {
        }
    
        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            var allianceFacade = ServiceFactory.Instance.Resolve<AllianceFacade>();
            string uiState = allianceFacade.GetAllianceUIState();
            IDeepLinkCommand command = new SetUiStatesCommand(uiState);
            
            return command;
        }
    }
}
