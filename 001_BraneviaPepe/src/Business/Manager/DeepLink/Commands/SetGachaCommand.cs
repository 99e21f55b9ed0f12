/*
 * Deep link command that selects a gacha by tag, skipping unknown tags and regional gachas the
 * player cannot reach.
 */
using Branevia.Pepe.Core.PepePlatform.Facade;
using Frictionless;

namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public class SetGachaCommand : BaseDeepLinkCommand
    {
        private readonly string _gachaTag;

        public SetGachaCommand(string gachaTag, IDeepLinkCommand parent = null) : base(parent)
        {
            _gachaTag = gachaTag;
        }

        protected override void Run()
        {
            var gachaFacade = ServiceFactory.Instance.Resolve<GachaFacade>();
            var gachaImplData = gachaFacade.GetGachaImplByTag(_gachaTag);
            if (gachaImplData == null)
            {
                return;
            }
            // A regional gacha is selected only if its gacha data exists and the inventory holds
            // the player item for its region; otherwise the command ends silently.
            if (gachaImplData.IsRegional)
            {
                var gachaData = gachaFacade.GetGachaByTag(_gachaTag);
                var inventoryFacade = ServiceFactory.Instance.Resolve<Branevia.Pepe.Core.PepePlatform.Facade.InventoryFacade>();
                if (gachaData == null ||
                    !inventoryFacade.HasRegionPlayerItem(gachaData.RegionId))
                {
                    return;
                }
            }
            // Reached for non-regional gachas and for regional ones that passed the check.
            gachaFacade.SelectGacha(_gachaTag);
        }
    }
}
