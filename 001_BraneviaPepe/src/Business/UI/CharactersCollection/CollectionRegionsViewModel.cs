/*
 * When shown, scrolls the region list to centre the first region whose id matches the collection
 * facade's current region by ordinal comparison. Nothing happens when Regions is unassigned or no
 * id matches.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Frictionless;

namespace Branevia.Pepe.Business.UI.CharactersCollection
{
    public class CollectionRegionsViewModel : ScrollableViewModel
    {
        public CollectionRegionViewModel[] Regions;

        public override void OnShow()
        {
            base.OnShow();

            if (Regions == null) return;

            string region = ServiceFactory.Instance.Resolve<CollectionFacade>().Region;
            for (int i = 0; i < Regions.Length; i++)
            {
                if (Regions[i].RegionId.Equals(region, System.StringComparison.Ordinal))
                {
                    CentralizeScrollRectOnChild(i);
                    break;
                }
            }
        }
    }
}
