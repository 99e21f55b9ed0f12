/*
 * Deep link command that tells the shop facade to select the store given by the stored identifier
 * when it runs, after any parent command.
 */
using Branevia.Pepe.Business.Gameplay.Inventory;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public class SetShopLocationCommand : BaseDeepLinkCommand
    {
        private readonly EStoreIdentifier _storeIdentifier;

        public SetShopLocationCommand(EStoreIdentifier storeIdentifier, IDeepLinkCommand parent = null) : base(parent)
        {
            _storeIdentifier = storeIdentifier;
        }

        protected override void Run()
        {
            ServiceFactory.Instance.Resolve<ShopFacade>().SelectStore(_storeIdentifier);
        }
    }
}
