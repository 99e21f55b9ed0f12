/*
 * Returns a new SetUiStatesCommand for the state name fixed at construction and ignores every part
 * of the link it is given.
 */
using Branevia.Pepe.Business.Manager.DeepLink.Commands;

namespace Branevia.Pepe.Business.Manager.DeepLink.Processors
{
    public class UiStateProcessor : IDeepLinkProcessor
    {
        private readonly string _uiState;
        
        public UiStateProcessor(string uiState)
        {
            _uiState = uiState;
        }

        public IDeepLinkCommand ProcessLink(DeepLinkUrl url)
        {
            return new SetUiStatesCommand(_uiState);
        }
    }
}
